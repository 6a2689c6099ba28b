// Stand-in for UNet's NetworkClient and ClientScene: a client connects to a server at the host and port it is given
// (see NetworkConnection.cs) and keeps its own copies of the objects the server spawns (made from the registered prefab or
// spawn handler for their assetId, or the scene object on the same path), applies their synced state, runs the RPCs
// and SyncList changes sent for them, and removes them when the server destroys them. ClientScene answers for the
// client that was last made ready (or made at all).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public delegate GameObject SpawnDelegate(Vector3 position, NetworkHash128 assetId);
    public delegate void UnSpawnDelegate(GameObject spawned);

    public class NetworkClient
    {
        static readonly List<NetworkClient> clients = new List<NetworkClient>();
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
        internal readonly List<PlayerController> localPlayers = new List<PlayerController>();
        internal bool ready;
        NetworkConnection conn;
        bool connecting, failed;

        public static List<NetworkClient> allClients => clients;
        public static bool active => clients.Count > 0;
        public NetworkConnection connection => conn;
        public bool isConnected => conn != null && conn.isConnected;
        public string serverIp { get; private set; }
        public int serverPort { get; private set; }

        public NetworkClient()
        {
            Loopback.Hook();
            clients.Add(this);
        }

        /// <summary>
        /// Any id is accepted and replaces an earlier handler, while UNet refuses ids in its
        /// internal system range. Handlers for ObjectSpawn, ObjectDestroy, Rpc, SyncList and
        /// UpdateVars are never called, because Handle consumes those types first.
        /// </summary>
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
        public bool Send(short msgType, MessageBase msg)
        {
            if (conn != null && conn.isConnected) return conn.Send(msgType, msg);
            Debug.LogError("NetworkClient Send when not connected to a server");
            return false;
        }
        /// <summary>
        /// Always 0 in this stub; UNet returns the connection's round-trip time in milliseconds, as
        /// measured by its transport layer.
        /// </summary>
        public int GetRTT() => 0;

        public void Connect(string serverIp, int serverPort)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            var c = new NetworkConnection { address = serverIp, hostId = 0, client = this };
            var toServer = Loopback.Connect(serverIp, serverPort, bytes => c.inbox.Enqueue(bytes));
            conn = c;
            if (toServer == null) { failed = true; c.lastError = NetworkError.Timeout; return; }
            c.peer = toServer;
            c.open = true;
            c.connectionId = 1;
            connecting = true;
        }

        public void Disconnect()
        {
            ready = false;
            conn?.Disconnect();
            if (conn != null) conn.closed = true;
        }

        public void Shutdown()
        {
            Disconnect();
            clients.Remove(this);
            if (ClientScene.readyClient == this) ClientScene.readyClient = null;
        }

        internal void Forget(NetworkIdentity id)
        {
            objects.Remove(id.netId.Value);
            localPlayers.RemoveAll(p => p.gameObject == id.gameObject);
        }

        internal GameObject Find(NetworkInstanceId netId) => objects.TryGetValue(netId.Value, out var id) && id ? id.gameObject : null;

        #region the frame loop
        internal void Pump()
        {
            var c = conn;
            if (c == null) return;
            if (failed)
            {
                failed = false;
                NetworkConnection.Raise(handlers, MsgType.Disconnect, c);
                return;
            }
            if (connecting)
            {
                connecting = false;
                NetworkConnection.Raise(handlers, MsgType.Connect, c);
            }
            if (!c.Drain(Handle, Find))
            {
                ready = false;
                NetworkConnection.Raise(handlers, MsgType.Disconnect, c);
            }
        }

        void Handle(NetworkMessage msg)
        {
            var r = msg.reader;
            switch (msg.msgType)
            {
                case MsgType.ObjectSpawn: OnSpawn(r); return;
                case MsgType.ObjectDestroy: OnDestroyed(r.ReadNetworkId()); return;
                case MsgType.Rpc:
                case MsgType.SyncList:
                    {
                        var kind = msg.msgType == MsgType.Rpc ? NetworkBehaviour.Kind.Rpc : NetworkBehaviour.Kind.SyncList;
                        int hash = 0;
                        if (kind == NetworkBehaviour.Kind.Rpc) hash = (int)r.ReadPackedUInt32();
                        var netId = r.ReadNetworkId();
                        if (kind == NetworkBehaviour.Kind.SyncList) hash = (int)r.ReadPackedUInt32();
                        if (objects.TryGetValue(netId.Value, out var id) && id) NetworkBehaviour.Invoke(id, kind, hash, r);
                        else Debug.LogWarning("Did not find target for " + kind + " message for " + netId);
                        return;
                    }
                case MsgType.UpdateVars:
                    {
                        var netId = r.ReadNetworkId();
                        if (objects.TryGetValue(netId.Value, out var id) && id) id.DeserializeAll(r, false);
                        else Debug.LogWarning("Did not find target for sync message for " + netId);
                        return;
                    }
            }
            if (handlers.TryGetValue(msg.msgType, out var h)) h(msg);
            else Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId);
        }

        void OnSpawn(NetworkReader r)
        {
            var netId = r.ReadNetworkId();
            var assetId = r.ReadNetworkHash128();
            string sceneKey = r.ReadString();
            var position = r.ReadVector3();
            var rotation = r.ReadQuaternion();
            bool owner = r.ReadBoolean();
            short controllerId = r.ReadInt16();
            var state = new NetworkReader(r.ReadBytes((int)r.ReadPackedUInt32())) { find = Find };

            if (objects.TryGetValue(netId.Value, out var known) && known)
            {
                known.DeserializeAll(state, true);
                if (owner && !known.isLocalPlayer) SetLocalPlayer(known, controllerId);
                return;
            }
            var inScene = sceneKey.Length > 0 ? NetworkIdentity.TakeWaiting(sceneKey) : null;
            GameObject go = inScene != null ? inScene.gameObject : null;
            if (go == null && ClientScene.spawnHandlers.TryGetValue(assetId, out var handler))
            {
                go = handler.Key(position, assetId);
                if (go != null) go.transform.position = position;
            }
            else if (go == null && ClientScene.prefabs.TryGetValue(assetId, out var prefab))
                go = Object.Instantiate(prefab, position, rotation);
            if (go == null)
            {
                Debug.LogError("Failed to spawn server object, did you forget to add it to the NetworkManager? assetId=" + assetId + " netId=" + netId);
                return;
            }
            var id = go.GetComponent<NetworkIdentity>() ?? go.AddComponent<NetworkIdentity>();
            id.StartClient(this, netId);
            objects[netId.Value] = id;
            id.DeserializeAll(state, true);
            foreach (var b in id.Behaviours)
                try { b.OnStartClient(); } catch (Exception e) { Debug.LogException(e); }
            if (owner) SetLocalPlayer(id, controllerId);
        }

        void SetLocalPlayer(NetworkIdentity id, short controllerId)
        {
            id.SetLocalPlayer(controllerId);
            localPlayers.RemoveAll(p => p.playerControllerId == controllerId);
            localPlayers.Add(new PlayerController(id.gameObject, controllerId));
            // These loops call OnStartAuthority on every behaviour, then OnStartLocalPlayer,
            // whatever localPlayerAuthority is. UNet calls OnStartLocalPlayer first on each
            // behaviour, and calls OnStartAuthority only when localPlayerAuthority gives it
            // authority it did not have.
            foreach (var b in id.Behaviours)
                try { b.OnStartAuthority(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var b in id.Behaviours)
                try { b.OnStartLocalPlayer(); } catch (Exception e) { Debug.LogException(e); }
        }

        void OnDestroyed(NetworkInstanceId netId)
        {
            if (!objects.TryGetValue(netId.Value, out var id)) return;
            Forget(id);
            if (!id) return;
            foreach (var b in id.Behaviours)
                try { b.OnNetworkDestroy(); } catch (Exception e) { Debug.LogException(e); }
            Unspawn(id);
        }

        void Unspawn(NetworkIdentity id)
        {
            string sceneKey = id.sceneKey;
            id.Reset();
            if (ClientScene.spawnHandlers.TryGetValue(id.assetId, out var handler)) handler.Value?.Invoke(id.gameObject);
            else if (sceneKey != null) { id.gameObject.SetActive(false); NetworkIdentity.waiting[sceneKey] = id; }
            else Object.Destroy(id.gameObject);
        }

        internal void DestroyAllObjects()
        {
            foreach (var id in objects.Values.ToList()) if (id) Unspawn(id);
            objects.Clear();
            localPlayers.Clear();
        }
        #endregion
    }

    public class ClientScene
    {
        internal static readonly Dictionary<NetworkHash128, GameObject> prefabs = new Dictionary<NetworkHash128, GameObject>();
        internal static readonly Dictionary<NetworkHash128, KeyValuePair<SpawnDelegate, UnSpawnDelegate>> spawnHandlers = new Dictionary<NetworkHash128, KeyValuePair<SpawnDelegate, UnSpawnDelegate>>();
        internal static NetworkClient readyClient;
        static readonly List<PlayerController> none = new List<PlayerController>();

        static NetworkClient Current => readyClient ?? NetworkClient.allClients.LastOrDefault();
        public static List<PlayerController> localPlayers => Current?.localPlayers ?? none;
        public static bool ready => Current != null && Current.ready;
        public static NetworkConnection readyConnection => readyClient?.connection;

        internal static void Clear()
        {
            prefabs.Clear();
            spawnHandlers.Clear();
            readyClient = null;
        }

        public static void RegisterPrefab(GameObject prefab)
        {
            var id = prefab == null ? null : prefab.GetComponent<NetworkIdentity>();
            if (id == null) { Debug.LogError("Could not register '" + prefab + "' since it contains no NetworkIdentity component"); return; }
            prefabs[id.assetId] = prefab;
        }

        /// <summary>
        /// Null delegates are stored as given; UNet logs an error for a null spawn or unspawn
        /// handler and registers nothing.
        /// </summary>
        public static void RegisterSpawnHandler(NetworkHash128 assetId, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler) =>
            spawnHandlers[assetId] = new KeyValuePair<SpawnDelegate, UnSpawnDelegate>(spawnHandler, unspawnHandler);

        public static GameObject FindLocalObject(NetworkInstanceId netId) => Current?.Find(netId);

        // Marks the connection ready: the server then sends it every spawned object.
        public static bool Ready(NetworkConnection conn)
        {
            var client = conn?.client;
            if (client == null) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
            // The ready flag lives on each client here, so a second client can also be made ready;
            // UNet keeps a single ready flag and ready connection for the whole ClientScene.
            if (client.ready) { Debug.LogError("A connection has already been set as ready. There can only be one."); return false; }
            client.ready = true;
            readyClient = client;
            return conn.Send(MsgType.Ready, new EmptyMessage());
        }

        public static bool AddPlayer(short playerControllerId) => AddPlayer(null, playerControllerId);
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            var client = readyConn?.client ?? Current;
            // A connection passed in must already be ready here, while UNet makes a passed
            // connection the ready one. Nor is playerControllerId range-checked, whereas UNet
            // rejects negative or too high ids.
            if (client == null || !client.ready) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
            return client.connection.Send(MsgType.AddPlayer, new AddPlayerMessage { playerControllerId = playerControllerId });
        }

        public static void DestroyAllClientObjects() => Current?.DestroyAllObjects();
    }
}
