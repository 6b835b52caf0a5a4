/*
 * Tracks the client's view of the session and sends player actions. Each Do call sends one
 * request, named by its action, through the connection given at construction. OnLogin records the
 * player and sets the logged-in flag, then goes through OnLocation, which replaces the location
 * and the local contents and raises onLocationChanged. OnDisconnect clears the flag and raises
 * onDisconnect.
 */
using System;
using TheInfiniteBlack.Library.Client.Events;
using TheInfiniteBlack.Library.IO;
using TheInfiniteBlack.Library.Items;

namespace TheInfiniteBlack.Library.Client
{
  /// <summary>
  /// What the client knows of the game, kept up to date by the server's messages (the On* calls);
  /// the Do* calls send the player's requests.
  /// </summary>
  public class GameState
  {
    private readonly IConnection _connection;

    public GameState(IConnection connection)
    {
      _connection = connection;
    }

    public event EventHandler<LocationChangedEventArgs> onLocationChanged;
    public event EventHandler<DisconnectEventArgs> onDisconnect;

    public bool IsLoggedIn { get; private set; }
    public ClientPlayer MyPlayer { get; private set; }
    public ClientSector MyLoc { get; private set; }
    public ClientLocal Local { get; private set; }

    public void DoItemEquip(EquipmentItem item) { _connection.Send("ItemEquip", item); }
    public void DoItemUnequip(EquipmentItem item) { _connection.Send("ItemUnequip", item); }
    public void DoItemToBank(EquipmentItem item) { _connection.Send("ItemToBank", item); }
    public void DoItemFromBank(EquipmentItem item) { _connection.Send("ItemFromBank", item); }
    public void DoItemJettison(EquipmentItem item) { _connection.Send("ItemJettison", item); }
    /// <summary>
    /// The star port comes first in the values, so a sale's values[0] is the star port, not the
    /// item.
    /// </summary>
    public void DoItemSell(ClientStarPort starPort, EquipmentItem item) { _connection.Send("ItemSell", starPort, item); }

    public void OnLogin(ClientPlayer player, ClientSector location, ClientStarPort starPort)
    {
      MyPlayer = player;
      IsLoggedIn = true;
      // The player and the logged-in flag are set before this call, so location handlers already
      // see a logged-in player.
      OnLocation(location, starPort);
    }

    public void OnLocation(ClientSector location, ClientStarPort starPort)
    {
      MyLoc = location;
      // Local is rebuilt at every location, so a sector without a star port gets a null StarPort
      // rather than the previous sector's port.
      Local = new ClientLocal(starPort);
      // With no handler attached, the event is null and raising is skipped.
      if (onLocationChanged != null) { onLocationChanged(this, new LocationChangedEventArgs(this, location)); }
    }

    public void OnDisconnect(string reason)
    {
      // MyPlayer, MyLoc and Local keep their last values after a disconnect.
      IsLoggedIn = false;
      if (onDisconnect != null) { onDisconnect(this, new DisconnectEventArgs(this, reason)); }
    }
  }

  public class ClientPlayer
  {
    public ClientPlayer(string name) { Name = name; }

    public string Name { get; private set; }
  }

  public class ClientSector
  {
    public ClientSector(int x, int y, SectorClass sectorClass, bool rift)
    {
      X = x;
      Y = y;
      Class = sectorClass;
      Rift = rift;
    }

    public int X { get; private set; }
    public int Y { get; private set; }
    public SectorClass Class { get; private set; }
    public bool Rift { get; private set; }
  }

  /// <summary>
  /// What is in the player's sector: the star port, or null where there is none.
  /// </summary>
  public class ClientLocal
  {
    public ClientLocal(ClientStarPort starPort) { StarPort = starPort; }

    public ClientStarPort StarPort { get; private set; }
  }

  public class ClientStarPort
  {
  }

  public class ClientAuction
  {
    public ClientAuction(EquipmentItem item) { Item = item; }

    public EquipmentItem Item { get; private set; }
  }
}
