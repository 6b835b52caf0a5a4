// The start: does the engine's part, and no more. It builds the objects that the scene and its
// prefabs would hold, connects to the stand-in game server, runs frames and sends the clicks a
// player would; what happens shows in the project's own log lines.
using System;
using System.Collections.Generic;
using System.IO;
using Brarator.Unity.SBUI;
using DarkTonic.MasterAudio;
using GameServer;
using PathologicalGames;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Items;
using TheInfiniteBlack.Unity;
using TheInfiniteBlack.Unity.Map;
using TheInfiniteBlack.Unity.UI;
using UnityEngine;

/// <summary>
/// Each helper runs the same rule: a component added to an active object has its Awake run at once,
/// before any field is set, while one added to an inactive object waits until the object is
/// activated. Main depends on this, building most parts inactive, filling their fields and only
/// then activating them, so their Awake sees a finished setup.
/// </summary>
public static class Program
{
    /// <summary>
    /// Sets the active state before parenting, so an object made inactive never runs its
    /// components' Awake under an active parent until SetActive(true) is called on it.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject();
        go.name = name;
        go.SetActive(active);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// The object is always active here, so T's Awake runs during AddComponent; use Make with
    /// active false instead when T must have its fields set first.
    /// </summary>
    private static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Writes a heading to the log so the output of the frames that follow can be told apart.
    /// </summary>
    private static void Step(string what, int frames)
    {
        Debug.Log("== " + what);
        Engine.RunFrame(frames);
    }

    public static void Main(string[] args)
    {
        var url = args.Length > 0 ? args[0] : new Uri(Path.Combine(AppContext.BaseDirectory, "motd.txt")).AbsoluteUri;
        var scene = Make("scene");
        var root = scene.transform;
        var camera = Add<Camera>("uiCamera", root);
        // An orthographic size is half the view's height in world units, so at half the screen
        // height one unit maps to one pixel.
        camera.orthographicSize = Screen.height / 2f;
        camera.gameObject.AddComponent<UICamera>();
        var screen = Add<UIWidget>("screen", root);
        screen.width = Screen.width;
        screen.height = Screen.height;

        var proxy = Add<TibProxy>("proxy", root);
        Add<TheInfiniteBlack.Unity.Map.SceneManager>("sceneManager", root);
        var skybox = Add<SkyboxManager>("skybox", root);
        skybox.normalBackground = Make("normalSky", skybox.transform);
        skybox.riftBackground = Make("riftSky", skybox.transform);

        // The dialogs object stays inactive until every dialog is wired, so DialogManager's Awake
        // finds them all. The dialogs themselves stay inactive and are found only because that
        // search includes inactive children.
        var dialogs = Make("dialogs", root, false);
        var popup = Make("popup", dialogs.transform, false).AddComponent<PopupWindow>();
        popup.message = Add<UILabel>("message", popup.transform);
        var browser = Make("browser", dialogs.transform, false).AddComponent<InlineWebBrowser>();
        browser.dialogContent = Add<UIWidget>("content", browser.transform);
        browser.webViewSizer = Add<UIWidget>("sizer", browser.dialogContent.transform);
        // Each pair anchors the first widget's four sides to the second: the content fills the
        // screen and the web view sizer fills the content.
        foreach (var pair in new[] { new[] { browser.dialogContent, screen }, new[] { browser.webViewSizer, browser.dialogContent } })
        {
            foreach (var anchor in new[] { pair[0].leftAnchor, pair[0].rightAnchor, pair[0].bottomAnchor, pair[0].topAnchor }) anchor.target = pair[1].transform;
        }
        browser.fullScreenToolbar = Add<UIWidget>("fullScreenToolbar", browser.transform);
        browser.windowedToolbar = Add<UIWidget>("toolbar", browser.transform);
        browser.webView = Make("webView", browser.transform);
        var engineering = Make("engineering", dialogs.transform, false).AddComponent<ItemEngineeringDialog>();
        var details = Add<ItemDetailsCard>("details", engineering.transform);
        details.icon = Add<UITexture>("icon", details.transform);
        details.title = Add<UILabel>("title", details.transform);
        details.subTitle = Add<UILabel>("subTitle", details.transform);
        details.description = Add<UILabel>("description", details.transform);
        details.equipPoints = Add<UILabel>("ep", details.transform);
        details.durability = Add<UILabel>("durability", details.transform);
        details.creditValue = Add<UILabel>("credits", details.transform);
        details.detailsTextList = Add<UITextList>("detailsList", details.transform);
        details.detailsTextList.textLabel = Add<UILabel>("text", details.transform);
        details.detailsTextList.scrollBar = Add<UIScrollBar>("scrollBar", details.transform);
        engineering.detailsCard = details;
        dialogs.AddComponent<DialogManager>();
        dialogs.SetActive(true);

        // The file definitions must be in place before activation. The file is later loaded by its
        // alias, motd, not by its URL.
        var files = Make("webFiles", root, false).AddComponent<WebFileManager>();
        files.fileDefinitions = new List<WebFileDefinition> { new WebFileDefinition { fileAlias = "motd", fileUrl = url, isCached = true, refreshInterval = 60f } };
        files.gameObject.SetActive(true);

        // The buses and both playlists are added while the object is inactive. The AudioManager's
        // playlist names must match the names added to musicPlaylists.
        var audio = Make("audio", root, false);
        var master = audio.AddComponent<MasterAudio>();
        master.groupBuses.Add(new GroupBus { busName = "ui" });
        master.groupBuses.Add(new GroupBus { busName = "sfx" });
        master.musicPlaylists.Add(new MasterAudio.Playlist { playlistName = "passive" });
        master.musicPlaylists.Add(new MasterAudio.Playlist { playlistName = "aggressive" });
        audio.AddComponent<PlaylistController>().startPlaylistName = "passive";
        var music = audio.AddComponent<AudioManager>();
        music.passivePlaylistName = "passive";
        music.agressivePlaylistName = "aggressive";
        music.hostileTerritoryDelay = 1f;
        audio.SetActive(true);

        // The atlas has one 32×32 sprite on a 64×64 texture, and the one map layer names that
        // sprite, matching spriteSize.
        var mapObject = Make("map", root, false);
        var map = mapObject.AddComponent<SectorMap>();
        map.mapRoot = Make("mapRoot", mapObject.transform);
        map.tileSize = 2f;
        map.spriteSize = 32;
        map.tileAtlas = mapObject.AddComponent<UIAtlas>();
        map.tileAtlas.texture = new Texture2D(64, 64);
        map.tileAtlas.spriteList.Add(new UISpriteData { name = "space", width = 32, height = 32 });
        map.mapLayers = new[] { "space" };
        // The prefabs are kept inactive so that their components never wake; the pools spawn
        // copies of them.
        map.playerListPrefab = Make("playerListPrefab", root, false).AddComponent<SectorPlayerList>().transform;
        map.playerListPool = Add<SpawnPool>("playerLists", root);
        map.countdownTimerPrefab = Make("timerPrefab", root, false).AddComponent<SectorCountdownTimer>().transform;
        map.countdownTimerPool = Add<SpawnPool>("timers", root);
        mapObject.GetComponent<SectorMapController>().mapCamera = Add<Camera>("mapCamera", root);
        mapObject.SetActive(true);

        var ads = Make("ads", root, false).AddComponent<AdManager>();
        ads.adUnitId = "example-banner";
        ads.gameObject.SetActive(true);

        var list = Make("itemList", root, false).AddComponent<ItemScrollView>();
        list.cardScrollView = Add<UIScrollView>("scrollView", list.transform);
        list.cardScrollView.contentPivot = Pivot.Top;
        list.cardScrollView.panel.clipping = UIDrawCall.Clipping.SoftClip;
        // In NGUI a clip region is centre x, centre y, width and height. This gives a 400×400
        // window centred 200 below the panel's origin, so its top edge lies at 0, matching the top
        // pivot.
        list.cardScrollView.panel.baseClipRegion = new Vector4(0f, -200f, 400f, 400f);
        list.cardTableRoot = Add<UITable>("table", list.cardScrollView.transform);
        // The card instances are spawned from this pool under the table; they are found again
        // later through list.cardSpawnPool.
        list.cardTableRoot.gameObject.AddComponent<SpawnPool>();
        list.prefItemCard = CardPrefab(root);
        list.context = new ItemScrollViewContext { viewContext = ItemViewContext.InventorySelf };
        list.gameObject.SetActive(true);

        Step("starting: web file, audio and map load", 90);
        // The player starts in the friendly sector at (4, 7), outside the rift; the move below
        // goes to (5, 7), which is hostile.
        var server = new Server("Pilot", new ClientSector(4, 7, SectorClass.FriendlyTurf, false));
        proxy.Connect(server);
        Debug.Log("motd: " + files.LoadFile("motd").fileText);
        // Setting items marks the context as changed; hasChanged then reads true once and resets,
        // so the refresh below sees the new list.
        list.context.items = new[]
        {
            new EquipmentItem { Name = "Pulse Laser", Rarity = ItemRarity.Rare, Icon = ItemIcon.Weapon, Description = "Fires [g]fast[-]", Pros = "+5 damage\n+2 range", Cons = "-3 armor", EPCost = 12, Durability = 80, ActualCreditValue = 1500, StarPortSellValue = 300, CanAuction = true },
            new EquipmentItem { Name = "Hull Plate", Rarity = ItemRarity.Common, Icon = ItemIcon.Armor, Description = "Plain plating", Pros = "+10 hull", Cons = "-1 speed", EPCost = 4, Durability = 100, ActualCreditValue = 90, StarPortSellValue = 20 }
        };
        list.RefreshView();
        list.DumpContextItems();
        ads.ShowBanner();
        Step("logged in: map and music follow the player", 3);

        server.MoveTo(new ClientSector(5, 7, SectorClass.Hostile, false));
        Step("moved to a hostile sector", 40);
        Debug.Log("music: " + music.currentPlaylistName);

        // Without the include-inactive flag, GetComponentInChildren returns only an active card,
        // so this is the first card the pool spawned and activated.
        var card = list.cardSpawnPool.GetComponentInChildren<GeneralItemCard>();
        // SendMessage reaches methods of any access level, so SBUIButton's protected OnClick runs,
        // and it runs onClick only while the button is not Disabled.
        card.gameObject.SendMessage("OnClick");
        card.equip.gameObject.SendMessage("OnClick");
        card.upgrade.gameObject.SendMessage("OnClick");
        // The engineering dialog hands the item to its details card, which draws it at its next
        // Update; the frames run here come before the labels are read below.
        Step("clicked Equip and Upgrade on " + card.name, 2);
        // Each request is logged with only its first value: the item for most actions, but the
        // star port for a sale.
        foreach (var request in server.requests) Debug.Log("server got: " + request.action + " " + request.values[0]);
        Debug.Log("engineering dialog shows: " + details.title.text + ", " + details.creditValue.text);

        InlineWebBrowser.Show("https://example.test/news");
        Step("opened the in-game browser", 3);
        browser.webViewSizer.GetComponentInChildren<UniWebView>().url = "https://example.test/tib/blackdollars";
        browser.webViewSizer.GetComponentInChildren<UniWebView>().Load();
        Step("followed the store link", 1);
        UnityEngine.Object.Destroy(scene);
    }

    /// <summary>
    /// The template is built inactive so its components never wake; only spawned copies run.
    /// </summary>
    private static Transform CardPrefab(Transform root)
    {
        var go = Make("itemCard", root, false);
        go.AddComponent<UIWidget>().pivot = Pivot.Top;
        var card = go.AddComponent<GeneralItemCard>();
        // A null parent puts the label directly on the card; the credit and note labels each sit
        // in their own row widget instead.
        UILabel Label(string name, Transform parent) { return Add<UILabel>(name, parent ?? go.transform); }
        card.title = Label("title", null);
        card.subTitle = Label("subTitle", null);
        card.description = Label("description", null);
        card.itemPros = Label("pros", null);
        card.itemCons = Label("cons", null);
        card.equipPoints = Label("ep", null);
        card.durability = Label("durability", null);
        card.creditValue = Label("credits", Add<UIWidget>("creditRow", go.transform).transform);
        card.specialNote = Label("note", Add<UIWidget>("noteRow", go.transform).transform);
        var bar = Add<UIWidget>("actionBar", go.transform);
        card.actionBarTween = bar.gameObject.AddComponent<TweenHeight>();
        // The tween starts disabled so the action bar does not animate until it is enabled; 40 is
        // the height it then grows to.
        card.actionBarTween.enabled = false;
        card.actionBarTween.to = 40;
        card.actionBarGrid = bar.gameObject.AddComponent<UIGrid>();
        card.actionBarGrid.cellWidth = 100f;
        SBUIButton Button(string name) { return Add<SBUIButton>(name, bar.transform); }
        card.equip = Button("equip");
        card.unequip = Button("unequip");
        card.toBank = Button("toBank");
        card.toInventory = Button("toInventory");
        card.toAuction = Button("toAuction");
        card.scrap = Button("scrap");
        card.jettison = Button("jettison");
        card.upgrade = Button("upgrade");
        // The scrap button is wired to SellItem; the equip and unequip buttons get no delegate
        // here.
        EventDelegate.Add(card.toBank.onClick, card.ItemToBank);
        EventDelegate.Add(card.toInventory.onClick, card.ItemToInventory);
        EventDelegate.Add(card.jettison.onClick, card.JettisonItem);
        EventDelegate.Add(card.scrap.onClick, card.SellItem);
        EventDelegate.Add(card.upgrade.onClick, card.UpgradeItem);
        card.equippedIndicator = Make("equipped", go.transform);
        card.highlightRoot = Make("highlight", go.transform);
        card.toggle = go.AddComponent<UIToggle>();
        card.minHeight = 100;
        return go.transform;
    }
}
