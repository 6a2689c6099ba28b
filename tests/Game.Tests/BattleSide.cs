using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using SmartFoxStandIn;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

// What runs inside one BattleWorld: the roots of the scenes a battle passes through and the prefabs it loads (as the
// start's Registry names them), the battle server's start, a player's way into the battle, a hit taken, and what the
// tests read back. Only plain values cross between worlds; every world reaches the test's game server at its port.
public static class BattleSide
{
    public const string Room = "R", Pass = "X";
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    static void Begin(Action<string> build)
    {
        StandIn.Reset();
        Singleton<SGPlayersManager>.Instance.ClearPlayerMe();
        Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
        // The one car both players drive (car 0), and the network objects a match may spawn.
        StandIn.Assets["Prefabs/Online/Vehicles/Bigfoot_Online"] = new[] { typeof(PlayerControllerNetwork), typeof(CarUserControlNetwork),
            typeof(BigFootSpecialSkill), typeof(NetworkIdentity), typeof(CarProperties), typeof(CarEventHandler), typeof(RCCCarControllerV2),
            typeof(Rigidbody), typeof(AudioSource) };
        // It holds those components and no others: a GetComponent of another kind (CarEventHandler asks for a
        // PlayerController, the skills for an AIController) finds none, as on the real prefab.
        foreach (var map in Enum.GetNames(typeof(MapName)))
            StandIn.Assets["Prefabs/Online/CapturePoints/" + map + "_CapturePoint"] = new[] { typeof(CaptureThePoint), typeof(NetworkIdentity) };
        StandIn.Assets["Prefabs/Online/ColosseumTrap"] = new[] { typeof(ColosseumTrapHandler), typeof(NetworkIdentity) };
        // A map's spawn positions (one, on the prefab's root) where a deathmatch car respawns.
        foreach (var map in Enum.GetNames(typeof(MapName)))
            StandIn.Assets["Prefabs/Online/PlayerSpawnPos/" + map + "_SpawnPos"] = new[] { typeof(NetworkStartPosition) };
        StandIn.SceneBuilder = build;
    }

    static void NetworkRoots()
    {
        var manager = StandIn.Root("NetworkManager", typeof(OverloadUnet), typeof(CustomNetworkHUD));
        manager.tag = "Unet";
        manager.GetComponent<CustomNetworkHUD>().showGUI = false;
        StandIn.Root("MainGameObserver", typeof(MainGameObserver), typeof(NetworkIdentity));
        StandIn.Root("BotUnetManager", typeof(BotUnetManager), typeof(NetworkIdentity));
    }

    static GameObject Managers(int sfsPort, params Type[] types)
    {
        var managers = StandIn.Root("Managers", new[] { typeof(OverloadSFS), typeof(SGConfigManager) }.Concat(types).ToArray());
        managers.GetComponent<OverloadSFS>().host = "localhost";
        managers.GetComponent<OverloadSFS>().port = sfsPort;
        return managers;
    }

    static void LogIn(string uid)
    {
        var sfs = OverloadSFS.Instance;
        sfs.Connect();
        StandIn.RunFrames(3);
        sfs.SFS.Send(new LoginRequest(uid, string.Empty, sfs.zone));
        StandIn.RunFrames(3);
    }

    public static void Step() => StandIn.Step();

    public static void Stop() => StandIn.Reset();

    #region Server
    /// <summary>The battle server starts for the game room that the launcher made on the game server.</summary>
    public static void StartServer(int port, int sfsPort)
    {
        Begin(scene =>
        {
            Managers(sfsPort);
            NetworkRoots();
            // Its Start would read the launcher's command line, which a test cannot give; the values are set below.
            StandIn.Root("SFSUnetConnector", typeof(SFSUnetConnector)).GetComponent<SFSUnetConnector>().enabled = false;
        });
        StandIn.LoadFirstScene(SceneName.ServerUnet);

        var connector = UnityEngine.Object.FindObjectOfType<SFSUnetConnector>();
        foreach (var arg in new (string, object)[] { ("port", port), ("room", Room), ("passRoom", Pass), ("secretKey", "S"), ("zone", OverloadSFS.Instance.zone) })
            typeof(SFSUnetConnector).GetField(arg.Item1, All).SetValue(connector, arg.Item2);
        typeof(SFSUnetConnector).GetMethod("LoadMainGameConfig", All).Invoke(connector, null);
        connector.manager.networkPort = port;
        connector.DoLogin();
    }

    /// <summary>The engine's physics part: that player's car enters (or leaves) the capture point's trigger.</summary>
    public static void CapturePointTrigger(int unetId, bool enter)
    {
        var car = Car(unetId).gameObject;
        var collider = car.GetComponent<Collider>() ?? car.AddComponent<BoxCollider>();
        UnityEngine.Object.FindObjectOfType<CaptureThePoint>().SendMessage(enter ? "OnTriggerEnter" : "OnTriggerExit", collider);
    }

    #endregion

    #region Client
    /// <summary>A logged-in player who joins the game room (it holds the battle server's host and port), then the map's
    /// online scene, as PrepareBattleUI loads it.</summary>
    public static void JoinBattle(int sfsPort, string uid, int unetId, int team, int map)
    {
        Begin(scene =>
        {
            if (scene == SceneName.Login)
            {
                UnityEngine.Object.DontDestroyOnLoad(Managers(sfsPort, typeof(GlobalTimer), typeof(UIManager)));
                return;
            }
            NetworkRoots();
            foreach (var root in new[] { typeof(MainUI), typeof(PlayerInfoUI), typeof(MainGameNotification), typeof(EffectIcon), typeof(SGHUDTextManager),
                typeof(GameOptionUI), typeof(MapContainer), typeof(TeammateInfoUI), typeof(RankingInGame), typeof(RankingUI), typeof(EmoticonUI), typeof(CaptureFlagUI), typeof(CustomMusicController) })
                StandIn.Root(root.Name, root);
            // The three weapon slots' cooldown images (slot/frame/image) that the scene puts in MainUI's fixed-size array.
            var ui = UnityEngine.Object.FindObjectOfType<MainUI>();
            for (int i = 0; i < ui.coolDownItems.Length; i++)
            {
                var chain = new[] { "Slot" + i, "Frame", "CoolDown" }.Select(n => StandIn.Root(n).transform).ToArray();
                chain[1].SetParent(chain[0]);
                chain[2].SetParent(chain[1]);
                ui.coolDownItems[i] = chain[2].gameObject.AddComponent<UnityEngine.UI.Image>();
            }
            StandIn.Root("CamTarget", typeof(Camera), typeof(SmoothFollow)).tag = "CamTarget";
            StandIn.Root("CameraCanvas", typeof(Canvas)).tag = "CameraCanvas";
        });
        StandIn.LoadFirstScene(SceneName.Login);
        SGConfigManager.Instance.LoadAllConfigLocal();

        LogIn(uid);
        Singleton<SGPlayersManager>.Instance.CreatePlayerMe(OverloadSFS.Instance.SFS.MySelf, uid, uid, string.Empty, string.Empty, 0);
        var data = new SFSObject();
        data.PutInt("UnetID", unetId);
        Singleton<SGPlayersManager>.Instance.PlayerMe.SetUserDataFromLogin(data);
        Singleton<SGPlayersManager>.Instance.PlayerMe.Team = (byte)team;
        CarListComp.selectedIdxCar = 0;   // the car chosen in the garage

        OverloadSFS.Instance.SFS.Send(new JoinRoomRequest(Room, Pass));
        StandIn.RunFrames(3);
        SceneManager.LoadScene(SGConfigManager.configMaps.Records[map].sceneNameOnline);
    }

    /// <summary>Another program, with its own reply file: a player logs in and buys car 1 that many times; the gem, coin
    /// and owned cars of each reply.</summary>
    public static string[] BuyCar(int sfsPort, string replies, int times)
    {
        Begin(scene => Managers(sfsPort));
        GameServer.ProgramReplies = replies;
        StandIn.LoadFirstScene(SceneName.Login);
        LogIn("buyer");
        var bought = new List<string>();
        for (int i = 0; i < times; i++)
        {
            OverloadSFS.Instance.Request<PurchaseCarResponse>(new PurchaseCarRequest(1, 0, "0"),
                (res, state, unit) => bought.Add(res.userGem + " " + res.userCoin + " " + res.strCarID));
            StandIn.RunFrames(2);
        }
        return bought.ToArray();
    }

    /// <summary>A hit the local player's car takes (as a projectile's does): the damage and who dealt it.</summary>
    public static void Hit(int damage, int attackerUnetId)
    {
        var me = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet;
        me.TotalDamage += (short)damage;
        me.LastHitNetId = (uint)attackerUnetId;
    }

    /// <summary>The engine's physics part: the local player's car is moved to (x, 0, z).</summary>
    public static void MoveCar(float x, float z)
    {
        var car = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet;
        car.transform.position = new Vector3(x, 0, z);
        car.GetComponent<Rigidbody>().position = car.transform.position;
    }
    #endregion

    /// <summary>A member of this world's copy of the player with that unetId (null when there is none).</summary>
    public static object Player(int unetId, string member) => Car(unetId) == null ? null : Get(Car(unetId), member);

    static PlayerControllerNetwork Car(int unetId) =>
        UnityEngine.Object.FindObjectsOfType<PlayerControllerNetwork>().FirstOrDefault(x => x.unetId == (uint)unetId);

    public static object Observer(string member) => Get(MainGameObserver.Instance, member);

    public static object Point(string member) => Get(UnityEngine.Object.FindObjectOfType<CaptureThePoint>(), member);

    /// <summary>A member of a loaded table's record: "configGameLogic.record.TimeRespawn", "configCapturePoint.Records.0.timeRequireCapture".</summary>
    public static object Config(string path) => Get(null, path, typeof(SGConfigManager));

    // A dotted path of fields, properties and list indexes from target (or from the static members of type).
    static object Get(object target, string path, Type type = null)
    {
        type = type ?? target?.GetType();
        foreach (var name in path.Split('.'))
        {
            if (type == null) return null;
            if (target is System.Collections.IList list && int.TryParse(name, out int i)) target = list[i];
            else
            {
                MemberInfo m = null;
                for (var t = type; m == null && t != null; t = t.BaseType) m = t.GetMember(name, All | BindingFlags.DeclaredOnly).FirstOrDefault();
                if (m == null) throw new ArgumentException(type.Name + " has no " + name);
                target = m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target);
            }
            type = target?.GetType();
        }
        return target == null || target.GetType().IsPrimitive || target is string ? target : target.ToString();
    }
}
