// Stand-in for PathologicalGames' PoolManager (PoolManager.Pools, SpawnPoolsDict, SpawnPool): pools really spawn and
// despawn. Spawn reuses a despawned instance of the prefab, else instantiates the prefab under the pool's object;
// Despawn deactivates the instance and keeps it for the next Spawn; Despawn(t, seconds) does so later (a coroutine of
// the pool, so StopAllCoroutines on the pool cancels it). No scene holds pools here, so Pools[name] makes the pool on
// first use (an object "<name>Pool"), and a prefab name the pool has not seen is taken to be the engine's prefab of that
// name: the Resources prefab whose path StandIn.Assets names with that last part (else a blank placeholder prefab).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public sealed class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key] => pools.TryGetValue(key, out var pool) && pool != null ? pool : Create(key);

        public SpawnPool Create(string poolName)
        {
            var pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
            pool.poolName = poolName;
            Add(pool);
            return pool;
        }

        internal void Add(SpawnPool pool) => pools[pool.poolName] = pool;

        internal void Remove(SpawnPool pool)
        {
            if (pools.TryGetValue(pool.poolName, out var have) && ReferenceEquals(have, pool)) pools.Remove(pool.poolName);
        }
    }

    public sealed class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        readonly List<Transform> spawned = new List<Transform>();
        readonly Dictionary<Transform, Queue<Transform>> waiting = new Dictionary<Transform, Queue<Transform>>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Transform, int> lives = new Dictionary<Transform, int>(ReferenceEqualityComparer.Instance);

        public Transform group => transform;

        void Awake()
        {
            if (poolName.Length == 0) poolName = name.EndsWith("Pool") ? name.Substring(0, name.Length - 4) : name;
            PoolManager.Pools.Add(this);
        }

        void OnDestroy() => PoolManager.Pools.Remove(this);

        public Transform Spawn(string prefabName)
        {
            if (!prefabs.TryGetValue(prefabName, out var prefab) || prefab == null)
            {
                var path = StandIn.Assets.Keys.FirstOrDefault(k => k.Equals(prefabName, StringComparison.OrdinalIgnoreCase)
                    || k.EndsWith("/" + prefabName, StringComparison.OrdinalIgnoreCase)) ?? prefabName;
                prefabs[prefabName] = prefab = Resources.Load<GameObject>(path).transform;
            }
            return Spawn(prefab, null);
        }

        public Transform Spawn(GameObject prefab) => Spawn(prefab.transform, null);
        public Transform Spawn(GameObject prefab, Transform parent) => Spawn(prefab.transform, parent);
        public Transform Spawn(Transform prefab) => Spawn(prefab, null);

        public Transform Spawn(Transform prefab, Transform parent)
        {
            Transform inst = null;
            if (waiting.TryGetValue(prefab, out var queue))
                while (inst == null && queue.Count > 0) inst = queue.Dequeue();
            if (inst == null)
            {
                int n = 1;
                foreach (var p in prefabOf.Values) if (ReferenceEquals(p, prefab)) n++;
                inst = Instantiate(prefab.gameObject, parent != null ? parent : group).transform;
                inst.name = prefab.name + n.ToString("000");
                prefabOf[inst] = prefab;
                lives[inst] = 0;
            }
            else
            {
                inst.SetParent(parent != null ? parent : group, false);
                inst.gameObject.SetActive(true);
            }
            spawned.Add(inst);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            if (instance == null || !spawned.Remove(instance))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool.");
                return;
            }
            lives[instance]++;
            instance.gameObject.SetActive(false);
            instance.SetParent(group, true);
            var prefab = prefabOf[instance];
            if (!waiting.TryGetValue(prefab, out var queue)) waiting[prefab] = queue = new Queue<Transform>();
            queue.Enqueue(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            if (instance != null && spawned.Contains(instance)) StartCoroutine(DespawnLater(instance, seconds, lives[instance]));
            else Despawn(instance);
        }

        IEnumerator DespawnLater(Transform instance, float seconds, int life)
        {
            yield return new WaitForSeconds(seconds);
            if (instance != null && lives[instance] == life && spawned.Contains(instance)) Despawn(instance);
        }

        public bool IsSpawned(Transform instance) => instance != null && spawned.Contains(instance);
    }
}
