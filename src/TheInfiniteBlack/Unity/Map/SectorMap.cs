/*
 * Builds a grid of map sections for the sector map, keeps them updated each frame, and places
 * pooled player lists and countdown timers over individual sectors. Start launches a coroutine
 * that first creates shared tile geometry and then lays out an 8 by 8 grid of sections, one per
 * frame, reporting progress through loadProgress. While the component is enabled, a second
 * coroutine calls OnUpdate on every section, but only once the player is logged in, the map is
 * initialized and the map camera is enabled. The map is initialized by the first location change
 * after startup or after a disconnect, and a disconnect clears that state and resets every
 * section.
 */
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;
using PathologicalGames;
using UnityEngine;
using Tib = TheInfiniteBlack.Library;

namespace TheInfiniteBlack.Unity.Map
{
    /// <summary>
    /// Needs a SectorMapController on the same object; Start fetches it and uses it for the camera
    /// and for snapping to the player's sector.
    /// </summary>
    [AdvancedInspector]
    [RequireComponent(typeof(SectorMapController))]
    public class SectorMap : UI.PreInstantiatedSingleton<SectorMap>
    {
        // Map Config Group
        [Inspect(0), Group("Map Config", Priority = 10, Expandable = false)]
        public SectorMapController controller;
        [Inspect(1), Group("Map Config")]
        public GameObject mapRoot;
        [Inspect(2), Group("Map Config")]
        public int spriteSize;
        [Inspect(3), Group("Map Config")]
        public float tileSize;
        [Inspect(4), Group("Map Config")]
        public float tileZ = 1.0f;
        [Inspect(5), Group("Map Config")]
        public UIAtlas tileAtlas;
        [Inspect(6), Group("Map Config")]
        public string[] mapLayers;
        [Inspect(7), Group("Map Config")]
        public bool initializeSectorsOnStart = true;

        /// <summary>
        /// Sections are added in row-major order, so the 64 starting slots fit the 8 by 8 grid
        /// without resizing.
        /// </summary>
        private readonly List<MapSection> _sections = new List<MapSection>(64);
        // player list config
        [Inspect(0), Group("Player List Config", Priority = 20, Expandable = false)]
        public Transform playerListPrefab;
        [Inspect(1), Group("Player List Config")]
        public SpawnPool playerListPool;
        [Inspect(2), Group("Player List Config")]
        public float playerListScale = 0.005f;
        [Inspect(3), Group("Player List Config")]
        public Vector3 playerListOffset;
        // countdown timer config
        [Inspect(0), Group("Timer Config", Priority = 30, Expandable = false)]
        public Transform countdownTimerPrefab;
        [Inspect(1), Group("Timer Config")]
        public SpawnPool countdownTimerPool;
        [Inspect(2), Group("Timer Config")]
        public float countdownTimerScale = 0.005f;
        [Inspect(3), Group("Timer Config")]
        public Vector3 countdownTimerOffset;

        [HideInInspector]
        public float totalLoadTime; 
        [HideInInspector]
        public float loadProgress;

        #region fields
        private bool _riftSpace = false;
        private bool _isMapInitialized;
        /// <summary>
        /// Set when BuildSectorsCoroutine begins, so any later call to that coroutine exits at
        /// once.
        /// </summary>
        private bool _isBuildingMap;
        /// <summary>
        /// Keeps UpdateMapSectionsCoroutine from running twice; OnDisable and the disconnect
        /// handler clear it so the loop can be started again.
        /// </summary>
        private bool _mapupdateIsRunning;
        #endregion

        #region properties
        public bool riftSpace
        {
            get { return _riftSpace; }
            // Only a real change is applied, and the skybox is updated only when a SkyboxManager
            // instance exists.
            set
            {
                if (value == _riftSpace) return;
                _riftSpace = value;
                if (UI.SkyboxManager.Instance == null) return;
                UI.SkyboxManager.Instance.UpdateUniverseBackground(_riftSpace);
            }
        }
        #endregion
        #region class methods
        public void ToggleUniverseView() { riftSpace = !_riftSpace; }
        /// <summary>
        /// Converts to the map's local space, then divides by tileSize and rounds; y is negated
        /// because map rows run downward. With tileSize 2, local (6.2, -3.9) gives sector (3, 2).
        /// </summary>
        public void WorldCoordsToSectorCoords(Vector3 worldCoords, out int localX, out int localY)
        {
            var pos = transform.InverseTransformPoint(worldCoords);
            localX = Mathf.RoundToInt(pos.x / tileSize);
            localY = Mathf.RoundToInt(-pos.y / tileSize);
        }
        /// <summary>
        /// Map coordinates keep y positive, so y is negated before converting from local to world
        /// space. Sector (3, 2) with tileSize 2 becomes local (6, -4, 0).
        /// </summary>
        public Vector3 SectorCoordsToWorldCoords(int sectorX, int sectorY)
        {
            var pos = SectorCoordsToMapCoords(sectorX, sectorY);
            var worldPos = transform.TransformPoint(pos.x, -pos.y, pos.z);
            return worldPos;
        }
        public Vector3 SectorCoordsToMapCoords(int sectorX, int sectorY)
        {
            var x = sectorX * tileSize;
            var y = sectorY * tileSize;
            return new Vector3(x, y);
        }
        #endregion
        #region player list methods
        public void ReleasePlayerList(SectorPlayerList list)
        {
            playerListPool.Despawn(list.transform);
        }
        /// <summary>
        /// Spawns the list at the sector's world position under the pool's transform, then applies
        /// the offset in that local space and a uniform scale.
        /// </summary>
        public SectorPlayerList BuildPlayerList(MapSector sector)
        {
            var worldPos = SectorCoordsToWorldCoords(sector.x, sector.y);
            var spawn = playerListPool.Spawn(playerListPrefab, worldPos, Quaternion.identity, playerListPool.transform);
            spawn.localPosition += playerListOffset;
            spawn.localScale = new Vector3(playerListScale, playerListScale, playerListScale);
            var list = spawn.GetComponent<SectorPlayerList>();
            return list;
        }
        #endregion
        #region countdown timer methods
        /// <summary>
        /// Same placement as BuildPlayerList, but it uses the timer pool, prefab, offset and scale.
        /// </summary>
        public SectorCountdownTimer AcquireCountdownTimer(MapSector sector)
        {
            var worldPos = SectorCoordsToWorldCoords(sector.x, sector.y);
            var spawn = countdownTimerPool.Spawn(countdownTimerPrefab, worldPos, Quaternion.identity, countdownTimerPool.transform);
            spawn.localPosition += countdownTimerOffset;
            spawn.localScale = new Vector3(countdownTimerScale, countdownTimerScale, countdownTimerScale);
            var timer = spawn.GetComponent<SectorCountdownTimer>();
            return timer;
        }
        public void ReleaseCountdownTimer(SectorCountdownTimer countdownTimer)
        {
            countdownTimerPool.Despawn(countdownTimer.transform);
        }
        #endregion
        #region event handlers
        /// <summary>
        /// Each handler is removed before it is added, so repeated OnEnable calls leave exactly one
        /// subscription.
        /// </summary>
        private void RegisterEventHandlers()
        {
            TibProxy.Instance.onLocationChangedEvent -= TibProxy_onLocationChangedEvent;
            TibProxy.Instance.onLocationChangedEvent += TibProxy_onLocationChangedEvent;
            TibProxy.Instance.onDisconnectEvent -= TibProxy_onDisconnectEvent;
            TibProxy.Instance.onDisconnectEvent += TibProxy_onDisconnectEvent;
        }
        private void UnregisterEventHandlers()
        {
            TibProxy.Instance.onLocationChangedEvent -= TibProxy_onLocationChangedEvent;
            TibProxy.Instance.onDisconnectEvent -= TibProxy_onDisconnectEvent;
        }
        /// <summary>
        /// Only the first location change after startup or a disconnect sets up the map; later
        /// moves return at the first check.
        /// </summary>
        private void TibProxy_onLocationChangedEvent(object sender, Tib.Client.Events.LocationChangedEventArgs e)
        {
            if (_sections == null || _isMapInitialized) return;

            // set initial state of map
            if (!_isMapInitialized)
            {
                if (!controller.isCameraActive) controller.isCameraActive = true;
                _isMapInitialized = true;
                // The map snaps to the current location before the rift flag and the move toward
                // the player's sector are applied.
                controller.SnapToSector(TibProxy.gameState.MyLoc);
                riftSpace = TibProxy.gameState.MyLoc.Rift;
                controller.TranslateToPlayerSector(false);            
            }
        }
        /// <summary>
        /// Clearing _isMapInitialized means the next location change sets the map up again, and
        /// each section drops its state.
        /// </summary>
        private void TibProxy_onDisconnectEvent(object sender, Tib.Client.Events.DisconnectEventArgs e)
        {
            _mapupdateIsRunning = false;
            _isMapInitialized = false;
            controller.isCameraActive = false;
            if (_sections == null) return;
            for (var i = 0; i < _sections.Count; i++) _sections[i].ResetState();
        }        
        #endregion
        #region properties
        public bool isInitialized { get { return _isMapInitialized; } }
        #endregion
        #region unity methods
        /// <summary>
        /// The camera stays off until the first location change turns it on.
        /// </summary>
        private void Start()
        {
            controller = GetComponent<SectorMapController>();
            _isMapInitialized = false;
            loadProgress = 0.0f;
            totalLoadTime = 0.0f;
            riftSpace = false;
            controller.isCameraActive = false;
            if (initializeSectorsOnStart)
            {
                StartCoroutine(BuildSectorsCoroutine());
            }
        }
        /// <summary>
        /// Stops this component's coroutines before the update loop starts again, so only one loop
        /// runs after each enable.
        /// </summary>
        private void OnEnable()
        {
            StopAllCoroutines();
            RegisterEventHandlers();
            StartCoroutine(UpdateMapSectionsCoroutine());
        }        
        private void OnDisable()
        {
            UnregisterEventHandlers();            
            _mapupdateIsRunning = false;
        }
        #endregion
        #region coroutines
        /// <summary>
        /// Only one build can run. It waits a frame, builds the shared geometry and then creates
        /// one section per frame, adding each waited frame's real time to the load time.
        /// </summary>
        IEnumerator BuildSectorsCoroutine()
        {
            if (_isBuildingMap) yield break;
            _isBuildingMap = true;
            yield return new WaitForEndOfFrame();
            const int mapSize = 8;
            const int sectionSize = 10;
            var sectorMargin = Vector3.zero;
            const int totalSize = mapSize * mapSize;
            var loaded = 0f;
            var loadTime = 0.0f;
            
            var builder = new SectorGeometryBuilder(tileAtlas, mapLayers, tileSize, spriteSize);
            yield return new WaitForEndOfFrame();
            yield return StartCoroutine(builder.CreateSectorGeometryCoroutine());

            // create all sections
            var sectionPos = transform.localPosition;
            for (int idx = 0, y = 0; y < mapSize; ++y)
            {
                for (var x = 0; x < mapSize; ++x)
                {
                    var section = MapSection.Create(mapRoot, builder, sectionPos, sectorMargin, sectionSize, x, y);
                    section.name = idx + " - " + section.name;
                    _sections.Add(section);
                    // Sections in a row are spaced sectionSize * tileSize apart; with tileSize 2
                    // that is 20 units.
                    var deltaX = sectionSize*tileSize;
                    sectionPos += new Vector3(deltaX, 0, 0);
                    loaded += 1;
                    // A fraction of the 64 sections; after 10 sections it is 10/64, about 0.156.
                    loadProgress = loaded / totalSize;
                    yield return new WaitForEndOfFrame();
                    loadTime += RealTime.deltaTime;
                    ++idx;
                }
                // The next row starts back at the map's origin and drops one more section height;
                // with tileSize 2, row 1 starts at y = -20 and row 2 at y = -40.
                var deltaY = -(y+1) * (sectionSize * tileSize);
                sectionPos = transform.localPosition + new Vector3(0, deltaY, 0);
                loadProgress = loaded / totalSize;
            }
            yield return new WaitForEndOfFrame();
            totalLoadTime = loadTime;

            // After the build the game moves to the login scene, but only if a SceneManager
            // exists.
            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.GotoLoginScene();
            }
        }
        /// <summary>
        /// Runs at the end of each frame while the component is enabled and skips frames until the
        /// player is logged in, the map is initialized and the map camera is enabled.
        /// </summary>
        IEnumerator UpdateMapSectionsCoroutine()
        {
            if (_mapupdateIsRunning) yield break;
            _mapupdateIsRunning = true;
            while (true)
            {                
                yield return new WaitForEndOfFrame();
                if (TibProxy.gameState == null || !TibProxy.gameState.IsLoggedIn) continue;
                if (!_isMapInitialized) continue;
                if (!controller || !controller.mapCamera.enabled) continue;
                // Each section receives the current rift flag on every update.
                for (var i = 0; i < _sections.Count; i++) _sections[i].OnUpdate(riftSpace);
            }
        }
        #endregion
    }
}
