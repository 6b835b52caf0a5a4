/*
 * Drives game components over several frames: downloading and caching web files from a local HTTP
 * listener, keeping one ad banner, letting settings and sector class steer the music, and placing
 * an in-game web view. FramesUntil waits for asynchronous work by running frames until a condition
 * holds. Scene.Log returns what a call logged, so errors can be checked as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DarkTonic.MasterAudio;
using GameServer;
using GoogleMobileAds.Api;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Unity;
using UnityEngine;
using Xunit;

public class GameSystemTests
{
    /// <summary>
    /// Runs at most 300 frames, sleeping 10 ms after each (about three seconds). If done never
    /// turns true it returns quietly, and the assertion that follows is what fails.
    /// </summary>
    private static void FramesUntil(Func<bool> done)
    {
        for (var i = 0; i < 300 && !done(); i++)
        {
            Scene.Frames();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void WebFilesDownloadCacheShareAndFallBack()
    {
        // The saved notes.txt is expected in this fresh folder, set as UNITY_PERSISTENT_DATA_PATH
        // and cleared in the finally block so later tests do not see it.
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
        // HttpListener needs a concrete port in its prefix, so a TcpListener bound to port 0
        // borrows a free port number and is stopped before the HTTP listener takes it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var http = new HttpListener();
        http.Prefixes.Add(root);
        http.Start();
        var served = 0;
        // Each reply holds the running request count, padded with spaces and a newline. The ^…$
        // patterns below therefore check that the loaded text is trimmed, and they bound how many
        // requests came before.
        Task.Run(() =>
        {
            while (http.IsListening)
            {
                try
                {
                    var context = http.GetContext();
                    var body = System.Text.Encoding.UTF8.GetBytes("  release " + Interlocked.Increment(ref served) + " \n");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (HttpListenerException) { }
            }
        });
        try
        {
            using (var scene = new Scene())
            {
                GameCoreTests.Connect(scene, new ClientSector(0, 0, SectorClass.Neutral, false));
                var manager = scene.Object("files", null, false).AddComponent<WebFileManager>();
                // isCached decides two cases. A finished download is reused until refreshInterval
                // (1 second) has passed, as with notes, or fetched again on the next LoadFile, as
                // with news.
                WebFileDefinition File(string alias, string name, bool cached)
                {
                    return new WebFileDefinition { fileAlias = alias, fileUrl = root + "files/" + name, isCached = cached, refreshInterval = 1f };
                }
                manager.fileDefinitions = new List<WebFileDefinition> { File("notes", "notes.txt", true), File("news", "news.txt", false) };
                manager.gameObject.SetActive(true);
                var notes = manager.LoadFile("notes");
                // Asking again while the download runs returns the same entry instead of starting
                // a second one.
                Assert.Same(notes, manager.LoadFile("notes"));
                FramesUntil(notes.IsDone);
                Assert.True(notes.wwwLoadSuccess);
                var saved = Path.Combine(folder, "notes.txt");
                Assert.Equal(notes.fileText, System.IO.File.ReadAllText(saved));
                Assert.Matches("^release [12]$", notes.fileText);
                Assert.Same(notes, manager.LoadFile("notes"));
                Assert.True(notes.IsDone());

                var news = manager.LoadFile("news");
                FramesUntil(news.IsDone);
                // news is not cached, so a LoadFile after it finishes starts another download at
                // once.
                Assert.False(manager.LoadFile("news").IsDone());
                // The test relies on 31 frames carrying the clock past the 1-second
                // refreshInterval. After that, the cached notes is downloaded again into the same
                // entry.
                Scene.Frames(31);
                Assert.Same(notes, manager.LoadFile("notes"));
                Assert.False(notes.IsDone());
                FramesUntil(notes.IsDone);
                Assert.Matches("^release [345]$", notes.fileText);

                // With the listener stopped the download fails, but fileText falls back to the
                // copy saved on disk.
                http.Stop();
                Scene.Frames(31);
                manager.LoadFile("notes");
                FramesUntil(notes.IsDone);
                Assert.False(notes.wwwLoadSuccess);
                Assert.NotEmpty(notes.wwwError);
                Assert.Equal(System.IO.File.ReadAllText(saved), notes.fileText);

                // With no saved copy, the failure reaches the player through the popup that
                // Connect set up.
                System.IO.File.Delete(saved);
                Scene.Frames(31);
                manager.LoadFile("notes");
                FramesUntil(notes.IsDone);
                Assert.Contains("check your network connection", DialogManager.GetDialog<PopupWindow>().message.text);

                // An unknown alias throws KeyNotFoundException to the caller, and the error also
                // appears in the log, tagged with the object's name and component type.
                Assert.Contains("[E] files (WebFileManager): System.Collections.Generic.KeyNotFoundException",
                    Scene.Log(() => Assert.Throws<KeyNotFoundException>(() => manager.LoadFile("missing"))));
            }
        }
        finally
        {
            http.Close();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        }
    }

    [Fact]
    public void AdManagerKeepsOneBottomBanner()
    {
        using (var scene = new Scene())
        {
            // The scene name matters: the banner is kept in login and destroyed once mainGame
            // loads, as the end of the test checks.
            UnityEngine.SceneManagement.SceneManager.LoadScene("login");
            Screen.orientation = ScreenOrientation.Portrait;
            var ads = scene.Object("ads", null, false).AddComponent<AdManager>();
            ads.adUnitId = "unit-1";
            ads.runAsTest = true;
            ads.testDeviceId = "device-9";
            ads.gameObject.SetActive(true);
            Scene.Frames();
            // Portrait places the banner at the bottom. runAsTest puts the simulator id into the
            // request as well as testDeviceId.
            var banner = BannerView.latest;
            Assert.Equal("unit-1", banner.adUnitId);
            Assert.Equal(AdPosition.Bottom, banner.position);
            Assert.False(banner.isShown);
            Assert.Equal(new[] { AdRequest.TestDeviceSimulator, "device-9" }, banner.request.TestDevices);

            ads.ShowBanner();
            Assert.True(banner.isShown && ads.isBannerShowing);
            ads.HideBanner();
            Assert.False(banner.isShown || ads.isBannerShowing);

            ads.ShowBanner();
            // Turning the screen destroys the banner and builds a new one, which is shown again
            // because the old one was showing.
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Scene.Frames();
            Assert.True(banner.isDestroyed);
            Assert.NotSame(banner, BannerView.latest);
            Assert.True(BannerView.latest.isShown);

            // A failed load is logged as an error and clears isBannerShowing; a later ShowBanner
            // shows the newest banner.
            Assert.Contains("[E] ads (AdManager): System.Exception: no fill", Scene.Log(() => BannerView.latest.FailLoad("no fill")));
            Assert.False(ads.isBannerShowing);
            ads.ShowBanner();
            banner = BannerView.latest;
            Assert.True(banner.isShown);
            UnityEngine.SceneManagement.SceneManager.LoadScene("mainGame");
            Scene.Frames();
            Assert.True(banner.isDestroyed);

            // A second manager with no ad unit id creates no banner of its own, so latest still
            // points at the destroyed one.
            var silent = scene.Object("silent").AddComponent<AdManager>();
            Scene.Frames();
            silent.ShowBanner();
            Assert.Same(banner, BannerView.latest);
        }
    }

    [Fact]
    public void MusicFollowsTheSettingsAndTheSector()
    {
        using (var scene = new Scene())
        {
            var proxy = scene.Add<TibProxy>("proxy");
            var audio = scene.Object("audio", null, false);
            var master = audio.AddComponent<MasterAudio>();
            master.groupBuses.Add(new GroupBus { busName = "ui" });
            master.groupBuses.Add(new GroupBus { busName = "sfx" });
            master.musicPlaylists.Add(new MasterAudio.Playlist { playlistName = "calm" });
            master.musicPlaylists.Add(new MasterAudio.Playlist { playlistName = "combat" });
            var controller = audio.AddComponent<PlaylistController>();
            controller.startPlaylistName = "calm";
            var manager = audio.AddComponent<AudioManager>();
            manager.passivePlaylistName = "calm";
            manager.agressivePlaylistName = "combat";
            manager.hostileTerritoryDelay = 1f;
            audio.SetActive(true);
            Scene.Frames(2);
            // The three values end up as the playlist master volume, then the ui bus volume, then
            // the sfx bus volume.
            TibProxy.accountManager.UpdateSystemSettings(0.5f, 0.25f, 0.75f);
            Scene.Frames();
            Assert.Equal(0.5f, MasterAudio.PlaylistMasterVolume);
            Assert.Equal(0.25f, MasterAudio.GrabBusByName("ui").volume);
            Assert.Equal(0.75f, MasterAudio.GrabBusByName("sfx").volume);

            var server = new Server("Nova", new ClientSector(1, 2, SectorClass.FriendlyTurf, false));
            proxy.Connect(server);
            Scene.Frames();
            Assert.Equal("calm", manager.currentPlaylistName);
            server.MoveTo(new ClientSector(1, 2, SectorClass.Hostile, false));
            // With hostileTerritoryDelay at 1 second the switch waits: calm is still playing after
            // 25 frames, and combat has taken over after 35.
            Scene.Frames(25);
            Assert.Equal("calm", controller.CurrentPlaylist.playlistName);
            Scene.Frames(10);
            Assert.Equal("combat", controller.CurrentPlaylist.playlistName);

            // Music volume 0 mutes the playlists but keeps them playing. The same settings sent
            // again with no frame between leave them unmuted and stopped. Then 0.8 resumes the
            // combat playlist.
            TibProxy.accountManager.UpdateSystemSettings(0f, 0.25f, 0.75f);
            Scene.Frames();
            Assert.True(MasterAudio.PlaylistsMuted);
            Assert.Equal(PlaylistController.PlaylistStates.Playing, controller.PlaylistState);
            TibProxy.accountManager.UpdateSystemSettings(0f, 0.25f, 0.75f);
            Assert.False(MasterAudio.PlaylistsMuted);
            Assert.Equal(PlaylistController.PlaylistStates.Stopped, controller.PlaylistState);
            TibProxy.accountManager.UpdateSystemSettings(0.8f, 0.25f, 0.75f);
            Scene.Frames();
            Assert.Equal(PlaylistController.PlaylistStates.Playing, controller.PlaylistState);
            Assert.Equal("combat", controller.CurrentPlaylist.playlistName);
        }
    }

    [Fact]
    public void BrowserPlacesItsWebViewInItsSizerAndSendsPurchasesOut()
    {
        using (var scene = new Scene())
        {
            // An orthographic size of 360, half the 720-pixel height, gives the UI camera one
            // world unit per screen pixel.
            Screen.width = 1280;
            Screen.height = 720;
            var camera = scene.Add<Camera>("uiCamera");
            camera.orthographicSize = 360f;
            camera.gameObject.AddComponent<UICamera>();
            var screen = scene.Add<UIWidget>("screen");
            screen.width = 1280;
            screen.height = 720;
            InlineWebBrowser browser = null;
            GameCoreTests.Connect(scene, new ClientSector(0, 0, SectorClass.Neutral, false), null, dialogs =>
            {
                browser = scene.Object("browser", dialogs, false).AddComponent<InlineWebBrowser>();
                // Anchored gives a widget all four anchors on target. A widget anchored to the
                // screen is parented under the browser rather than under the screen.
                UIWidget Anchored(string name, Transform target)
                {
                    var widget = scene.Add<UIWidget>(name, target == screen.transform ? browser.transform : target);
                    foreach (var anchor in new[] { widget.leftAnchor, widget.rightAnchor, widget.bottomAnchor, widget.topAnchor }) anchor.target = target;
                    return widget;
                }
                browser.dialogContent = Anchored("content", screen.transform);
                browser.webViewSizer = Anchored("sizer", browser.dialogContent.transform);
                browser.fullScreenToolbar = scene.Add<UIWidget>("fullScreenBar", browser.transform);
                browser.fullScreenToolbar.height = 40;
                browser.windowedToolbar = scene.Add<UIWidget>("bar", browser.transform);
                browser.webView = scene.Object("webView", browser.transform);
            });
            int[] Insets(UniWebView v) { return new[] { v.insets.top, v.insets.left, v.insets.bottom, v.insets.right }; }

            // After two frames a UniWebView sits under webViewSizer with the URL loaded. In full
            // screen its insets (top, left, bottom, right) are 50, 2, 0, 2.
            InlineWebBrowser.ShowFullScreen("https://example.test/news");
            Scene.Frames(2);
            var view = browser.webViewSizer.GetComponentInChildren<UniWebView>();
            Assert.Equal("https://example.test/news", view.url);
            Assert.True(view.isShowing);
            Assert.Equal(new[] { 50, 2, 0, 2 }, Insets(view));
            // Doubling the screen height to 1440 doubles the top inset from 50 to 100, so insets
            // scale with screen pixels. The height is then reset for the steps that follow.
            Screen.height = 1440;
            Scene.Frames(3);
            Assert.Equal(100, view.insets.top);
            Screen.height = 720;
            Scene.Frames(3);

            view.url = "https://example.test/page2";
            view.Load();
            browser.BrowserBack();
            Assert.Equal("https://example.test/news", view.url);
            browser.BrowserForward();
            Assert.Equal("https://example.test/page2", view.url);

            // A URL under tib/blackdollars is not loaded in the view. The purchase page opens
            // through Application.OpenURL with the server's player name Nova, and the browser
            // closes, destroying the web view.
            view.url = "https://example.test/tib/blackdollars";
            Assert.Contains("Application.OpenURL: https://store.example/purchase/tib/blackdollars.php?playername=Nova&mobile=1", Scene.Log(view.Load));
            Assert.False(browser.gameObject.activeInHierarchy);
            Assert.True(view == null);

            InlineWebBrowser.Show("https://example.test/help");
            Scene.Frames(2);
            view = browser.webViewSizer.GetComponentInChildren<UniWebView>();
            // The windowed Show gives insets of 34, 2, 72, 2, and Hide destroys the web view just
            // as the purchase did.
            Assert.Equal(new[] { 34, 2, 72, 2 }, Insets(view));
            browser.Hide();
            Assert.True(view == null);
        }
    }
}
