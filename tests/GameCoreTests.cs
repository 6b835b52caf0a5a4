using System.Collections.Generic;
using GameServer;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Client.Events;
using TheInfiniteBlack.Unity;
using UnityEngine;
using Xunit;

public class CountingDialog : DialogBase
{
    public List<string> calls = new List<string>();

    protected override void OnAwake() { calls.Add("awake"); }
    protected override void OnShow() { calls.Add("show"); }
    protected override void OnHide() { calls.Add("hide"); }
    protected override void OnRegisterEventHandlers() { calls.Add("register"); }
    protected override void OnUnRegisterEventHandlers() { calls.Add("unregister"); }
}

public class GameCoreTests
{
    /// <summary>The proxy, connected to the stand-in server, and a dialog manager with the popup.</summary>
    public static Server Connect(Scene scene, ClientSector start, ClientStarPort port = null, System.Action<Transform> addDialogs = null)
    {
        var dialogs = scene.Object("dialogs", null, false);
        if (addDialogs != null) addDialogs(dialogs.transform);
        var popup = scene.Object("popup", dialogs.transform, false).AddComponent<PopupWindow>();
        popup.message = scene.Add<UILabel>("message", popup.transform);
        scene.Object("counting", dialogs.transform, false).AddComponent<CountingDialog>();
        dialogs.AddComponent<DialogManager>();
        dialogs.SetActive(true);
        var server = new Server("Nova", start, port);
        scene.Add<TibProxy>("proxy").Connect(server);
        return server;
    }

    [Fact]
    public void ServerMessagesReachTheProxysEventsAndGameState()
    {
        using (var scene = new Scene())
        {
            var proxy = scene.Add<TibProxy>("proxy");
            Assert.Null(TibProxy.gameState);
            var events = new List<string>();
            proxy.onLocationChangedEvent += (s, e) => events.Add("location " + e.Location.X);
            proxy.onDisconnectEvent += (s, e) => events.Add("disconnect " + e.Reason);
            var server = new Server("Nova", new ClientSector(3, 4, SectorClass.FriendlyTurf, false));
            proxy.Connect(server);
            Assert.True(TibProxy.gameState.IsLoggedIn);
            Assert.Equal("Nova", TibProxy.gameState.MyPlayer.Name);

            var port = new ClientStarPort();
            server.MoveTo(new ClientSector(5, 6, SectorClass.Hostile, true), port);
            Assert.Equal(5, TibProxy.gameState.MyLoc.X);
            Assert.True(TibProxy.gameState.MyLoc.Rift);
            Assert.Same(port, TibProxy.gameState.Local.StarPort);

            server.Disconnect("closed");
            Assert.False(TibProxy.gameState.IsLoggedIn);
            Assert.Equal(new[] { "location 3", "location 5", "disconnect closed" }, events);
        }
    }

    [Fact]
    public void ProxyShowsPopupsWithTheirMessage()
    {
        using (var scene = new Scene())
        {
            Connect(scene, new ClientSector(0, 0, SectorClass.Neutral, false));
            TibProxy.Instance.Show(new PopupWindowEventArgs(null, "check your network", true));
            var popup = DialogManager.GetDialog<PopupWindow>();
            Assert.True(popup.gameObject.activeInHierarchy);
            Assert.Equal("check your network", popup.message.text);
        }
    }

    [Fact]
    public void DialogsShowAloneOrOnTopAndHide()
    {
        using (var scene = new Scene())
        {
            Connect(scene, new ClientSector(0, 0, SectorClass.Neutral, false));
            var popup = DialogManager.GetDialog<PopupWindow>();
            var dialog = DialogManager.GetDialog<CountingDialog>();
            DialogManager.ShowDialog<PopupWindow>(new object[] { "hello" });
            dialog.ShowOnTop();
            Assert.True(popup.isShowing);
            Assert.True(dialog.gameObject.activeInHierarchy);

            dialog.Hide();
            Assert.False(dialog.gameObject.activeInHierarchy);
            dialog.Show();
            Assert.False(popup.isShowing);
            Assert.False(popup.gameObject.activeInHierarchy);
            dialog.Hide();
            Assert.Equal(new[] { "awake", "register", "show", "hide", "unregister", "register", "show", "hide", "unregister" }, dialog.calls);
        }
    }
}
