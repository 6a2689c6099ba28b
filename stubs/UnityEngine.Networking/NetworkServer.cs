// Stand-in for UNet's NetworkServer: listens on 127.0.0.1 at its port (see NetworkConnection.cs), accepts connections,
// spawns objects (netIds from 1; each ready connection gets a spawn message with the object's initial state), runs
// the commands that clients send for objects they own, sends RPCs, SyncList changes and, each frame, the SyncVars
// that changed, and tells clients when an object is destroyed. A dedicated server: no local client (host) mode.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Keeps all server state in statics. Listen's per-connection callback queues each new
    /// connection in accepted. Pump, called from the frame loop, gives each queued connection an id
    /// and raises Connect, then drains every inbox through Handle and raises Disconnect for each
    /// connection that has closed. Spawn assigns netIds and sends spawn messages to ready
    /// connections, and Shutdown clears the listener, connections, handlers and spawned objects.
    /// </summary>
    public sealed class NetworkServer
    {
        static bool listening;
        static TcpListener listener;
        static readonly ConcurrentQueue<NetworkConnection> accepted = new ConcurrentQueue<NetworkConnection>();
        static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        static int lastConnectionId;
        static uint lastNetId;

        public static bool active => listening;
        /// <summary>
        /// This is fixed at false in the stub, unlike UNet, where it is true while a host runs its
        /// local client.
        /// </summary>
        public static bool localClientActive => false;
        public static ReadOnlyCollection<NetworkConnection> connections => conns.AsReadOnly();

        public static bool Listen(int serverPort)
        {
            Loopback.Hook();
            if (listening) return true;
            // Binds to the loopback address only, unlike UNet's Listen(port), which accepts
            // connections on all network interfaces.
            listener = Loopback.Listen(serverPort, toClient =>
            {
                // Every connection's address is the fixed text "localhost" and its hostId is 0,
                // unlike UNet, which reports the peer's real address.
                var c = new NetworkConnection { peer = toClient, open = true, address = "localhost", hostId = 0 };
                accepted.Enqueue(c);
                return bytes => c.inbox.Enqueue(bytes);
            });
            if (listener == null)
            {
                Debug.LogError("StartServer listen failed: port " + serverPort + " is in use.");
                return false;
            }
            listening = true;
            return true;
        }

        public static void Shutdown()
        {
            if (listening) listener.Stop();
            DisconnectAll();
            listening = false;
            handlers.Clear();
            foreach (var id in spawned.Values.ToList()) if (id) id.Reset();
            spawned.Clear();
            while (accepted.TryDequeue(out var c)) c.Disconnect();
        }

        public static void DisconnectAll()
        {
            foreach (var c in conns.ToList()) c.Disconnect();
            conns.Clear();
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
        public static void UnregisterHandler(short msgType) => handlers.Remove(msgType);

        public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            var c = conns.FirstOrDefault(x => x.connectionId == connectionId);
            if (c != null) return c.Send(msgType, msg);
            Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
            return false;
        }
        /// <summary>
        /// All() stops at the first connection whose Send returns false, so later connections get
        /// nothing. UNet's SendToAll sends to every connection and returns false if any one of the
        /// sends failed.
        /// </summary>
        public static bool SendToAll(short msgType, MessageBase msg) => conns.ToList().All(c => c.Send(msgType, msg));

        internal static void SendToReady(byte[] bytes)
        {
            foreach (var c in conns.ToList()) if (c.isReady) c.SendBytes(bytes);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) =>
            spawned.TryGetValue(netId.Value, out var id) && id ? id.gameObject : null;

        #region spawning
        static NetworkIdentity Identity(GameObject obj)
        {
            var id = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (id == null) Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
            return id;
        }

        public static void Spawn(GameObject obj)
        {
            if (!listening)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            var id = Identity(obj);
            if (id != null) Spawn(id);
        }

        static void Spawn(NetworkIdentity id)
        {
            if (id.isServer && spawned.ContainsKey(id.netId.Value)) return;
            id.StartServer(new NetworkInstanceId(++lastNetId));
            spawned[id.netId.Value] = id;
            foreach (var b in id.Behaviours)
                try { b.OnStartServer(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var c in conns.ToList()) if (c.isReady) SendSpawn(c, id);
        }

        // The scene's objects that wait to be spawned (NetworkManager.StartServer calls this).
        public static bool SpawnObjects()
        {
            if (!listening) return false;
            foreach (var key in NetworkIdentity.waiting.Keys.ToList())
            {
                var id = NetworkIdentity.TakeWaiting(key);
                if (id != null) Spawn(id);
            }
            return true;
        }

        static void SendSpawn(NetworkConnection c, NetworkIdentity id)
        {
            var w = new NetworkWriter();
            w.StartMessage(MsgType.ObjectSpawn);
            w.Write(id.netId);
            w.Write(id.assetId);
            w.Write(id.sceneKey ?? "");
            w.Write(id.transform.position);
            w.Write(id.transform.rotation);
            w.Write(id.connectionToClient == c);
            w.Write(id.playerControllerId);
            var state = id.SerializeAll(true);
            w.WritePackedUInt32((uint)state.Length);
            w.Write(state, state.Length);
            w.FinishMessage();
            c.SendWriter(w, 0);
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            if (conn.isReady) return;
            conn.isReady = true;
            foreach (var id in spawned.Values.OrderBy(i => i.netId.Value).ToList()) if (id) SendSpawn(conn, id);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            var id = Identity(player);
            if (id == null) return false;
            if (conn.playerControllers.Any(p => p.playerControllerId == playerControllerId && p.gameObject != null))
            {
                Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
                return false;
            }
            conn.playerControllers.Add(new PlayerController(player, playerControllerId));
            id.SetOwner(conn, playerControllerId);
            Spawn(id);
            return true;
        }

        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            var id = Identity(player);
            if (id == null || conn == null) return false;
            foreach (var old in conn.playerControllers.Where(p => p.playerControllerId == playerControllerId).ToList())
            {
                if (old.unetView) old.unetView.SetOwner(null, -1);
                conn.playerControllers.Remove(old);
            }
            conn.playerControllers.Add(new PlayerController(player, playerControllerId));
            id.SetOwner(conn, playerControllerId);
            if (id.isServer) { if (conn.isReady) SendSpawn(conn, id); }
            else Spawn(id);
            return true;
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var p in conn.playerControllers.ToList()) if (p.gameObject) Destroy(p.gameObject);
            conn.playerControllers.Clear();
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            var id = obj.GetComponent<NetworkIdentity>();
            if (id != null) Unspawn(id);
            Object.Destroy(obj);
        }

        internal static void Unspawn(NetworkIdentity id)
        {
            if (!id.isServer || !spawned.Remove(id.netId.Value)) return;
            var w = new NetworkWriter();
            w.StartMessage(MsgType.ObjectDestroy);
            w.Write(id.netId);
            w.FinishMessage();
            SendToReady(w.ToArray());
            foreach (var b in id.Behaviours)
                try { b.OnNetworkDestroy(); } catch (Exception e) { Debug.LogException(e); }
            id.Reset();
        }
        #endregion

        #region the frame loop
        internal static void Pump()
        {
            if (!listening) return;
            while (accepted.TryDequeue(out var c))
            {
                c.connectionId = ++lastConnectionId;
                conns.Add(c);
                NetworkConnection.Raise(handlers, MsgType.Connect, c);
            }
            foreach (var c in conns.ToList())
            {
                if (c.Drain(Handle, FindLocalObject)) continue;
                conns.Remove(c);
                NetworkConnection.Raise(handlers, MsgType.Disconnect, c);
            }
            foreach (var id in spawned.Values.ToList())
            {
                if (!id || !id.Changed()) continue;
                var w = new NetworkWriter();
                w.StartMessage(MsgType.UpdateVars);
                w.Write(id.netId);
                var state = id.SerializeAll(false);
                w.Write(state, state.Length);
                w.FinishMessage();
                SendToReady(w.ToArray());
            }
        }

        static void Handle(NetworkMessage msg)
        {
            if (msg.msgType == MsgType.Command) { OnCommand(msg); return; }
            if (handlers.TryGetValue(msg.msgType, out var h)) { h(msg); return; }
            if (msg.msgType == MsgType.Ready) SetClientReady(msg.conn);
            else if (msg.msgType != MsgType.AddPlayer) Debug.LogError("Unknown message ID " + msg.msgType + " connId:" + msg.conn.connectionId);
        }

        static void OnCommand(NetworkMessage msg)
        {
            int hash = (int)msg.reader.ReadPackedUInt32();
            var netId = msg.reader.ReadNetworkId();
            if (!spawned.TryGetValue(netId.Value, out var id) || !id)
            {
                Debug.LogWarning("Instance not found when handling Command message [netId=" + netId + "]");
                return;
            }
            if (id.connectionToClient != msg.conn)
            {
                Debug.LogWarning("Command for object without authority [netId=" + netId + "]");
                return;
            }
            NetworkBehaviour.Invoke(id, NetworkBehaviour.Kind.Command, hash, msg.reader);
        }
        #endregion
    }
}
