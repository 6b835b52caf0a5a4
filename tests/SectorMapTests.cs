/*
 * Builds a sector map with its skybox, scene manager, tile atlas, player-list pool and camera, and
 * lets it load over several frames. It then drives a connection through TibProxy to check that the
 * camera, the backgrounds and the player marker follow the player's sector and the universe view.
 */
using System.Linq;
using GameServer;
using PathologicalGames;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Unity;
using TheInfiniteBlack.Unity.Map;
using TheInfiniteBlack.Unity.UI;
using UnityEngine;
using Xunit;

public class SectorMapTests
{
    [Fact]
    public void MapBuildsItsSectionsThenFollowsThePlayer()
    {
        using (var scene = new Scene())
        {
            var proxy = scene.Add<TibProxy>("proxy");
            var skybox = scene.Add<SkyboxManager>("skybox");
            skybox.normalBackground = scene.Object("normal", skybox.transform);
            skybox.riftBackground = scene.Object("rift", skybox.transform);
            scene.Add<TheInfiniteBlack.Unity.Map.SceneManager>("scenes");
            var go = scene.Object("map", null, false);
            var map = go.AddComponent<SectorMap>();
            map.mapRoot = scene.Object("root", go.transform);
            map.tileSize = 2f;
            map.spriteSize = 32;
            map.tileAtlas = go.AddComponent<UIAtlas>();
            map.tileAtlas.texture = new Texture2D(256, 256);
            map.tileAtlas.spriteList.Add(new UISpriteData { name = "space", x = 32, y = 0 });
            map.mapLayers = new[] { "space" };
            map.playerListPrefab = scene.Object("playerList", null, false).AddComponent<SectorPlayerList>().transform;
            map.playerListPool = scene.Add<SpawnPool>("lists");
            map.playerListOffset = new Vector3(0f, 0.5f);
            var camera = scene.Add<Camera>("mapCamera");
            camera.transform.localPosition = new Vector3(0f, 0f, -10f);
            go.GetComponent<SectorMapController>().mapCamera = camera;
            go.SetActive(true);
            // Sections load one per frame, so 80 frames cover all 64, and totalLoadTime is
            // expected to equal 64 frame times.
            Scene.Frames(80);

            var sections = map.mapRoot.transform.GetComponentsInChildren<MapSection>(true);
            Assert.Equal(64, sections.Length);
            // Index 9 is section (1,1), so sections run eight to a row. Each section spans 20
            // world units, which is ten sectors at tileSize 2, so its sector coordinates start at
            // 10 and its second sector has x 11.
            Assert.Equal("9 - Section 1,1", sections[9].name);
            Assert.Equal(new Vector3(20f, -20f), sections[9].transform.localPosition);
            Assert.Equal(11, sections[9].sectors[1].x);
            Assert.Equal(1f, map.loadProgress);
            Assert.Equal(64 * RealTime.deltaTime, map.totalLoadTime, 4);
            Assert.Equal("login", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.False(camera.enabled);

            int x, y;
            map.WorldCoordsToSectorCoords(map.SectorCoordsToWorldCoords(12, 34), out x, out y);
            Assert.Equal(new[] { 12, 34 }, new[] { x, y });
            var list = map.BuildPlayerList(new MapSector(3, 4));
            // Sector (3,4) maps to (3*2, -4*2), and the 0.5 list offset lifts y to -7.5.
            Assert.Equal(new Vector3(6f, -7.5f), list.transform.localPosition);
            map.ReleasePlayerList(list);
            Assert.False(list.gameObject.activeInHierarchy);

            // Connecting in rift sector (12,34) enables the camera at (24,-68) with its z of -10
            // kept, and it shows the rift background. The marker appears on the next frame.
            var server = new Server("Nova", new ClientSector(12, 34, SectorClass.Neutral, true));
            proxy.Connect(server);
            Assert.True(camera.enabled);
            Assert.Equal(new Vector3(24f, -68f, -10f), camera.transform.position);
            Assert.True(skybox.riftBackground.activeInHierarchy);
            Assert.False(skybox.normalBackground.activeInHierarchy);
            Scene.Frames();
            var marked = sections.SelectMany(s => s.sectors).Single(s => s.isPlayerSector);
            Assert.Equal(new[] { 12, 34 }, new[] { marked.x, marked.y });

            // Switching to the universe view leaves rift space, swaps the backgrounds and clears
            // the marker.
            map.ToggleUniverseView();
            Assert.False(map.riftSpace);
            Assert.False(skybox.riftBackground.activeInHierarchy);
            Assert.True(skybox.normalBackground.activeInHierarchy);
            Scene.Frames();
            Assert.DoesNotContain(sections.SelectMany(s => s.sectors), s => s.isPlayerSector);

            map.ToggleUniverseView();
            Scene.Frames();
            // Disconnecting disables the camera and leaves no sector marked.
            server.Disconnect("closed");
            Assert.False(camera.enabled);
            Assert.DoesNotContain(sections.SelectMany(s => s.sectors), s => s.isPlayerSector);
        }
    }
}
