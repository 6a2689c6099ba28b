/*
 * Headless game-server bootstrap. Awake sets engine settings and finds the NetworkManager. Start
 * loads config tables, schedules a keep-alive ping and a hard quit timeout, and parses
 * command-line arguments. It then drives a SmartFox chain: DoLogin connects, OnConnection sends a
 * LoginRequest, OnLogin joins the room, and OnRoomJoin reads room variables, loads map-specific
 * spawn and item holders, and only then starts the UNet server. Static fields mapName,
 * isCustomMode and nonReward carry the room's settings to the rest of the game. Any connection,
 * login or join failure, an emptied room, or the timeout ends the process, and OnApplicationQuit
 * disconnects and stops the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X;
using UnityEngine.SceneManagement;

public class SFSUnetConnector : MonoBehaviour {

    [HideInInspector]
    public NetworkManager manager;

    /// <summary>
    /// Filled by ParseArg from "-port" and used both as the UNet listen port and as a suffix of the
    /// SmartFox login name.
    /// </summary>
    private int port;
    private string server;
    private string room;
    private string passRoom;
    private string secretKey;
    private string zone;
    private string sfsHost;
    /// <summary>
    /// Assigned only in DoLogin, so Ping does nothing until a connection has been started.
    /// </summary>
    private SmartFox sfs;

    public static string mapName;
    public static bool isCustomMode = false;
    public static bool nonReward = false;
    private const int TIME_OUT_QUIT_PROCESS = 1800; // 30 min

    /// <summary>
    /// Set once the empty-room quit has begun, so later exit events don't send another leave
    /// request.
    /// </summary>
    private bool isQuit = false;
    private void Awake()
    {
        //Cap nhat gravity
        Physics.gravity = new Vector3(0f, 0f, 0f);
        // With vSync off, targetFrameRate caps the loop at 30 frames per second.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
        // With the default logger disabled, the Debug.Log and LogError calls below produce no
        // output.
        Debug.logger.logEnabled = false;

        // A fixed timestep of 1 means physics and FixedUpdate run once per second of game time.
        Time.fixedDeltaTime = 1;

        // Throws if no object tagged "Unet" exists. The null check in Start only covers a missing
        // component.
        manager = GameObject.FindGameObjectWithTag("Unet").GetComponent<NetworkManager>();

        // Reset on every load because a static value would otherwise carry over from an earlier
        // room.
        nonReward = false;
    }



    void Start()
    {
        // Config is copied before any connection is made, so the tables are ready before the
        // server starts.
        LoadMainGameConfig();

        // The first ping is sent after 60 seconds, and one is sent every 60 seconds after that.
        // The quit timer fires regardless of game state.
        InvokeRepeating("Ping", 60f, 60f);
        Invoke("InvokeQuitApp", TIME_OUT_QUIT_PROCESS);
        // Login is attempted only when the arguments parsed and a NetworkManager was found. The
        // port must be set before StartServer runs in OnRoomJoin.
        if (ParseArg() && manager != null) {
            manager.networkPort = port;
            DoLogin();
        }
    }

    void Ping() {
        if (sfs != null) {
            ISFSObject data = new SFSObject();
            ExtensionRequest exRequest = new ExtensionRequest("customPingPong", data);
            sfs.Send(exRequest);
        }
    }

    // Parse command line args
    bool ParseArg() {
        try {
            string[] Args = System.Environment.GetCommandLineArgs();

            // A copy is masked so the real values in Args stay usable. Only the token after "-sec"
            // or "-pass" is replaced, and a flag in the last position is left alone by the loop
            // bound.
            string[] logArgs = (string[])Args.Clone();
            for (int i = 0; i < logArgs.Length - 1; i++) {
                if (logArgs[i] == "-sec" || logArgs[i] == "-pass") {
                    logArgs[i + 1] = "***";
                }
            }
            Debug.Log("GetCommandLineArgs:" + String.Join(", ", logArgs));
            List<string> lstArgs = new List<string>(Args);

            //Port
            int index = lstArgs.IndexOf("-port");
            // Each value is the token right after its flag. A non-numeric port or a flag given as
            // the last argument throws, which the catch turns into a logged error, a quit and a
            // false return.
            port = int.Parse(lstArgs[index + 1]);

            //Room
            index = lstArgs.IndexOf("-room");
            room = lstArgs[index + 1];

            //Passroom
            index = lstArgs.IndexOf("-pass");
            passRoom = lstArgs[index + 1];

            //Server key
            index = lstArgs.IndexOf("-sec");
            secretKey = lstArgs[index + 1];

            //SFS Zone
            index = lstArgs.IndexOf("-zone");
            // "-zone" is optional and falls back to OverloadSFS's zone. "-sfshost", when given,
            // overrides OverloadSFS's host before DoLogin connects.
            if (index != -1) {
                zone = lstArgs[index + 1];
            } else {
                zone = OverloadSFS.Instance.zone;
            }

            //SFS host
            index = lstArgs.IndexOf("-sfshost");
            if (index != -1) {
                sfsHost = lstArgs[index + 1];
                OverloadSFS.Instance.host = sfsHost;
            }

            return true;
        } catch (Exception ex) {
            Debug.LogError("Cannot parse command line args:" + ex.Message);
            Application.Quit();
            return false;
        }
    }

    void LoadMainGameConfig()
    {
        //change special properties
        List<ConfigSpecialSkillRecord> specialSkillRec = SGConfigManager.configSpecialSkill.Records;
        // The arrays are rebuilt to the record count and filled index by index, so entry i always
        // matches record i. The casts to byte, short and ushort keep only the low bits of
        // out-of-range values in C#'s default unchecked context.
        SGConfigManager.Instance.specialSkillProps = new SpecialSkillProperties[specialSkillRec.Count];
        for (int i = 0; i < specialSkillRec.Count; i++)
        {
            SGConfigManager.Instance.specialSkillProps[i].name = specialSkillRec[i].name;
            SGConfigManager.Instance.specialSkillProps[i].maxStack = (byte)specialSkillRec[i].maxStack;
            SGConfigManager.Instance.specialSkillProps[i].timeUseCoolDown = specialSkillRec[i].timeUseCoolDown;
            SGConfigManager.Instance.specialSkillProps[i].timeStackCoolDown = specialSkillRec[i].timeStackCoolDown;
            SGConfigManager.Instance.specialSkillProps[i].speed = specialSkillRec[i].speed;
            SGConfigManager.Instance.specialSkillProps[i].kineticDamage = (short)specialSkillRec[i].kineticDamage;
            SGConfigManager.Instance.specialSkillProps[i].burningDamage = (short)specialSkillRec[i].burningDamage;
            SGConfigManager.Instance.specialSkillProps[i].explosiveDamage = (short)specialSkillRec[i].explosiveDamage;
            SGConfigManager.Instance.specialSkillProps[i].powerImpact = specialSkillRec[i].powerImpact;
            SGConfigManager.Instance.specialSkillProps[i].radiusImpact = specialSkillRec[i].radiusImpact;
            SGConfigManager.Instance.specialSkillProps[i].upwardsModifier = specialSkillRec[i].upwardsModifier;
            SGConfigManager.Instance.specialSkillProps[i].durationEffect = specialSkillRec[i].durationEffect;
            SGConfigManager.Instance.specialSkillProps[i].extraEffect1 = specialSkillRec[i].extraEffect1;
            SGConfigManager.Instance.specialSkillProps[i].extraEffect2 = specialSkillRec[i].extraEffect2;
            SGConfigManager.Instance.specialSkillProps[i].timeDestroy = specialSkillRec[i].timeDestroy;
        }

        //change stat
        List<ConfigStatsRecord> statRecords = SGConfigManager.configStats.Records;
       
        SGConfigManager.Instance.statProps = new StatProperties[statRecords.Count];
        for (int i = 0; i < statRecords.Count; i++)
        {
            SGConfigManager.Instance.statProps[i].id = statRecords[i].id;
            SGConfigManager.Instance.statProps[i].maxHP = (short)statRecords[i].maxHP;
            SGConfigManager.Instance.statProps[i].maxSpeed = (ushort)statRecords[i].maxSpeed;
            SGConfigManager.Instance.statProps[i].maxSteerAngle = statRecords[i].maxSteerAngle;
            SGConfigManager.Instance.statProps[i].maxSteerAngleAtHighestSpeed = statRecords[i].maxSteerAngleAtHighestSpeed;
            SGConfigManager.Instance.statProps[i].steerAngleAtHighestSpeed = statRecords[i].steerAngleAtHighestSpeed;
            SGConfigManager.Instance.statProps[i].accelerometerSteerAngle = statRecords[i].accelerometerSteerAngle;
            SGConfigManager.Instance.statProps[i].engineTorque = statRecords[i].engineTorque;
            SGConfigManager.Instance.statProps[i].antiRollForce = statRecords[i].antiRollForce;
            SGConfigManager.Instance.statProps[i].jumpForce = statRecords[i].jumpForce;
        }
    }


    public void DoLogin()
    {
        // Listeners are added only when starting a new connection, so a call while already
        // connected registers nothing and leaves sfs unset.
        if (!OverloadSFS.Instance.SFS.IsConnected)
        {
            OverloadSFS.Instance.Connect();
            sfs = OverloadSFS.Instance.SFS;

            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);
            sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        }
    }


    void OnConnection(BaseEvent evt)
    {
        // On success, login is sent from this callback because the connection must be open first.
        // On failure the process quits.
        bool success = (bool)evt.Params["success"];

        if (success)
        {
            Debug.Log("Connect SFS Success");

            // Login
            Debug.Log("Login request: " + room + "_" + port);
            SFSObject sfsObjData = new SFSObject();

            // A new GUID plus the port gives each server instance a distinct login name. The log
            // line above shows room and port, not this name.
            sfs.Send(new LoginRequest(Guid.NewGuid().ToString() + "_" + port, secretKey, zone, sfsObjData));

          
        }
        else
        {
            Debug.LogError("Cannot connect to server => Quit");
            Application.Quit();
        }

    }

    void OnConnectionLost(BaseEvent evt)
    {
        Debug.LogError("Disconnected => Quit");
        Application.Quit();
    }

    void OnLogin(BaseEvent evt)
    {
        // Joining the room follows a successful login, through a coroutine that sends the request
        // in its first step.
        User user = (User)evt.Params["user"];
        Debug.Log("User " + user.Name + " login SFS Success!");

        // Join Room
        StartCoroutine(JoinGameRoom_Coroutine());
    }

    IEnumerator JoinGameRoom_Coroutine()
    {
        sfs.Send(new JoinRoomRequest(room, passRoom));

        yield return null;
    }

    void OnLoginError(BaseEvent evt)
    {
        Debug.LogError("Login failed: " + (string)evt.Params["errorMessage"]);
        Application.Quit();
    }

    void OnLogout(BaseEvent evt)
    {
        Debug.Log("Logout executed!");
        Application.Quit();
    }

    void OnRoomJoin(BaseEvent evt)
    {
		Room room = (Room)evt.Params["room"];
		Debug.Log("You joined a Room: "+room.Name);

        // Any room group other than "quicksolo" counts as custom mode, including "lobby".
        isCustomMode = (room.GroupId != "quicksolo") ? true : false;

        // Lobby joins stop here, so the server starts only for a game room.
        if (room.GroupId != "lobby") {

            //get map
            if (room.ContainsVariable("mapId"))
            {
                int mapId = room.GetVariable("mapId").GetIntValue();
                // mapId indexes MapName's values in declaration order, so mapId 2 gives the third
                // member's name. An id past the last member throws.
                mapName = Enum.GetValues(typeof(MapName)).GetValue(mapId).ToString();
            }
            else
            {
                // A missing mapId or gameMode variable returns before StartServer, so the process
                // stays up without hosting a game.
                Debug.LogError("NONE EXISTS ROOM_VAR_MAP_ID! PLS CHECK AGAIN");
                return;
            }

            //get gamemode
            if (room.ContainsVariable("gameMode"))
            {
                int gameModeId = room.GetVariable("gameMode").GetIntValue();
                MainGameObserver.gameMode = (GameMode)gameModeId;
            }
            else
            {
                Debug.LogError("NONE EXISTS ROOM_VAR_GAMEMODE! PLS CHECK AGAIN");
                return;
            }



            // For DeathMatch, each child of the map's spawn prefab becomes one entry in the
            // parallel position and euler-rotation arrays, so child i gives position i and
            // rotation i. Other modes instead load a team spawn holder under a fixed name.
            if (MainGameObserver.gameMode == GameMode.DeathMatch)
            {
                GameObject spawnObj = SGGameObjectUtils.LoadGameObject("Prefabs/Online/PlayerSpawnPos/" + mapName + "_SpawnPos");
                if (spawnObj != null)
                {
                    OverloadUnet.listServerSpawnPos = new Vector3[spawnObj.transform.childCount];
                    OverloadUnet.listServerSpawnRot = new Vector3[spawnObj.transform.childCount];
                    for (int i = 0; i < spawnObj.transform.childCount; i++)
                    {
                        OverloadUnet.listServerSpawnPos[i] = spawnObj.transform.GetChild(i).position;
                        OverloadUnet.listServerSpawnRot[i] = spawnObj.transform.GetChild(i).rotation.eulerAngles;
                    }
                }
                GameObject itemSpawnPosHolder = SGGameObjectUtils.LoadGameObject("Prefabs/ItemSpawnPos/" + mapName + "_ItemSpawnPos");
                if (itemSpawnPosHolder != null)
                {
                    itemSpawnPosHolder.name = "ItemRespawnPos";
                }
            }
            else
            {
                GameObject teamSpawnPosHolder = SGGameObjectUtils.LoadGameObject("Prefabs/Online/PlayerTeamSpawnPos/" + mapName + "_TeamSpawnPos");
                if (teamSpawnPosHolder != null)
                {
                    teamSpawnPosHolder.name = "CustomPlayersSpawnPos";
                }

                // Only TeamDeathMatch and CaptureThePoint load an item holder here. Any other team
                // mode leaves it null and skips the rename.
                GameObject itemSpawnPosHolder = null;
                if (MainGameObserver.gameMode == GameMode.TeamDeathMatch)
                {
                    itemSpawnPosHolder = SGGameObjectUtils.LoadGameObject("Prefabs/ItemTeamSpawnPos/" + mapName + "_ItemTeamSpawnPos");
                }
                else if (MainGameObserver.gameMode == GameMode.CaptureThePoint)
                {
                    itemSpawnPosHolder = SGGameObjectUtils.LoadGameObject("Prefabs/ItemTeamSpawnPos/" + mapName + "_ItemCapturePointsSpawnPos");
                }
                if (itemSpawnPosHolder != null)
                {
                    itemSpawnPosHolder.name = "ItemRespawnPos";
                }

                if (MainGameObserver.gameMode == GameMode.CaptureThePoint)
                {
                    // Uses Resources.Load directly, so a missing capture-point prefab is passed
                    // straight to Instantiate without going through SGGameObjectUtils.
                    GameObject capturePointHolder = Instantiate(Resources.Load("Prefabs/Online/CapturePoints/" + mapName + "_CapturePoint")) as GameObject;
                    if (capturePointHolder != null)
                    {
                        capturePointHolder.name = "CapturePoint";
                    }
                }
            }

            if (mapName == MapName.Colosseum.ToString())
            {
                GameObject colosseumTrap = Instantiate(Resources.Load("Prefabs/Online/ColosseumTrap")) as GameObject;
                if (colosseumTrap != null)
                {
                    colosseumTrap.name = "ColosseumTrap";
                }
            }
	            
            //get game time
            if (room.ContainsVariable("gameTime"))
            {
                GameLogic.GameTime =  room.GetVariable("gameTime").GetIntValue();
            }

            if (room.ContainsVariable("quitTime"))
            {
                GameLogic.RequireTimeToQuitGame =  room.GetVariable("quitTime").GetIntValue();
            }

	            
            // Any group name containing "custom" disables rewards for this match.
            if (room.GroupId.Contains("custom")) {
                nonReward = true;
            }

            Debug.Log("GameMode: " + MainGameObserver.gameMode.ToString());

            //start server
            manager.StartServer();

		}
    }

    void OnRoomJoinError(BaseEvent evt)
    {
        Debug.LogError("Cannot join to room => Quit" + (string)evt.Params["errorMessage"]);
        Application.Quit();
    }

    void OnUserEnterRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];

        if (user.ContainsVariable("NICK_NAME")) {
            Debug.Log("User " + user.GetVariable("NICK_NAME").GetStringValue() + " entered the room '" + room.Name + "'");
        } else {
            Debug.Log("User " + user.Name + " entered the room '" + room.Name + "'");
        }
    }

    void OnUserExitRoom(BaseEvent evt) {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];

        if (user.ContainsVariable("NICK_NAME")) {
            Debug.Log("User " + user.GetVariable("NICK_NAME").GetStringValue() + " exited the room '" + room.Name + "'");
        } else {
            Debug.Log("User " + user.Name + " exited the room '" + room.Name + "'");
        }

        //Kiem tra neu phong ko co nguoi -> Quit
        if (room.PlayerList.Count <= 0 && !isQuit) {
            isQuit = true;
            Debug.LogError("No one in room => quit");
            sfs.Send(new LeaveRoomRequest(room));
            Application.Quit();
        }

    }

    void InvokeQuitApp() {
        Application.Quit();
    }

    private void OnApplicationQuit() {
		// Cancels pending Invoke calls on the observer, and when a NetworkManager was found it
		// disconnects SmartFox and stops the host.
		if (MainGameObserver.Instance != null)
			MainGameObserver.Instance.CancelInvoke();
        
        if (manager != null) {
            OverloadSFS.Instance.Disconnect();
            manager.StopHost();
        }
    }
}
