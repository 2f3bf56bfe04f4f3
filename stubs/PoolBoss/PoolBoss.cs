// Stand-in for the Core GameKit package's PoolBoss (DarkTonic.CoreGameKit): one pool a prefab.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.CoreGameKit
{
    public static class PoolBoss
    {
        static readonly Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();

        /// <summary>Reuses a despawned clone or instantiates one, then places, parents and activates it.</summary>
        public static Transform Spawn(Transform transToSpawn, Vector3 position, Quaternion rotation, Transform parentTransform = null)
        {
            if (!pools.TryGetValue(transToSpawn, out List<Transform> pool)) pools[transToSpawn] = pool = new List<Transform>();
            Transform clone = pool.Find(t => t != null && !t.gameObject.activeSelf);
            if (clone == null)
            {
                clone = Object.Instantiate(transToSpawn);
                clone.gameObject.SetActive(false);
                pool.Add(clone);
            }
            clone.SetParent(parentTransform);
            clone.position = position;
            clone.rotation = rotation;
            clone.localScale = transToSpawn.localScale;
            clone.gameObject.SetActive(true);
            return clone;
        }

        /// <summary>Deactivates the object for reuse. sendEvent would announce it; nothing here listens.</summary>
        public static void Despawn(Transform transToDespawn, bool sendEvent = true)
        {
            transToDespawn.gameObject.SetActive(false);
        }

        public static void DespawnAllPrefabs()
        {
            foreach (List<Transform> pool in pools.Values)
            {
                foreach (Transform clone in pool)
                {
                    if (clone != null) clone.gameObject.SetActive(false);
                }
            }
        }
    }
}
