/*
 * Bridges a lobby connection on SFS into a UNET match by extending NetworkManager. A client waits
 * until the joined game room publishes host and port variables, then connects. The server does not
 * spawn a player right away: OnServerAddPlayer sends the client a prefab request, the client
 * answers from OnRequestPrefab with its car, team, skills, chips and saved reconnect state, and
 * OnResponsePrefab writes that onto the chosen prefab before the base class spawns it. On pause or
 * disconnect, the local player's stats, HP, pose, skill cooldowns and weapon items are saved into
 * the SGPlayersManager singleton so the next connection can resend them. A dialog then offers to
 * retry or leave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using RALNEREX.SFS2X.Rooms;
using RALNEREX.SFS2X.Message;
using RALNEREX.SFS2X.Network;
using DG.Tweening;
using UnityEngine.UI;



public class OverloadUnet : NetworkManager
{
    /// <summary>
    /// Set by the first Awake to run; later instances leave it unchanged.
    /// </summary>
    private static OverloadUnet mInstance;
    /// <summary>
    /// Vehicle prefabs loaded from Resources in Awake and searched by name to fill spawnPrefabs.
    /// </summary>
    GameObject[] listCarPrefab;
    /// <summary>
    /// Position in spawnPrefabs that the server uses to pick the car prefab; it is also the key
    /// into the player's stamina and chip dictionaries in OnRequestPrefab.
    /// </summary>
    [HideInInspector] public short playerPrefabIndex;
    [HideInInspector] public byte team;
    /// <summary>
    /// Raised only through InvokePlayerDisconnect; it stays null when nothing has subscribed.
    /// </summary>
    public Action<PlayerControllerNetwork> OnPlayerDisconnect;

    public static Vector3[] listServerSpawnPos, listServerSpawnRot;

    /// <summary>
    /// True when a CustomNetworkHUD on the same object shows its GUI; the retry dialog then skips
    /// every SFS check and reconnects directly.
    /// </summary>
    bool isTest = false;

    public OverloadUnet() { }

    public static OverloadUnet Instance
    {
        get { return mInstance; }
    }

    /// 
    /// UNET CALLBACK
    /// 

    void Awake()
    {
        // Only the first instance registers itself, but every instance still rebuilds its own
        // spawnPrefabs below.
        if (mInstance == null)
            mInstance = this;

        // spawnPrefabs is rebuilt in the order of the character config sorted by ID. The prefab
        // index that clients send is a position in this list, so server and client must build it
        // from the same config. For example, a record naming "CarA_Offline" is matched against the
        // loaded prefab named "CarA_Online".
        spawnPrefabs.Clear();
        listCarPrefab = Resources.LoadAll<GameObject>("Prefabs/Online/Vehicles/");
        for (int i = 0; i < SGConfigManager.configCharacter.recordsSortByID.Count; i++)
        {
            var car = SGConfigManager.configCharacter.recordsSortByID[i].carPlayerPrefab;
            car = car.Replace("Offline", "Online");

            // The first name match wins. A record with no matching prefab adds nothing, so every
            // later car moves down one index.
            for (int j = 0; j < listCarPrefab.Length; j++)
            {
                if (listCarPrefab[j].name == car)
                {
                    spawnPrefabs.Add(listCarPrefab[j]);
                    break;
                }
            }

        }

        var hud = GetComponent<CustomNetworkHUD>();
        if (hud != null && hud.showGUI) isTest = true;
    }

    void Start()
    {
        // The headless server scene never connects as a client.
        if (SceneManager.GetActiveScene().name == "scene_server_only")
        {
            //server only
            return;
        }

        if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS != null)
        {
            // A zero UnetId is treated as invalid: the player is sent back to login and no UNET
            // connection is attempted.
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId == 0)
            {
                Debug.LogError("unetID == 0??? => force back to login scene");
                /// back to login
                OverloadSFS.Instance.ForceBackToLogin();
                return;
            }

            StartCoroutine(ConnectUNET());
        }
    }

    void OnApplicationPause(bool paused)
    {
        // On pause the host or client is stopped and the player's state is snapshotted. On resume
        // a non-headless client gets the retry dialog rather than reconnecting on its own.
        if (paused)
        {
            NetworkManager.singleton.StopHost();
            SavePlayerInGameData();
        }
        else
        {
            if (OverloadSFS.isServerHeadless == false)
            {
                CheckRetryGame();
            }
        }
    }

    IEnumerator ConnectUNET()
    {
        var room = OverloadSFS.Instance.SFS.LastJoinedRoom;
        // Joining a room that is not a game room shows an error, and confirming it returns to
        // login.
        if (!room.IsGame)
        {
            UIManager.ShowMessage(string.Format("Network Error! (ErrorCode = {0})", SGUNETErrorCode.JOIN_WRONG_GAME_ROOM), cb =>
            {
                OverloadSFS.Instance.ForceBackToLogin();
                return true;
            });
        }
        else
        {
            UIManager.ShowLoading();

            // wait until host and port are available
            while (!room.ContainsVariable("host") || !room.ContainsVariable("port"))
            {
                yield return null;
            }

            UIManager.HideLoading();

            // Kept in static fields so a later StartClient from the retry dialog reuses the same
            // server.
            OverloadSFS.uServerPort = OverloadSFS.Instance.SFS.LastJoinedRoom.GetVariable("port").GetIntValue();
            OverloadSFS.uServerHost = OverloadSFS.Instance.SFS.LastJoinedRoom.GetVariable("host").GetStringValue();
        }

        // The address is copied into the manager's own fields because StartClient connects to
        // networkAddress and networkPort.
        networkPort = OverloadSFS.uServerPort;
        networkAddress = OverloadSFS.uServerHost;

        // Captured before connecting; OnRequestPrefab reads these fields when the server asks for
        // the player's data.
        playerPrefabIndex = (short)CarListComp.selectedIdxCar;
        team = Singleton<SGPlayersManager>.Instance.PlayerMe.Team;

        StartClient();
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        // No player is spawned here. The server only asks the client for its prefab data and
        // echoes the controller ID so the reply can be matched. The actual spawn happens in
        // OnResponsePrefab.
        CustomMsgType.PlayerPrefabMsg playerPrefab = new CustomMsgType.PlayerPrefabMsg();
        playerPrefab.controllerID = playerControllerId;

        NetworkServer.SendToClient(conn.connectionId, (short)CustomMsgType.Prefab, playerPrefab);
    }

    public override void OnStartServer()
    {
        // Registered before the base start so client replies to the prefab request reach
        // OnResponsePrefab.
        NetworkServer.RegisterHandler((short)CustomMsgType.Prefab, OnResponsePrefab);
        base.OnStartServer();
        Debug.LogFormat("===================================\n   SERVER IS RUNNING at Port: {0}\n===================================", networkPort);
    }

    public override void OnStopHost()
    {
        // Clears the tracked UNET players and the reconnect data. On pause this runs inside
        // StopHost, before SavePlayerInGameData writes a fresh snapshot.
        base.OnStopHost();

        Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
        Singleton<SGPlayersManager>.Instance.ClearReconnectUserData();
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        // Hides the game-start notice once the match connection is up.
        ManualSingletonMono<MainGameNotification>.Instance.gameStartNoticeObj.SetActive(false);

        // Registered before the base call, which readies the client and asks to add a player,
        // because that is what makes the server send the prefab request.
        client.RegisterHandler((short)CustomMsgType.Prefab, OnRequestPrefab);
        base.OnClientConnect(conn);
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);
        Debug.LogError("Client disconnected");

        // The snapshot is taken before the bots and scene are touched so that a retry can resend
        // the player's progress.
        SavePlayerInGameData();

        if (BotUnetManager.Instance != null)
        {
            // Destroys every bot car the client holds and empties the list, so a reconnect starts
            // without stale bots.
            for (int i = 0; i < BotUnetManager.Instance.listBotCarController.Count; i++)
            {
                Destroy(BotUnetManager.Instance.listBotCarController[i].gameObject);
            }
            BotUnetManager.Instance.listBotCarController.Clear();
        }

        // If the room says the game is over, the player is sent to the garage; the retry dialog
        // below is still shown afterward.
        CheckFinishedGame();

        CheckRetryGame();
    }

    public override void OnServerError(NetworkConnection conn, int errorCode)
    {
        base.OnServerError(conn, errorCode);
        switch (errorCode)
        {
            // Ok returns without disconnecting. Every other code, named or not, is logged and the
            // connection is dropped.
            case (int)NetworkError.Ok:
                return;

            case (int)NetworkError.NoResources:
                //NoResources = 4,
                UnityEngine.Debug.LogErrorFormat("NoResources OnServerError {0}", conn.connectionId);
                break;

            case (int)NetworkError.WrongConnection:
                //WrongConnection = 2,
                UnityEngine.Debug.LogErrorFormat("WrongConnection OnServerError {0}", conn.connectionId);
                break;

            default:
                //Something went wrong
                UnityEngine.Debug.LogErrorFormat("Something went wrong OnServerError {0}", conn.connectionId);
                break;
        }

        conn.Disconnect();
    }

    ////

    void OnRequestPrefab(NetworkMessage netMsg)
    {
        // The request carries only the controller ID; every other field of the reply comes from
        // local state.
        var message = netMsg.ReadMessage<CustomMsgType.PlayerPrefabMsg>();

        CustomMsgType.PlayerPrefabMsg playerPrefab = new CustomMsgType.PlayerPrefabMsg();
        playerPrefab.controllerID = message.controllerID;
        playerPrefab.playerProps = new PlayerPrefabProperties();
        playerPrefab.playerProps.prefabIndex = playerPrefabIndex;
        playerPrefab.playerProps.team = team;

        playerPrefab.playerProps.playerSkill = Singleton<SGPlayersManager>.Instance.PlayerMe.PlayerSkills;
        playerPrefab.playerProps.unetId = Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId;
        playerPrefab.playerProps.slotId = Singleton<SGPlayersManager>.Instance.PlayerMe.SlotId;
        playerPrefab.playerProps.userID = Singleton<SGPlayersManager>.Instance.PlayerMe.UserId;
        // Falls back to an empty nickname and level 1 when PlayerMe is null.
        playerPrefab.playerProps.nickname = Singleton<SGPlayersManager>.Instance.PlayerMe != null ? Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname : string.Empty;
        playerPrefab.playerProps.level = Singleton<SGPlayersManager>.Instance.PlayerMe != null ? (ushort)Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level : (ushort)1;
        playerPrefab.playerProps.idSkillSupport = (ushort)SkillListComp.idSkillChosen;

        playerPrefab.playerProps.skinId = PrepareBattleUI.skinId;
        playerPrefab.playerProps.carId = CarListComp.selectedIdxCar;

        // A car with no stored stamina time is sent with a full 100. Otherwise stamina is derived
        // from the stored time and the player's level.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarTimeStamina.ContainsKey(playerPrefabIndex))
        {
            var time = Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarTimeStamina[playerPrefabIndex];
            playerPrefab.playerProps.stamina = CarChipModel.GetMineStaminaByTime(time, Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level);
        }
        else
        {
            playerPrefab.playerProps.stamina = 100;
        }


        ///reconnect data
        playerPrefab.playerReconnectData = new PlayerReconnectData();
        // Copied from syncDataReconnect, which SavePlayerInGameData fills on pause or disconnect;
        // on a first join it holds whatever that store currently contains.
        playerPrefab.playerReconnectData.countKilled = Singleton<SGPlayersManager>.Instance.syncDataReconnect.countKilled;
        playerPrefab.playerReconnectData.countDead = Singleton<SGPlayersManager>.Instance.syncDataReconnect.countDead;
        playerPrefab.playerReconnectData.countAssist = Singleton<SGPlayersManager>.Instance.syncDataReconnect.countAssist;
        playerPrefab.playerReconnectData.timeStart = Singleton<SGPlayersManager>.Instance.syncDataReconnect.timeStart;

        playerPrefab.playerReconnectData.currentHP = Singleton<SGPlayersManager>.Instance.syncDataReconnect.currentHP;
        playerPrefab.playerReconnectData.maxHP = Singleton<SGPlayersManager>.Instance.syncDataReconnect.maxHP;

        playerPrefab.playerReconnectData.pos = Singleton<SGPlayersManager>.Instance.syncDataReconnect.pos;
        playerPrefab.playerReconnectData.rot = Singleton<SGPlayersManager>.Instance.syncDataReconnect.rot;


        playerPrefab.playerReconnectData.isRespawning = Singleton<SGPlayersManager>.Instance.syncDataReconnect.isRespawning;

        // Car Chip
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null &&
            Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(playerPrefabIndex))
        {
            // Chips are looked up by the selected car index. A car with no entry leaves arrCarChip
            // null, and the server checks for that.
            CarChipDetail carChip = Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip[playerPrefabIndex];

            // The array is sized to the total of the three dictionaries and filled in the order
            // body, weapon, specific. For example, 2 body chips, 1 weapon chip and 0 specific
            // chips give length 3, with the weapon chip at index 2.
            int amount = 0;
            // count
            amount += carChip.dictBodyChip.Count;
            amount += carChip.dictWeaponChip.Count;

            amount += carChip.dictSpecificChip.Count;

            // assign
            playerPrefab.playerProps.arrCarChip = new CarChipPlayerPrefab[amount];
            int j = 0;
            foreach (var kv in carChip.dictBodyChip)
            {
                playerPrefab.playerProps.arrCarChip[j].chipID = kv.Key;
                playerPrefab.playerProps.arrCarChip[j].chipLevel = kv.Value;
                j++;
            }

            foreach (var kv in carChip.dictWeaponChip)
            {
                playerPrefab.playerProps.arrCarChip[j].chipID = kv.Key;
                playerPrefab.playerProps.arrCarChip[j].chipLevel = kv.Value;
                j++;
            }

            foreach (var kv in carChip.dictSpecificChip)
            {
                playerPrefab.playerProps.arrCarChip[j].chipID = kv.Key;
                playerPrefab.playerProps.arrCarChip[j].chipLevel = kv.Value;
                j++;
            }
        }
        //

        client.Send((short)CustomMsgType.Prefab, playerPrefab);
    }

    void OnResponsePrefab(NetworkMessage netMsg)
    {
        var message = netMsg.ReadMessage<CustomMsgType.PlayerPrefabMsg>();

        // The client's index is used directly as a spawnPrefabs position. Assigning playerPrefab
        // makes the base call below instantiate that car.
        playerPrefab = spawnPrefabs[message.playerProps.prefabIndex];
        // Counts each response received, including one whose prefab lacks a
        // PlayerControllerNetwork and so spawns nothing.
        MainGameObserver.Instance.numReady++;

        var isAdmin = SGConfigManager.configAdmin.isUserAdmin(message.playerProps.userID);

        // These values are written onto the prefab asset right before the base call instantiates
        // it, so the new instance starts with them.
        PlayerControllerNetwork pNet = playerPrefab.GetComponent<PlayerControllerNetwork>();
        if (pNet != null)
        {
            pNet.NetworkidxPlayerPrefab = message.playerProps.prefabIndex;
            pNet.NetworkunetId = message.playerProps.unetId;
            pNet.Networkteam = message.playerProps.team;
            pNet.NetworkslotId = message.playerProps.slotId;
            pNet.NetworkuserID = message.playerProps.userID;
            // Admin users get their nickname wrapped in a rich-text color tag.
            pNet.NetworknickName = isAdmin ? "<color=#00ff00>" + message.playerProps.nickname + "</color>" : message.playerProps.nickname;
            pNet.Networklevel = message.playerProps.level;
            pNet.NetworkidSkillSupport = message.playerProps.idSkillSupport;

            pNet.NetworkskinId = message.playerProps.skinId;
            pNet.NetworkcarId = message.playerProps.carId;
            pNet.Networkstamina = message.playerProps.stamina;

            pNet.NetworkstrSkills = message.playerProps.playerSkill;
            pNet.NetworkstrCarChips = string.Empty;

            // A null chip array leaves the chip string empty.
            if (message.playerProps.arrCarChip != null)
            {
                for (int i = 0; i < message.playerProps.arrCarChip.Length; i++)
                {
                    // Chips are flattened into "id:level;" pairs. For example, chips (5,2) and
                    // (9,1) give "5:2;9:1;".
                    pNet.NetworkstrCarChips += string.Format("{0}:{1};", message.playerProps.arrCarChip[i].chipID, message.playerProps.arrCarChip[i].chipLevel);
                }
            }

            // reconnect data
            pNet.NetworkcountKilled = message.playerReconnectData.countKilled;
            pNet.NetworkcountDead = message.playerReconnectData.countDead;
            pNet.NetworkcountAssist = message.playerReconnectData.countAssist;
            pNet.timeStartGame = message.playerReconnectData.timeStart;
            pNet.NetworkisRespawing = message.playerReconnectData.isRespawning;

            pNet.NetworkreconnectCurrentHP = message.playerReconnectData.currentHP == 0 ? (short)0 : message.playerReconnectData.currentHP;
            pNet.NetworkreconnectMaxHP = message.playerReconnectData.maxHP == 0 ? (short)0 : message.playerReconnectData.maxHP;

            if (message.playerReconnectData.pos != Vector3.zero)
            {
                pNet.NetworkreconnectPos = message.playerReconnectData.pos;
            }
            else
            {
                pNet.NetworkreconnectPos = Vector3.zero;
            }

            if (message.playerReconnectData.rot != Vector3.zero)
            {
                pNet.NetworkreconnectRot = message.playerReconnectData.rot;
            }
            else
            {
                pNet.NetworkreconnectRot = Vector3.zero;
            }

            pNet.NetworkmaxHP = pNet.NetworkcurrentHP = pNet.NetworkmaxHP = (short)1000;

            // Seconds since the match start recorded by MainGameObserver, passed to the spawned
            // player.
            pNet.NetworktimeElapsedFromServer = Time.time - MainGameObserver.Instance.timeStart;
            // Spawns with the controller ID echoed from the request so it matches the client's
            // local player slot.
            base.OnServerAddPlayer(netMsg.conn, message.controllerID);
        }
    }

    void SavePlayerInGameData()
    {
        // Resets the first-spawn flag whether or not there is a player to save.
        ManualSingletonMono<MainUI>.Instance.isFirstPlayerSpawn = false;
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null &&
            Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
        {
            /// save data reconnect
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.countKilled = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.countKilled;
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.countDead = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.countDead;
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.countAssist = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.countAssist;
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.timeStart = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.timeStartGame;
            ///
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.currentHP = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.currentHP;
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.maxHP = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.maxHP;
            ///
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.pos = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.transform.position + new Vector3(0, 3, 0);
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.rot = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.transform.rotation.eulerAngles;

            ///store skill data
            Singleton<SGPlayersManager>.Instance.skillDataReconnect = new UnetDefineData.SkillDataReconnect();
            // Only the special skill's stack and cooldown and the first support skill's cooldown
            // are kept. isReconnect marks the snapshot for later use.
            Singleton<SGPlayersManager>.Instance.skillDataReconnect.stackSpecialSkill = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.carProps.gunner.specialSkill.CurrentStack;
            Singleton<SGPlayersManager>.Instance.skillDataReconnect.cooldownSpecialSkill = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.carProps.gunner.specialSkill.currentTimeStackCoolDown;
            Singleton<SGPlayersManager>.Instance.skillDataReconnect.cooldownSupportSkill = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.carProps.skillManager.supportSkills[0].m_currentTimeCooldown;
            Singleton<SGPlayersManager>.Instance.skillDataReconnect.isReconnect = true;
            ///store weapon data

            int skipped = 0;
            var listAmount = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.syncWeaponsItem.Count;
            for (int i = 0; i < listAmount; i++)
            {
                var item = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.syncWeaponsItem[i];
                if (item.amount <= 0)
                    skipped++;
            }

            ///

            if (listAmount > 0)
            {
                // With an empty weapon list this block is skipped and syncListWeaponItems keeps
                // its previous value.
                Singleton<SGPlayersManager>.Instance.syncListWeaponItems = new UnetDefineData.SyncListWeaponsItem[listAmount - skipped];
                int j = 0;
                for (int i = 0; i < listAmount; i++)
                {
                    var item = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.syncWeaponsItem[i];
                    if (item.amount > 0)
                    {
                        if (Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.syncWeaponsItem[i].amount > 0)
                            Singleton<SGPlayersManager>.Instance.syncListWeaponItems[j] = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.syncWeaponsItem[i];

                        j++;
                    }
                }
            }

            // do not need to store syncCarChips - because from client => inside login response => listCarChip
        }
    }

    void CheckFinishedGame()
    {
        // Acts only when SFS is connected and the last joined room is a game room whose
        // finishedGame variable is true.
        if (OverloadSFS.Instance != null &&
            OverloadSFS.Instance.SFS.IsConnected)
        {
            var room = OverloadSFS.Instance.SFS.LastJoinedRoom;
            if (room != null && room.IsGame)
            {
                if (room.ContainsVariable("finishedGame") &&
                    room.GetVariable("finishedGame").GetBoolValue())
                {
                    // Player lists and reconnect data are cleared before leaving the room, so the
                    // garage does not try to resume this match.
                    Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
                    Singleton<SGPlayersManager>.Instance.ClearReconnectUserData();
                    OverloadSFS.Instance.LeaveLastJoinedRoom();
                    SGSceneManager.LoadLevel("scene_garage");
                }
            }
        }
    }

    void CheckRetryGame()
    {
        // With no UIManager instance, no dialog appears and nothing else happens.
        if (UISingleton<UIManager>.Instance != null)
        {
            UIManager.HideLoading();
            UIManager.ShowMessage("Could not connect to server!", "ERROR", MessageBox.Buttons.RetryCancel, call =>
            {
                // In test mode every button reconnects straight away, with no SFS checks.
                if (isTest)
                {
                    UIManager.ShowLoading();
                    StartClient();
                    return true;
                }

                bool hasError = false;
                // hasError means there is no SFS client or it is disconnected; the match room
                // cannot be queried then.
                if (OverloadSFS.Instance == null || OverloadSFS.Instance.SFS == null || !OverloadSFS.Instance.SFS.IsConnected)
                {
                    hasError = true;
                }

                if (call == MessageBox.DialogResult.Retry)
                {
                    /// reconnect
                    if (hasError)
                    {
                        UIManager.ShowMessage("Network Error!", cb =>
                        {
                            Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
                            Singleton<SGPlayersManager>.Instance.ClearReconnectUserData();
                            OverloadSFS.Instance.ForceBackToLogin();
                            return true;
                        });
                    }
                    else if (OverloadSFS.Instance.SFS.LastJoinedRoom != null && OverloadSFS.Instance.SFS.LastJoinedRoom.SpectatorCount <= 0)
                    {
                        UIManager.ShowMessage("Game had finished already!", cb =>
                        {
                            Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
                            Singleton<SGPlayersManager>.Instance.ClearReconnectUserData();
                            if (Singleton<SGPlayersManager>.Instance.PlayerMe == null)
                            {
                                OverloadSFS.Instance.ForceBackToLogin();
                            }
                            else
                            {
                                OverloadSFS.Instance.LeaveLastJoinedRoom();
                                SGSceneManager.LoadLevel("scene_garage");
                            }
                            return true;
                        });
                    }
                    else
                    {
                        // Otherwise the client reconnects to the host and port stored by
                        // ConnectUNET.
                        UIManager.ShowLoading();
                        StartClient();
                    }
                }
                else if (call == MessageBox.DialogResult.Cancel)
                {
                    // Cancel drops the saved match data, then returns to login if SFS is lost or
                    // to the garage if it is still connected.
                    Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
                    Singleton<SGPlayersManager>.Instance.ClearReconnectUserData();

                    if (hasError)
                    {
                        OverloadSFS.Instance.ForceBackToLogin();
                    }
                    else
                    {
                        OverloadSFS.Instance.LeaveLastJoinedRoom();
                        SGSceneManager.LoadLevel("scene_garage");
                    }
                }
                // Every dialog result closes the dialog; results other than Retry and Cancel do
                // nothing.
                return true;
            });
        }
    }

    public void InvokePlayerDisconnect(PlayerControllerNetwork pNet)
    {
        // Calls subscribers synchronously; with no subscribers the call does nothing.
        if (OnPlayerDisconnect != null)
        {
            OnPlayerDisconnect(pNet);
        }
    }
}
