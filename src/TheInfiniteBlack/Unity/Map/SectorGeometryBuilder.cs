using System.Collections;
using UnityEngine;

namespace TheInfiniteBlack.Unity.Map
{
    /// <summary>
    /// Works out what a sector is drawn with: the quad of one tile, and for each map layer the UV
    /// rectangle (x, y, width, height) of its spriteSize square in the tile atlas, one layer a frame.
    /// </summary>
    public class SectorGeometryBuilder
    {
        private readonly UIAtlas _atlas;
        private readonly string[] _mapLayers;
        private readonly float _tileSize;
        private readonly int _spriteSize;

        public SectorGeometryBuilder(UIAtlas atlas, string[] mapLayers, float tileSize, int spriteSize)
        {
            _atlas = atlas;
            _mapLayers = mapLayers;
            _tileSize = tileSize;
            _spriteSize = spriteSize;
        }

        public Vector3[] quad { get; private set; }
        public Vector4[] layerUVs { get; private set; }

        public IEnumerator CreateSectorGeometryCoroutine()
        {
            var half = _tileSize / 2f;
            quad = new[] { new Vector3(-half, -half), new Vector3(-half, half), new Vector3(half, half), new Vector3(half, -half) };
            layerUVs = new Vector4[_mapLayers.Length];
            float texWidth = _atlas.texture.width, texHeight = _atlas.texture.height;
            for (var i = 0; i < _mapLayers.Length; i++)
            {
                // Atlas sprites are placed from the top left, UVs from the bottom left.
                var sprite = _atlas.GetSprite(_mapLayers[i]);
                layerUVs[i] = new Vector4(sprite.x / texWidth, 1f - (sprite.y + _spriteSize) / texHeight, _spriteSize / texWidth, _spriteSize / texHeight);
                yield return null;
            }
        }
    }
}
