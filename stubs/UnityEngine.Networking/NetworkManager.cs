// Stand-in for UNet's NetworkManager, NetworkStartPosition and Match.NetworkMatch. StartServer listens on networkPort
// and spawns the scene's networked objects; StartClient connects to networkAddress:networkPort over TCP; the On*
// virtuals are called as UNet calls them (a client that connects becomes ready and
// asks for player 0; the server answers OnServerAddPlayer with a copy of playerPrefab at a start position).
using System;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Connects the server and client halves to a set of overridable On* hooks. StartServer
    /// registers the handlers for connect, disconnect, ready and add-player, and these call the
    /// matching virtuals. StartClient registers playerPrefab and spawnPrefabs before it connects.
    /// Each Stop* method calls its own On* hook first.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        [NonSerialized] public NetworkClient client;
        [NonSerialized] public bool isNetworkActive;
        [NonSerialized] public NetworkMatch matchMaker;
        string m_NetworkAddress = "localhost";
        int m_NetworkPort = 7777;
        GameObject m_PlayerPrefab;
        List<GameObject> m_SpawnPrefabs = new List<GameObject>();

        public string networkAddress { get { return m_NetworkAddress; } set { m_NetworkAddress = value; } }
        public int networkPort { get { return m_NetworkPort; } set { m_NetworkPort = value; } }
        public GameObject playerPrefab { get { return m_PlayerPrefab; } set { m_PlayerPrefab = value; } }
        public List<GameObject> spawnPrefabs => m_SpawnPrefabs;
        public bool autoCreatePlayer { get; set; } = true;

        void Awake() => InitializeSingleton();
        void OnEnable() => InitializeSingleton();
        void InitializeSingleton()
        {
            Loopback.Hook();
            if (singleton == null) singleton = this;
        }

        public bool StartServer()
        {
            InitializeSingleton();
            OnStartServer();
            if (!NetworkServer.Listen(networkPort)) return false;
            NetworkServer.RegisterHandler(MsgType.Connect, m => OnServerConnect(m.conn));
            NetworkServer.RegisterHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
            NetworkServer.RegisterHandler(MsgType.Ready, m => OnServerReady(m.conn));
            NetworkServer.RegisterHandler(MsgType.AddPlayer, m => OnServerAddPlayer(m.conn, m.ReadMessage<AddPlayerMessage>().playerControllerId));
            isNetworkActive = true;
            NetworkServer.SpawnObjects();
            return true;
        }

        public NetworkClient StartClient()
        {
            InitializeSingleton();
            client = new NetworkClient();
            client.RegisterHandler(MsgType.Connect, m => OnClientConnect(m.conn));
            client.RegisterHandler(MsgType.Disconnect, m => OnClientDisconnect(m.conn));
            if (playerPrefab != null) ClientScene.RegisterPrefab(playerPrefab);
            foreach (var prefab in spawnPrefabs) if (prefab != null) ClientScene.RegisterPrefab(prefab);
            client.Connect(networkAddress, networkPort);
            OnStartClient(client);
            isNetworkActive = true;
            return client;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = false;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                client.DestroyAllObjects();
                client.Shutdown();
                client = null;
            }
            isNetworkActive = false;
        }

        public Transform GetStartPosition()
        {
            NetworkStartPosition.all.RemoveAll(t => t == null);
            // Always picks a start position at random, unlike UNet, whose playerSpawnMethod can
            // also choose round robin.
            return NetworkStartPosition.all.Count == 0 ? null : NetworkStartPosition.all[Random.Range(0, NetworkStartPosition.all.Count)];
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayersForConnection(conn);
        public virtual void OnServerReady(NetworkConnection conn) => NetworkServer.SetClientReady(conn);
        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            var start = GetStartPosition();
            var player = start != null ? Instantiate(playerPrefab, start.position, start.rotation) : Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer) ClientScene.AddPlayer(conn, 0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
            if (conn.lastError != NetworkError.Ok) Debug.LogError("ClientDisconnected due to error: " + conn.lastError);
        }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnStopHost() { }
    }

    public class NetworkStartPosition : MonoBehaviour
    {
        internal static readonly List<Transform> all = new List<Transform>();
        void Awake() => all.Add(transform);
        void OnDestroy() => all.Remove(transform);
    }
}

namespace UnityEngine.Networking.Match
{
    /// <summary>
    /// This stub has no members, unlike UNet's NetworkMatch, which has the matchmaking calls such
    /// as CreateMatch and ListMatches.
    /// </summary>
    public class NetworkMatch : MonoBehaviour { }
}
