/*
 * Builds the shared fixture of a dialog root, a popup and a proxy connected to a Server, and
 * checks whether a dialog is shown alone or on top of another.
 */
using GameServer;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Unity;
using UnityEngine;
using Xunit;

public class GameCoreTests
{
    /// <summary>The proxy, connected to the stand-in server, and a dialog manager with the popup.</summary>
    public static Server Connect(Scene scene, ClientSector start, ClientStarPort port = null, System.Action<Transform> addDialogs = null)
    {
        // The dialog root stays inactive while the callback's dialogs and the popup are attached.
        // Its children therefore keep that order, and the behaviours wake only when
        // SetActive(true) activates the finished tree, DialogManager first.
        var dialogs = scene.Object("dialogs", null, false);
        if (addDialogs != null) addDialogs(dialogs.transform);
        var popup = scene.Object("popup", dialogs.transform, false).AddComponent<PopupWindow>();
        popup.message = scene.Add<UILabel>("message", popup.transform);
        dialogs.AddComponent<DialogManager>();
        dialogs.SetActive(true);
        var server = new Server("Nova", start, port);
        scene.Add<TibProxy>("proxy").Connect(server);
        return server;
    }

    [Fact]
    public void DialogsShowAloneOrOnTopAndHide()
    {
        using (var scene = new Scene())
        {
            PopupWindow notice = null;
            Connect(scene, new ClientSector(0, 0, SectorClass.Neutral, false), null, dialogs =>
            {
                notice = scene.Object("notice", dialogs, false).AddComponent<PopupWindow>();
                notice.message = scene.Add<UILabel>("message", notice.transform);
            });
            // Index 1 is Connect's own popup, because the notice added by the callback is the
            // first child of the dialog root.
            var popup = notice.transform.parent.GetComponentsInChildren<PopupWindow>(true)[1];
            DialogManager.ShowDialog<PopupWindow>(new object[] { "hello" });
            Assert.Equal("hello", notice.message.text);
            popup.args = new object[] { "on top" };
            popup.ShowOnTop();
            Assert.True(notice.isShowing);
            Assert.True(popup.gameObject.activeInHierarchy);

            popup.Hide();
            Assert.False(popup.gameObject.activeInHierarchy);
            popup.Show();
            Assert.Equal("on top", popup.message.text);
            Assert.False(notice.isShowing);
            Assert.False(notice.gameObject.activeInHierarchy);
        }
    }
}
