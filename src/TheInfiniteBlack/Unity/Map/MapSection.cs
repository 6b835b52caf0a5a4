/*
 * Builds and tracks square blocks of map tiles. Create makes a child GameObject under the map root
 * and fills it with sectionSize×sectionSize MapSector records, placing the builder's quad corners
 * at each grid cell. Each MapSector holds its global sector coordinates and a player flag, which
 * OnUpdate sets from the game state's location and ResetState clears. The builder's quad must
 * already exist, so its geometry coroutine has to finish before Create runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TheInfiniteBlack.Unity.Map
{
    /// <summary>
    /// A square block of the map's sectors, under the map root.
    /// </summary>
    public class MapSection : MonoBehaviour
    {
        private readonly List<MapSector> _sectors = new List<MapSector>();

        public IList<MapSector> sectors { get { return _sectors; } }

        public static MapSection Create(GameObject mapRoot, SectorGeometryBuilder builder, Vector3 sectionPos, Vector3 sectorMargin, int sectionSize, int x, int y)
        {
            var go = new GameObject();
            go.name = string.Format("Section {0},{1}", x, y);
            go.transform.parent = mapRoot.transform;
            go.transform.localPosition = sectionPos;
            var section = go.AddComponent<MapSection>();
            // The step is the tile's width and height (quad corner 2 minus corner 0) plus the
            // margin. For example, tileSize 10 with a margin of (2,2) gives a step of (12,12).
            var step = new Vector3(builder.quad[2].x - builder.quad[0].x + sectorMargin.x, builder.quad[2].y - builder.quad[0].y + sectorMargin.y);
            for (var j = 0; j < sectionSize; j++)
            {
                for (var i = 0; i < sectionSize; i++)
                {
                    // Sector rows grow downward, as in SectorMap's coordinates.
                    var pos = new Vector3(i * step.x, -j * step.y);
                    // These are global coordinates. With sectionSize 4, section (1,2) and i=3, j=0
                    // give sector (7,8).
                    var sector = new MapSector(x * sectionSize + i, y * sectionSize + j);
                    for (var v = 0; v < 4; v++) sector.vertices[v] = pos + builder.quad[v];
                    section._sectors.Add(sector);
                }
            }
            return section;
        }

        public void ResetState()
        {
            for (var i = 0; i < _sectors.Count; i++) _sectors[i].isPlayerSector = false;
        }

        /// <summary>
        /// Marks the player's sector while the universe shown is the player's.
        /// </summary>
        public void OnUpdate(bool riftSpace)
        {
            var loc = TibProxy.gameState.MyLoc;
            for (var i = 0; i < _sectors.Count; i++)
            {
                var s = _sectors[i];
                // A tile is marked only when both its coordinates and the rift flag match. The
                // same coordinates in the other universe stay unmarked.
                s.isPlayerSector = loc.Rift == riftSpace && s.x == loc.X && s.y == loc.Y;
            }
        }
    }

    public class MapSector
    {
        public readonly int x;
        public readonly int y;
        /// <summary>
        /// The tile's corners in its section.
        /// </summary>
        public readonly Vector3[] vertices = new Vector3[4];
        public bool isPlayerSector;

        public MapSector(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class SectorPlayerList : MonoBehaviour
    {
    }

    public class SectorCountdownTimer : MonoBehaviour
    {
    }
}
