// Stand-in for UNet's NetworkIdentity: an object's netId once spawned, whether this copy is the server's or a
// client's, its owner connection (the player's) and, on the owning client, isLocalPlayer/hasAuthority. assetId names
// the prefab an object comes from: there are no asset GUIDs here, so it is made from the prefab's name (a clone keeps
// its prefab's id; "(Clone)" is left out). Destroying a spawned server object also removes it from the clients.
// Objects of a loaded scene that carry one wait inactive (UNet's build step disables them) until the server spawns
// them (NetworkServer.SpawnObjects) or, on a client, the server's spawn message names their path; the
// NetworkManager's own object is left alone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        NetworkHash128 m_AssetId;
        public bool serverOnly;
        public bool localPlayerAuthority;
        [NonSerialized] NetworkInstanceId m_NetId;
        [NonSerialized] bool m_IsServer, m_IsClient, m_IsLocalPlayer;
        [NonSerialized] NetworkConnection m_ToClient;
        [NonSerialized] NetworkClient m_Client;
        [NonSerialized] short m_PlayerId = -1;
        [NonSerialized] internal string sceneKey;
        internal static readonly Dictionary<string, NetworkIdentity> waiting = new Dictionary<string, NetworkIdentity>();

        internal static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            foreach (var id in Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (!id.netId.IsEmpty() || id.GetComponents<NetworkManager>().Length > 0) continue;
                string key = StandIn.PathOf(id.gameObject);
                if (waiting.ContainsKey(key)) continue;
                waiting[key] = id;
                id.gameObject.SetActive(false);
            }
            if (NetworkServer.active) NetworkServer.SpawnObjects();
        }

        // A waiting scene object of that path, made active.
        internal static NetworkIdentity TakeWaiting(string key)
        {
            if (key == null || !waiting.TryGetValue(key, out var id)) return null;
            waiting.Remove(key);
            if (!id) return null;
            id.sceneKey = key;
            id.gameObject.SetActive(true);
            return id;
        }

        public NetworkHash128 assetId
        {
            get
            {
                if (!m_AssetId.IsValid())
                {
                    var n = name;
                    while (n.EndsWith("(Clone)")) n = n.Substring(0, n.Length - 7).TrimEnd();
                    m_AssetId = NetworkHash128.FromName(n);
                }
                return m_AssetId;
            }
        }
        public NetworkInstanceId netId => m_NetId;
        public bool isServer => m_IsServer;
        public bool isClient => m_IsClient;
        public bool isLocalPlayer => m_IsLocalPlayer;
        public bool hasAuthority => m_IsLocalPlayer;
        public NetworkConnection connectionToClient => m_ToClient;
        public NetworkConnection connectionToServer => m_Client?.connection;
        public short playerControllerId => m_PlayerId;

        void Awake() { var unused = assetId; }

        void OnDestroy()
        {
            if (m_IsServer) NetworkServer.Unspawn(this);
            else if (m_IsClient) m_Client?.Forget(this);
        }

        internal NetworkBehaviour[] Behaviours => GetComponents<NetworkBehaviour>();

        internal void StartServer(NetworkInstanceId id)
        {
            m_NetId = id;
            m_IsServer = true;
            foreach (var b in Behaviours) { b.BindLists(); b.MarkSent(); }
        }

        internal void StartClient(NetworkClient client, NetworkInstanceId id)
        {
            m_Client = client;
            m_NetId = id;
            m_IsClient = true;
            foreach (var b in Behaviours) b.BindLists();
        }

        internal void SetOwner(NetworkConnection conn, short controllerId) { m_ToClient = conn; m_PlayerId = controllerId; }
        internal void SetLocalPlayer(short controllerId) { m_IsLocalPlayer = true; m_PlayerId = controllerId; }

        internal void Reset()
        {
            m_NetId = default(NetworkInstanceId);
            m_IsServer = m_IsClient = m_IsLocalPlayer = false;
            m_ToClient = null;
            m_Client = null;
        }

        internal bool Changed() => Behaviours.Any(b => b.Changed());

        // Each behaviour's state as (type name, bytes), so a copy with other behaviours still reads the rest in step.
        internal byte[] SerializeAll(bool initial)
        {
            var w = new NetworkWriter();
            var all = Behaviours;
            w.WritePackedUInt32((uint)all.Length);
            foreach (var b in all)
            {
                var part = new NetworkWriter();
                try { b.OnSerialize(part, initial); }
                catch (Exception e) { Debug.LogException(e); }
                if (!initial) b.SentUpdate();
                w.Write(b.GetType().FullName);
                var bytes = part.ToArray();
                w.WritePackedUInt32((uint)bytes.Length);
                w.Write(bytes, bytes.Length);
            }
            return w.ToArray();
        }

        internal void DeserializeAll(NetworkReader r, bool initial)
        {
            var all = Behaviours.ToList();
            for (int n = (int)r.ReadPackedUInt32(); n > 0; n--)
            {
                string type = r.ReadString();
                var part = new NetworkReader(r.ReadBytes((int)r.ReadPackedUInt32())) { find = r.find };
                var b = all.FirstOrDefault(x => x.GetType().FullName == type);
                if (b == null) { Debug.LogWarning("No " + type + " on " + name + " for its synced state [netId=" + netId + "]"); continue; }
                all.Remove(b);
                try { b.OnDeserialize(part, initial); }
                catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
            }
        }
    }
}
