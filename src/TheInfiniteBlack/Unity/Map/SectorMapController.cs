/*
 * Moves the map camera to sector positions that the SectorMap on this object computes. It either
 * jumps there or springs there with SpringPosition, keeping the camera's current z.
 */
using TheInfiniteBlack.Library.Client;
using UnityEngine;

namespace TheInfiniteBlack.Unity.Map
{
    /// <summary>
    /// Points the map camera at sectors; the camera keeps its own depth (z).
    /// </summary>
    public class SectorMapController : MonoBehaviour
    {
        public Camera mapCamera;
        public float springStrength = 8f;

        public bool isCameraActive
        {
            get { return mapCamera.enabled; }
            set { mapCamera.enabled = value; }
        }

        public void SnapToSector(ClientSector sector)
        {
            mapCamera.transform.position = SectorPosition(sector);
        }

        public void TranslateToPlayerSector(bool animate)
        {
            var sector = TibProxy.gameState.MyLoc;
            if (!animate)
            {
                SnapToSector(sector);
                return;
            }
            var camTrans = mapCamera.transform;
            // SpringPosition moves the local position, so a parented camera needs the world target
            // converted into its parent's space.
            var target = camTrans.parent == null ? SectorPosition(sector) : camTrans.parent.InverseTransformPoint(SectorPosition(sector));
            SpringPosition.Begin(mapCamera.gameObject, target, springStrength);
        }

        private Vector3 SectorPosition(ClientSector sector)
        {
            // Needs a SectorMap component on this same GameObject.
            var pos = GetComponent<SectorMap>().SectorCoordsToWorldCoords(sector.X, sector.Y);
            return new Vector3(pos.x, pos.y, mapCamera.transform.position.z);
        }
    }
}
