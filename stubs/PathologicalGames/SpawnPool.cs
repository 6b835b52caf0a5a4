// Replacement for the PathologicalGames pooling library: a pool that instantiates prefabs through the
// engine and reuses the instances it has despawned.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        private readonly List<Transform> _spawned = new List<Transform>();
        private readonly Dictionary<Transform, Transform> _prefabOf = new Dictionary<Transform, Transform>();

        public Transform Spawn(Transform prefab) { return Spawn(prefab, transform); }

        /// <summary>Reuses a despawned instance of prefab, or instantiates one, under parent; sends it OnSpawned.</summary>
        public Transform Spawn(Transform prefab, Transform parent)
        {
            var instance = _prefabOf.Where(p => p.Value == prefab && !_spawned.Contains(p.Key) && p.Key).Select(p => p.Key).FirstOrDefault();
            if (instance == null)
            {
                instance = Instantiate(prefab);
                _prefabOf[instance] = prefab;
            }
            instance.parent = parent;
            _spawned.Add(instance);
            instance.gameObject.SetActive(true);
            instance.gameObject.SendMessage("OnSpawned", this);
            return instance;
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            var instance = Spawn(prefab, parent);
            instance.position = pos;
            instance.localRotation = rot;
            return instance;
        }

        public void Despawn(Transform instance) { Despawn(instance, transform); }

        /// <summary>Sends OnDespawned, deactivates the instance and puts it under parent.</summary>
        public void Despawn(Transform instance, Transform parent)
        {
            if (!_spawned.Remove(instance)) return;
            instance.gameObject.SendMessage("OnDespawned", this);
            instance.gameObject.SetActive(false);
            instance.parent = parent;
        }

        public void DespawnAll()
        {
            foreach (var instance in _spawned.ToList()) Despawn(instance);
        }
    }
}
