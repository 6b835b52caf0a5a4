/*
 * Declares plain data classes for client configuration and saved records: configured file names,
 * auction-house watch lists, purchase orders, jump points, display and chat options, and stored
 * logins. The XmlAttribute, XmlArray and XmlIgnore marks set how XmlSerializer writes them:
 * attributes get short names, lists become named elements, and ignored members are left out.
 * LoginInfo stores server and ship class as int fields for serialization and exposes typed views
 * over them.
 */
using System.Collections.Generic;
using TheInfiniteBlack.Unity.Config;
using JetBrains.Annotations;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Entities;
using TheInfiniteBlack.Library.IO;
using UnityEngine;
using System.Xml.Serialization;

namespace TheInfiniteBlack.Unity.Config
{
  public class ClientConfig
  {
    public string optionsFileName;
    public string jumpsFileName;
    public string ignoreFileName;
    public string friendFileName;

    public string orderFileName;

    public string accountsFileName;

    public string ahWatchListFileName;
    public string eventLogFileName;
  }

  public class ClientConfigData
  { }

  public class ClientConfigFile
  {
    public string fileName;

    public bool TryLoadFile()
    {
      return false;
    }

    public bool TrySaveFile()
    {
      return false;
    }
  }

  public class AuctionHouseWatchListFile
  {
    /// <summary>
    /// Keyed by sbyte, the same type as AuctionHouseWatchList.serverId.
    /// </summary>
    public Dictionary<sbyte, AuctionHouseWatchList> watchLists;
  }

  public class AuctionHouseWatchList
  {
    public sbyte serverId;
    public List<int> watchedAuctionIds;
  }

  public class Order
  {
    [XmlAttribute("orderId")]
    public string id;

    [XmlAttribute("stoken")]
    public string token;

    [XmlAttribute("packageName")]
    public string packageName;

    [XmlAttribute("sku")]
    public string sku;
  }

  public class JumpPoint
  {
    [XmlAttribute("universeId")]
    public Universe universe;

    [XmlAttribute("name")]
    public string name;

    [XmlAttribute("x")]
    public sbyte x;

    [XmlAttribute("y")]
    public sbyte y;
  }

  public class ClientOptionsConfig
  {
    public int musicVolume;
    public int soundVolume;
    public bool playChatAlert;
    public bool showGeneralChat;
    public bool showCorpChat;
    public bool showAllianceChat;
    public bool showSectorChat;
    public bool showPrivateChat;
    public bool showMarketChat;
    public bool showMarketEvents;
    public int visualDetailLevel;
    public bool forceTwoColumn;
    public bool portraitView;
    public bool hideAlly;
    public bool hideEnemy;
    public bool showUIScroll;
    public bool tapToRepair;
    public bool visuals;
    public bool trades;
    public bool invites;

    public bool acceptedEULA;
  }
  

  [System.Serializable]
  public class UserInfo
  {
    [XmlAttribute("userName")]
    public string userName;

    /// <summary>
    /// The list is written as a "loginInfos" element holding one "loginInfo" element per entry.
    /// </summary>
    [XmlArray("loginInfos"), XmlArrayItem("loginInfo")]
    
    public List<LoginInfo> loginInfo;
  }
  [System.Serializable]
  public class LoginInfo
  {
    /// <summary>
    /// Marked XmlIgnore, so the password is never written to or read from the XML form.
    /// </summary>
    [XmlIgnore]
    public string password;

    /// <summary>
    /// The int backing field is what gets serialized; the sbyte serverId property reads and writes
    /// through it.
    /// </summary>
    [XmlAttribute("serverId")]
    public int serverIdInt;

    [XmlAttribute("shipClassId")]
    public int shipClassInt;

    [XmlAttribute("isHardcore")]
    public bool isHardcore;

    [XmlAttribute("universeId")]
    public Universe universe;
    [XmlAttribute("level")]
    public float level;

    /// <summary>
    /// The unchecked cast keeps the low 8 bits, so a stored 200 reads back as -56, and setting -1
    /// stores -1.
    /// </summary>
    [XmlIgnore]
    public sbyte serverId { get { return unchecked((sbyte)serverIdInt); } set { serverIdInt = value; } }
    [XmlIgnore]
    public ShipClass shipClass { get { return System.Enum.IsDefined(typeof(ShipClass), unchecked((sbyte)shipClassInt)) ? unchecked((ShipClass)shipClassInt) : (ShipClass)(-1); } set { shipClassInt = (int)value; } }

    public LoginInfo()
    {
      // New instances store -128 in shipClassInt and -1 in serverIdInt rather than the zero
      // defaults.
      shipClass = (ShipClass)(-128);
      serverId = -1;
    }
  }

}
