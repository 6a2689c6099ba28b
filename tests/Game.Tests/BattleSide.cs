using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using SmartFoxStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

// What runs inside one BattleWorld: the game as the start runs it (example/Program.cs: the scenes and prefabs of its
// Registry), the battle server's start, a player's way into the battle, the user's input lines, and what the tests read
// back. Only plain values cross between worlds; every world reaches the test's game server at its port.
public static class BattleSide
{
    public const string Room = "R", Pass = "X";
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    static void Start(int sfsPort, params string[] args)
    {
        StandIn.Reset();
        Program.Start(args.Concat(new[] { "--sfs-port", sfsPort.ToString() }).ToArray());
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
    /// <summary>The battle server starts for the game room on the test's game server, as the start does with the
    /// launcher's arguments (map 0, the mode and the match's seconds).</summary>
    public static void StartServer(int port, int sfsPort, int mode, int gameTime)
    {
        Start(sfsPort, "-port", port.ToString(), "-room", Room, "-pass", Pass, "-sec", "S", "--mode", mode.ToString(), "--time", gameTime.ToString());

        // Its Start would read the launcher's command line, which a test cannot give; the values are set below.
        var connector = UnityEngine.Object.FindObjectOfType<SFSUnetConnector>();
        connector.enabled = false;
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
    /// <summary>A player who logs in (the login scene's own panel left aside), joins the game room (it holds the battle
    /// server's host and port), then the map's online scene, as PrepareBattleUI loads it, with that support skill.</summary>
    public static void JoinBattle(int sfsPort, string uid, int unetId, int team, int map, int skill)
    {
        // No asset host answers at this address: the download's failure leaves the login scene as it is.
        Start(sfsPort, "--http", "http://127.0.0.1:1");
        StandIn.AtPath("LoginUI").SetActive(false);
        SGConfigManager.Instance.LoadAllConfigLocal();

        LogIn(uid);
        Singleton<SGPlayersManager>.Instance.CreatePlayerMe(OverloadSFS.Instance.SFS.MySelf, uid, uid, string.Empty, string.Empty, 0);
        var data = new SFSObject();
        data.PutInt("UnetID", unetId);
        Singleton<SGPlayersManager>.Instance.PlayerMe.SetUserDataFromLogin(data);
        Singleton<SGPlayersManager>.Instance.PlayerMe.Team = (byte)team;
        Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = 40;
        CarListComp.selectedIdxCar = 0;   // the car chosen in the garage
        SkillListComp.idSkillChosen = skill;

        OverloadSFS.Instance.SFS.Send(new JoinRoomRequest(Room, Pass));
        StandIn.RunFrames(3);
        SceneManager.LoadScene(SGConfigManager.configMaps.Records[map].sceneNameOnline);
    }

    /// <summary>Another program, with its own reply file: a player logs in and buys car 1 that many times; the gem, coin
    /// and owned cars of each reply.</summary>
    public static string[] BuyCar(int sfsPort, string replies, int times)
    {
        StandIn.Reset();
        StandIn.SceneBuilder = scene => Managers(sfsPort);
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

    /// <summary>The user's input line, as typed into this program's start.</summary>
    public static void Input(string line) => Program.Input(line);

    /// <summary>The text shown at a path as the output prints it, or null.</summary>
    public static string Shown(string path) => Play.Shown(path);

    /// <summary>The active scene's name.</summary>
    public static string Scene() => SceneManager.GetActiveScene().name;
    #endregion

    /// <summary>A member of this world's copy of the player with that unetId (null when there is none).</summary>
    public static object Player(int unetId, string member) => Car(unetId) == null ? null : Get(Car(unetId), member);

    /// <summary>How many cars of the player with that unetId this world holds.</summary>
    public static int Cars(int unetId) => UnityEngine.Object.FindObjectsOfType<PlayerControllerNetwork>().Count(x => x.unetId == (uint)unetId);

    static PlayerControllerNetwork Car(int unetId) =>
        UnityEngine.Object.FindObjectsOfType<PlayerControllerNetwork>().FirstOrDefault(x => x.unetId == (uint)unetId);

    public static object Observer(string member) => Get(MainGameObserver.Instance, member);

    /// <summary>The wins this world's player has been told of (RpcWinPlayer counts them for the review popup).</summary>
    public static int Wins() => AskReviewPopup.countWinMatch;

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
