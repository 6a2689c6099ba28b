// Stand-in for UNet's NetworkConnection and PlayerController, over an in-process loopback transport.
// Transport: a server listening on a port is found by that port (the address is this machine); each message is one
// byte array (ushort length, short type, payload) put in the receiving end's inbox, and every inbox is read on the
// frame loop (StandIn.EachFrame), never inside the Send call. The table of listening ports lives in the process's
// AppDomain data and holds only framework delegates, so a server and clients loaded in separate AssemblyLoadContexts
// (each with its own engine and statics, as separate programs would be) reach each other too.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public class PlayerController
    {
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;
        public PlayerController() { }
        internal PlayerController(GameObject go, short id) { gameObject = go; playerControllerId = id; unetView = go.GetComponent<NetworkIdentity>(); }
        public bool IsValid => playerControllerId != -1;
    }

    public class NetworkConnection
    {
        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;
        public NetworkError lastError;
        readonly List<PlayerController> players = new List<PlayerController>();
        public List<PlayerController> playerControllers => players;
        public bool isConnected => open;

        internal readonly ConcurrentQueue<byte[]> inbox = new ConcurrentQueue<byte[]>();  // null: the link closed
        internal Action<byte[]> peer;
        internal bool open, closed;
        internal NetworkClient client;   // set on a client's connection

        public virtual bool Send(short msgType, MessageBase msg)
        {
            var w = new NetworkWriter();
            w.StartMessage(msgType);
            msg.Serialize(w);
            w.FinishMessage();
            return SendWriter(w, 0);
        }
        public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId) => Send(msgType, msg);
        public virtual bool SendWriter(NetworkWriter writer, int channelId) => SendBytes(writer.ToArray());

        internal bool SendBytes(byte[] bytes)
        {
            if (!open || peer == null) return false;
            peer(bytes);
            return true;
        }

        public virtual void Disconnect()
        {
            if (!open) return;
            open = false;
            var p = peer;
            peer = null;
            p?.Invoke(null);
            inbox.Enqueue(null);
        }

        // Reads what arrived; returns false once the link has closed (the caller raises its Disconnect).
        internal bool Drain(Action<NetworkMessage> handle, Func<NetworkInstanceId, GameObject> find)
        {
            while (inbox.TryDequeue(out var bytes))
            {
                if (bytes == null)
                {
                    open = false;
                    peer = null;
                    if (closed) return true;
                    closed = true;
                    return false;
                }
                var r = new NetworkReader(bytes) { find = find };
                r.ReadUInt16();
                var msg = new NetworkMessage { msgType = r.ReadInt16(), conn = this, reader = r };
                try { handle(msg); }
                catch (Exception e) { Debug.LogException(e); }
                if (closed) return true;
            }
            return true;
        }

        internal static void Raise(Dictionary<short, NetworkMessageDelegate> handlers, short type, NetworkConnection conn)
        {
            if (!handlers.TryGetValue(type, out var h)) return;
            try { h(new NetworkMessage { msgType = type, conn = conn, reader = new NetworkReader() }); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public override string ToString() => string.Format("hostId: {0} connectionId: {1} isReady: {2}", hostId, connectionId, isReady);
    }

    internal static class Loopback
    {
        const string Key = "UnityEngine.Networking.Loopback.ports";

        static ConcurrentDictionary<int, Func<Action<byte[]>, Action<byte[]>>> Ports
        {
            get
            {
                lock (AppDomain.CurrentDomain)
                {
                    var ports = AppDomain.CurrentDomain.GetData(Key) as ConcurrentDictionary<int, Func<Action<byte[]>, Action<byte[]>>>;
                    if (ports == null) AppDomain.CurrentDomain.SetData(Key, ports = new ConcurrentDictionary<int, Func<Action<byte[]>, Action<byte[]>>>());
                    return ports;
                }
            }
        }

        // accept: given the way to the new client, makes the server's end and returns the way to it.
        internal static bool Listen(int port, Func<Action<byte[]>, Action<byte[]>> accept) => Ports.TryAdd(port, accept);
        internal static void Close(int port, Func<Action<byte[]>, Action<byte[]>> accept) =>
            ((ICollection<KeyValuePair<int, Func<Action<byte[]>, Action<byte[]>>>>)Ports).Remove(new KeyValuePair<int, Func<Action<byte[]>, Action<byte[]>>>(port, accept));
        internal static Action<byte[]> Connect(int port, Action<byte[]> toClient) => Ports.TryGetValue(port, out var accept) ? accept(toClient) : null;

        static bool hooked;
        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            SceneManagement.SceneManager.sceneLoaded += NetworkIdentity.OnSceneLoaded;
            StandIn.EachFrame += () =>
            {
                NetworkServer.Pump();
                foreach (var c in NetworkClient.allClients.ToArray()) c.Pump();
            };
            StandIn.Resetting += () =>
            {
                NetworkServer.Shutdown();
                foreach (var c in NetworkClient.allClients.ToArray()) c.Shutdown();
                ClientScene.Clear();
                NetworkManager.singleton = null;
                NetworkStartPosition.all.Clear();
                NetworkIdentity.waiting.Clear();
                SceneManagement.SceneManager.sceneLoaded += NetworkIdentity.OnSceneLoaded;
            };
        }
    }
}
