// Stand-in for UNet's NetworkConnection and PlayerController, over a TCP transport between programs on this machine.
// Transport: a server listens on 127.0.0.1 at its port, a client connects to the host and port it is given; each
// message is one byte array (ushort length, short type, payload) sent with an int length before it; a reader thread
// puts each that arrives in the receiving end's inbox, and every inbox is read on the frame loop (StandIn.EachFrame),
// never inside the Send call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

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
        // Listens at 127.0.0.1:port; each connection gets link(the way to it), which returns where its messages go. Null
        // when the port is taken.
        internal static TcpListener Listen(int port, Func<Action<byte[]>, Action<byte[]>> link)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            try { listener.Start(); }
            catch (SocketException) { return null; }
            new Thread(() =>
            {
                try { while (true) Open(listener.AcceptTcpClient(), link); }
                catch (SocketException) { }   // stopped
                catch (ObjectDisposedException) { }
            }) { IsBackground = true, Name = "UNet listener" }.Start();
            return listener;
        }

        // The way to the server at host:port (null when nothing listens there); received gets what it sends.
        internal static Action<byte[]> Connect(string host, int port, Action<byte[]> received)
        {
            Action<byte[]> toServer = null;
            try { Open(new TcpClient(host, port), send => { toServer = send; return received; }); }
            catch (SocketException) { }
            return toServer;
        }

        // Each message goes as an int length and its bytes; null closes the connection. A reader thread hands each
        // message that arrives, then null once the connection has closed, to the end that link returns.
        static void Open(TcpClient tcp, Func<Action<byte[]>, Action<byte[]>> link)
        {
            tcp.NoDelay = true;
            var stream = tcp.GetStream();
            var received = link(bytes =>
            {
                if (bytes == null) { tcp.Close(); return; }
                var frame = BitConverter.GetBytes(bytes.Length).Concat(bytes).ToArray();
                lock (stream)
                {
                    try { stream.Write(frame, 0, frame.Length); }
                    catch (IOException) { }
                    catch (ObjectDisposedException) { }
                }
            });
            new Thread(() =>
            {
                var head = new byte[4];
                try
                {
                    while (true)
                    {
                        stream.ReadExactly(head);
                        var bytes = new byte[BitConverter.ToInt32(head, 0)];
                        stream.ReadExactly(bytes);
                        received(bytes);
                    }
                }
                catch (IOException) { }   // closed (EndOfStreamException at its end)
                catch (ObjectDisposedException) { }
                received(null);
            }) { IsBackground = true, Name = "UNet connection" }.Start();
        }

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
