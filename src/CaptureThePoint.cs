/*
 * Runs a two-team capture point on a networked match: the server tracks which players stand inside
 * the trigger, runs the timed capture and takeover, and scores the owning team, while each client
 * redraws the point and a screen-edge marker. Trigger enter, trigger exit, death and disconnect
 * all feed the server's per-team dictionaries, and entry and exit drive an Invoke timer for first
 * capture and a coroutine for takeover. Ownership lives in teamCaptured, is mirrored to clients
 * through syncTeamCaptured, and changes reach clients through the Call* senders and static Action
 * events. Once a team owns the point, a scoring loop adds a point per interval until a team
 * reaches the match limit.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;

public class CaptureThePoint : NetworkBehaviour
{
	/// <summary>
	/// Set by Awake, so the most recently woken instance is the one every caller reaches.
	/// </summary>
	private static CaptureThePoint mInstance = null;
	public static CaptureThePoint Instance
	{
		get{ return mInstance; }
	}

    /// <summary>
    /// Raised on every peer, server and clients alike, before any server-only logic, with the
    /// player that touched the zone.
    /// </summary>
    public delegate void OnEnterCaptureZoneDelegate(PlayerControllerNetwork player);
    public event OnEnterCaptureZoneDelegate OnEnterCaptureZoneEvent;

    public delegate void OnExitCaptureZoneDelegate(PlayerControllerNetwork player);
    public event OnExitCaptureZoneDelegate OnExitCaptureZoneEvent;

    /// <summary>
    /// The hook refreshes the team A label whenever a new value reaches a client; team B below
    /// works the same way.
    /// </summary>
    [SyncVar(hook = "UpdatePointTeamA")]
    public sbyte pointTeamA;

    [SyncVar(hook = "UpdatePointTeamB")]
    public sbyte pointTeamB;

    /// <summary>
    /// Owner as an integer for clients; the code treats -1 as no owner and 0 or 1 as the team
    /// index.
    /// </summary>
    [SyncVar]
    public sbyte syncTeamCaptured = -1;
    /// <summary>
    /// Server-side owner; teamCapturing is the team whose capture timer is running, and after a
    /// capture it equals the owner, which is what the scoring loop reads.
    /// </summary>
    private Team teamCaptured = Team.None;
    private Team teamCapturing = Team.None;

    private Collider coll;
    /// <summary>
    /// Players inside the zone per team, keyed by unetId so repeat enter events cannot add a player
    /// twice.
    /// </summary>
    private Dictionary<uint, PlayerControllerNetwork> listTeamAinZone = new Dictionary<uint, PlayerControllerNetwork>();
	private Dictionary<uint, PlayerControllerNetwork> listTeamBinZone = new Dictionary<uint, PlayerControllerNetwork>();
    private List<uint> listBotEnteredCapture = new List<uint>();

	#region UNET

    void Awake()
	{
		mInstance = this;
        coll = GetComponent<Collider>();
	}

	public override void OnStartServer()
	{
		base.OnStartServer();
		syncTeamCaptured = -1;

        // Disconnects go through the same exit path, so a player who leaves the match stops
        // holding or contesting the point.
        OverloadUnet.Instance.OnPlayerDisconnect += OnPlayerDisconnect;
	}

	void OnPlayerDisconnect(PlayerControllerNetwork pNet)
    {
        OnPlayerExitPoint(pNet);
    }

	public override void OnStartClient()
	{
		base.OnStartClient();

        spriteRenderer = GetComponent<SpriteRenderer>();
        camTarget = Camera.main;
        // Applies the owner that arrived with the spawn to the capture bar before the first hook
        // or RPC.
        if (syncTeamCaptured != -1)
            ManualSingletonMono<RankingInGame>.Instance.captureBarObj.GetComponent<CustomAutoSlide>().SetTeamSide((Team)syncTeamCaptured);

        teamCaptured = (Team)syncTeamCaptured;
        teamCapturing = teamCaptured;

        // Pushes the spawned score values into the labels without waiting for a later change.
        UpdatePointTeamA(pointTeamA);
        UpdatePointTeamB(pointTeamB);
		SetTeamCapturedBaseColor((int)teamCaptured);

        // The marker is built once per client, placed under the CameraCanvas-tagged canvas at its
        // centre and full scale.
        if(statusIcon == null)
        {
            statusIcon = (Instantiate(Resources.Load("Prefabs/GameStuffs/zFlagCapture")) as GameObject).GetComponent<RectTransform>();
            GameObject canvas = GameObject.FindGameObjectWithTag("CameraCanvas");
            if (canvas != null)
            {
                statusIcon.SetParent(canvas.transform);
                statusIcon.localPosition = Vector3.zero;
                statusIcon.localScale = Vector3.one;
            }
            else
                Debug.LogError("Can't found CameraCanvas");
        }
	}
    #endregion

    [SerializeField]
    GameObject boxBlue;
    [SerializeField]
    GameObject boxRed;

    SpriteRenderer spriteRenderer;
    [SerializeField]
    Transform posTarget;
    Camera camTarget;
    RectTransform statusIcon;

    // Update is called once per frame
    void Update ()
    {
        if(isServer)
        {
            // Info and transform lists are read by the same index, so the loop runs only when both
            // lists are non-empty and of equal length; it logs every bot, inside or outside, each
            // frame.
            if (BotUnetManager.Instance.listBotInfo.Count > 0 && BotUnetManager.Instance.listBotInfo.Count == BotUnetManager.Instance.listBotTransform.Count)
            {
                for (int i = 0; i < BotUnetManager.Instance.listBotTransform.Count; i++)
                {
                    if (coll.bounds.Contains(BotUnetManager.Instance.listBotTransform[i].pos))
                    {
                        BotPersistentDataStructure botInfo = BotUnetManager.Instance.listBotInfo[i];
                        Debug.Log(botInfo.nickName + " entered capture point");
                    }
                    else
                    {
                        Debug.Log(BotUnetManager.Instance.listBotInfo[i].nickName + " exited capture point");
                    }
                }
            }
        }
        else
        {
            // Client-only screen-edge marker that follows posTarget.
            if (camTarget != null && statusIcon != null)
            {
                Vector3 simplePos = camTarget.transform.InverseTransformPoint(posTarget.position); // z is how forward the object is from the camera.
                simplePos.z = Mathf.Max(simplePos.z, 1f); // If z is negative, the object is behind us so we clamp it in front of us by setting z to 1.
                // Viewport coordinates of the target after the z clamp, so a target behind the
                // camera still gives a usable x and y.
                Vector3 pos = camTarget.WorldToViewportPoint(camTarget.transform.TransformPoint(simplePos));
                // Keeps the marker off the screen edges.
                Vector2 wantedPos = new Vector2(Mathf.Clamp(pos.x, 0.03f, 0.97f), Mathf.Clamp(pos.y, 0.03f, 0.97f));

                // These four checks push the marker away from the bottom corners: for example
                // (0.95, 0.2) becomes (0.95, 0.4) and (0.8, 0.05) becomes (0.7, 0.05). Only the
                // first matching case applies.
                if (wantedPos.y <= 0.4f && wantedPos.x > 0.9f)
                    wantedPos = new Vector3(wantedPos.x, 0.4f);
                else if (wantedPos.y <= 0.1f && wantedPos.x >= 0.7f)
                    wantedPos = new Vector3(0.7f, wantedPos.y);
                else if (wantedPos.y <= 0.1f && wantedPos.x <= 0.3f)
                    wantedPos = new Vector3(0.3f, wantedPos.y);
                else if (wantedPos.y <= 0.4f && wantedPos.x <= 0.1f)
                    wantedPos = new Vector3(wantedPos.x, 0.4f);

                // Converts to a position relative to the canvas centre: with a 1920-wide screen, x
                // 0.95 gives 0.95*1920 - 960 = 864. On screen the marker snaps there; off screen
                // it eases 5% of the way each frame.
                if (pos.x > 0 && pos.x < 1 && pos.y > 0 && pos.y < 1)
                    statusIcon.anchoredPosition = new Vector2((wantedPos.x * Screen.width) - (Screen.width / 2), (wantedPos.y * Screen.height) - (Screen.height / 2));
                else
                    statusIcon.anchoredPosition = Vector2.Lerp(statusIcon.anchoredPosition, new Vector2((wantedPos.x * Screen.width) - (Screen.width / 2), (wantedPos.y * Screen.height) - (Screen.height / 2)), 0.05f);
            }
        }
    }

    #region Capture Point Logic

    /// <summary>
    /// Dead players are ignored on entry; players whose root has no PlayerControllerNetwork are
    /// ignored entirely.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        PlayerControllerNetwork pNet;
        if (col.transform.root.GetComponent<PlayerControllerNetwork>() == null)
            return;

        pNet = col.transform.root.GetComponent<PlayerControllerNetwork>();
        if (pNet.carProps.IsDie)
            return;

        if (OnEnterCaptureZoneEvent != null)
            OnEnterCaptureZoneEvent(pNet);

        // Everything below changes capture state and runs only on the server.
        if (!isServer)
            return;

        int team = pNet.team;
        // Neutral point: the first team in starts the capture timer; a second team entering while
        // a capture runs is only recorded in its dictionary and does not interrupt it.
        if (teamCaptured == Team.None)
        {
            if (teamCapturing == Team.None)
            {
                teamCapturing = (team == 0) ? Team.TeamA : Team.TeamB;
                unetIDPlayerCapturing = pNet.unetId;

                CallRpcStartCapturePoint((sbyte)team);
                // InvokeCapturePoint fires after timeRequireCapture seconds unless an exit cancels
                // it first.
                Invoke("InvokeCapturePoint", SGConfigManager.configCapturePoint.Records[0].timeRequireCapture);
            }
        }
        else
        {
            // Owned point, entrant is not the owner. The entrant is not yet in its dictionary, so
            // the check looks only at the other dictionary, which holds the owner's players; any
            // owner inside blocks the takeover.
            if (team != (int)teamCaptured)
            {
                bool stillContainEnemies = false;
                if (team == 0 && listTeamBinZone.Count > 0)
                    stillContainEnemies = true;
                else if (team == 1 && listTeamAinZone.Count > 0)
                    stillContainEnemies = true;
                
                if(stillContainEnemies)
                    return;

                CallRpcStartCapturePoint((sbyte)team);
                // Only one takeover countdown runs at a time; a second enemy entering only resends
                // the start RPC.
                if (stopCapturedCoroutine == null)
                {
                    unetIDPlayerCapturing = pNet.unetId;
                    stopCapturedCoroutine = StartCoroutine(StopCaptured_Coroutine(SGConfigManager.configCapturePoint.Records[0].timeStopCaptured, team));
                }
            }
            else
            {
                //Recapture
                if(team == (int)teamCaptured)
                {
                    // An owner returning while a takeover countdown runs cancels it and tells
                    // clients through the pause-toggle RPC.
                    if(stopCapturedCoroutine != null)
                    {
                        CallRpcTogglePauseCapturePoint((sbyte)team);

                        StopCoroutine(stopCapturedCoroutine);
                        stopCapturedCoroutine = null;
                    }
                }
            }
        }

        // Membership is recorded after the checks above, so they never count the entrant as
        // already present.
        switch (team)
        {
            case 0:
                if (!listTeamAinZone.ContainsKey(pNet.unetId))
                    listTeamAinZone.Add(pNet.unetId, pNet);
                break;
            case 1:
                if (!listTeamBinZone.ContainsKey(pNet.unetId))
                    listTeamBinZone.Add(pNet.unetId, pNet);
                break;
        }
    }

	/// <summary>
	/// Unlike entry, exit does not check whether the player is dead.
	/// </summary>
	void OnTriggerExit(Collider col)
    {
        if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
            OnPlayerExitPoint(col.transform.root.GetComponent<PlayerControllerNetwork>());
    }

    public void OnPlayerDie(PlayerControllerNetwork player)
    {
        OnPlayerExitPoint(player);
    }

    /// <summary>
    /// Shared exit path for trigger exit, death and disconnect; the player is removed first so the
    /// counts below exclude them.
    /// </summary>
    void OnPlayerExitPoint(PlayerControllerNetwork player)
    {
        if (OnExitCaptureZoneEvent != null)
            OnExitCaptureZoneEvent(player);

        if (!isServer)
            return;

        int team = player.team;
        switch (team)
        {
            case 0:
                if (listTeamAinZone.ContainsKey(player.unetId))
                    listTeamAinZone.Remove(player.unetId);
                break;
            case 1:
                if (listTeamBinZone.ContainsKey(player.unetId))
                    listTeamBinZone.Remove(player.unetId);
                break;
        }

        // True when teammates of the leaver remain inside.
        bool stillContainFriendlies = false;
        if (team == 0 && listTeamAinZone.Count > 0) {
            stillContainFriendlies = true;
        }
        else if (team == 1 && listTeamBinZone.Count > 0) {
            stillContainFriendlies = true;
        }

        // An enemy of the leaver still inside, if any; the id is whichever entry the dictionary
        // enumeration yields first, and stays 0 when none is present.
        uint unetIdFirstEnemy = 0;
        bool enemiesIsStillHere = false;
        if (team == 0 && listTeamBinZone.Count > 0) {
            enemiesIsStillHere = true;
            foreach (var a in listTeamBinZone) {
                unetIdFirstEnemy = a.Value.unetId;
                break;
            }
        }
        else if (team == 1 && listTeamAinZone.Count > 0) {
            enemiesIsStillHere = true;
            foreach (var a in listTeamAinZone) {
                unetIdFirstEnemy = a.Value.unetId;
                break;
            }
        }

        //player is capturing
        if (teamCaptured == Team.None) {
            // Neutral point and the leaver's team was capturing: the capture goes on while any
            // teammate remains.
            if (team == (int)teamCapturing) {
                if(stillContainFriendlies) {
                    return;
                }

                teamCapturing = Team.None;
                unetIDPlayerCapturing = 0;
                // Cancels the pending timer so a team that left cannot complete the capture.
                CancelInvoke("InvokeCapturePoint");
                CallRpcStopCapturePoint((sbyte)team);

                // Enemies still inside take over the capture with a fresh full timer, credited to
                // the first enemy found.
                if (enemiesIsStillHere) {
                    teamCapturing = (team == 0) ? Team.TeamB : Team.TeamA;
                    unetIDPlayerCapturing = unetIdFirstEnemy;
                    CallRpcStartCapturePoint((sbyte)(int)teamCapturing);
                    Invoke("InvokeCapturePoint", SGConfigManager.configCapturePoint.Records[0].timeRequireCapture);
                }
            }
        } else {
            // Owned point and the last owner left: enemies still inside start a takeover
            // countdown, or if one already runs, clients get the pause-toggle RPC.
            if (team == (int)teamCaptured) {
                if (stillContainFriendlies) {
                    return;
                }

                if (enemiesIsStillHere) {
                    int teamReverse = (team == 0) ? 1 : 0;
                    if (stopCapturedCoroutine == null) {
                        stopCapturedCoroutine = StartCoroutine(StopCaptured_Coroutine(SGConfigManager.configCapturePoint.Records[0].timeStopCaptured, teamReverse));
                        CallRpcStartCapturePoint((sbyte)teamReverse);
                    } else {
                        CallRpcTogglePauseCapturePoint((sbyte)teamReverse);
                    }
                }
            } else {
                // The last non-owner left, so any takeover countdown is cancelled and clients told
                // to stop.
                if(team != (int)teamCaptured && !stillContainFriendlies) {
                    CallRpcStopCapturePoint((sbyte)team);
                    if(stopCapturedCoroutine != null) {
                        StopCoroutine(stopCapturedCoroutine);
                        stopCapturedCoroutine = null;
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Non-null while a takeover countdown is waiting; cleared when it finishes or is cancelled.
    /// </summary>
    Coroutine stopCapturedCoroutine;
    /// <summary>
    /// Non-null while the scoring loop runs.
    /// </summary>
    Coroutine upPointCoroutine;
    /// <summary>
    /// unetId credited in the capture notification; 0 means no one.
    /// </summary>
    uint unetIDPlayerCapturing;
    /// <summary>
    /// Target of the Invoke timer: makes the capturing team the owner, syncs it, notifies clients,
    /// starts scoring if it is not already running, and drops any takeover countdown.
    /// </summary>
    void InvokeCapturePoint()
    {
        teamCaptured = teamCapturing;
        syncTeamCaptured = (sbyte)teamCaptured;
        teamCapturing = teamCaptured;

        CallRpcCapturePoint((sbyte)teamCaptured, unetIDPlayerCapturing);
        CallRpcCaptureCompleted((sbyte)teamCaptured);

        // Reset after both RPCs have been sent, so clients still receive the id.
        unetIDPlayerCapturing = 0;
        if (upPointCoroutine == null)
            upPointCoroutine = StartCoroutine(UpPoint_Coroutine());

        if (stopCapturedCoroutine != null)
        {
            StopCoroutine(stopCapturedCoroutine);
            stopCapturedCoroutine = null;
        }
    }

    /// <summary>
    /// Takeover countdown: after timeDelay seconds with no cancel, ownership passes to
    /// _teamRecapture, where 0 means team A and anything else team B.
    /// </summary>
    IEnumerator StopCaptured_Coroutine(float timeDelay, int _teamRecapture)
    {
        yield return new WaitForSeconds(timeDelay);

        teamCaptured = (_teamRecapture == 0) ? Team.TeamA : Team.TeamB;
        syncTeamCaptured = (sbyte)teamCaptured;
        // Also switches the team the scoring loop credits from the next tick.
        teamCapturing = teamCaptured;
        stopCapturedCoroutine = null;

        CallRpcCapturePoint((sbyte)teamCaptured, unetIDPlayerCapturing);
        CallRpcCaptureCompleted(syncTeamCaptured);

        // The scoring loop is restarted only if it was running, which also restarts its interval
        // from this moment.
        if (upPointCoroutine != null)
        {
            StopCoroutine(upPointCoroutine);
            unetIDPlayerCapturing = 0;
            upPointCoroutine = StartCoroutine(UpPoint_Coroutine());
        }
    }

    #region CaptureBar
    /// <summary>
    /// Server scoring loop: every timeCountUp seconds one point goes to teamCapturing, and the loop
    /// ends the match once either team reaches the limit.
    /// </summary>
    IEnumerator UpPoint_Coroutine()
    {
        var delay = new WaitForSeconds(SGConfigManager.configCapturePoint.Records[0].timeCountUp);
        while (true)
        {
            yield return delay;
            if (teamCapturing == Team.TeamA)
                pointTeamA++;
            else if (teamCapturing == Team.TeamB)
                pointTeamB++;

            // Winner is team 0 only when A is strictly ahead; a tie goes to team 1. For example A
            // = 100 and B = 40 gives winner 0 and isVictory true.
            if (pointTeamA >= GameLogic.LimitCapturePoint || pointTeamB >= GameLogic.LimitCapturePoint)
            {
                sbyte teamIDWin = (pointTeamA > pointTeamB) ? (sbyte)0 : (sbyte)1;
                bool isVictory = (teamIDWin == 0) ? true : false;
                MainGameObserver.Instance.isEndGame = true;
                MainGameObserver.Instance.RewardEndMatch(isVictory);
                MainGameObserver.Instance.CallRpcEndGame(teamIDWin);
                break;
            }
            else if(pointTeamA > 90 || pointTeamB > 90)
            {
                // Above 90 points the match is flagged as overtime, which is set repeatedly on
                // every later tick.
                if (MainGameObserver.Instance != null)
                {
                    MainGameObserver.Instance.isOverTimeGame = true;
                }
            }
        }
        // Reached only after the end-game break, so a new capture can start a fresh loop.
        upPointCoroutine = null;
    }

    public void UpdatePointTeamA(sbyte _point)
    {
        pointTeamA = _point;
		// Points are shown with a percent sign, for example 45 shows as "45%".
		ManualSingletonMono<RankingInGame>.Instance.lbCaptureTeamA.text = string.Format("{0}%", pointTeamA);
    }

    public void UpdatePointTeamB(sbyte _point)
    {
        pointTeamB = _point;
		ManualSingletonMono<RankingInGame>.Instance.lbCaptureTeamB.text = string.Format("{0}%", pointTeamB);
    }

    /// <summary>
    /// Colors the point for the local player: -1 gives grey with both boxes hidden, the local team
    /// gives cyan with the blue box and iconTeamA, and any other team gives orange with the red box
    /// and iconTeamB.
    /// </summary>
    public void SetTeamCapturedBaseColor(int teamCaptured)
    {
        if (teamCaptured == -1)
        {
            spriteRenderer.color = new Color(131.0f / 255, 131.0f / 255, 131.0f / 255);
            boxBlue.SetActive(false);
            boxRed.SetActive(false);
        }
        else
        {
            if (teamCaptured == Singleton<SGPlayersManager>.Instance.PlayerMe.Team)
            {
                spriteRenderer.color = new Color(0.0f, 213.0f / 255, 1.0f);
                boxBlue.SetActive(true);
                boxRed.SetActive(false);

				ManualSingletonMono<RankingInGame>.Instance.iconTeamA.SetActive(true);
				ManualSingletonMono<RankingInGame>.Instance.iconTeamB.SetActive(false);
            }
            else
            {
                spriteRenderer.color = new Color(255.0f / 255, 79.0f / 255, 0.0f);
                boxBlue.SetActive(false);
                boxRed.SetActive(true);

                ManualSingletonMono<RankingInGame>.Instance.iconTeamA.SetActive(false);
				ManualSingletonMono<RankingInGame>.Instance.iconTeamB.SetActive(true);
            }

            // The capture bar is moved only for an owned point; the neutral branch leaves it as it
            // was.
            ManualSingletonMono<RankingInGame>.Instance.captureBarObj.GetComponent<CustomAutoSlide>().SetTeamSide((Team)teamCaptured);
        }
    }
    #endregion

    #region RpcEvents
    /// <summary>
    /// Client-side hooks for UI, raised by the RPC bodies below with the team each RPC carries.
    /// </summary>
    public static Action<Team> OnStartCapture;
    public static Action<Team> OnTogglePauseCapture;
    public static Action<Team> OnNeutralCapture;
    public static Action<Team> OnStopCapture;
    public static Action<Team> OnCaptureCompleted;
	
    [ClientRpc]
    void RpcStartCapturePoint(sbyte teamCaptured)
    {
        if (OnStartCapture != null)
            OnStartCapture((Team)teamCaptured);
    }

    [ClientRpc]
    void RpcStopCapturePoint(sbyte teamCaptured)
    {
        if (OnStopCapture != null)
            OnStopCapture((Team)teamCaptured);
    }

    [ClientRpc]
    void RpcCaptureCompleted(sbyte teamCaptured)
    {
        if (OnCaptureCompleted != null)
            OnCaptureCompleted((Team)teamCaptured);
    }

    [ClientRpc]
    void RpcTogglePauseCapturePoint(sbyte teamCaptured)
    {
        if (OnTogglePauseCapture != null)
            OnTogglePauseCapture((Team)teamCaptured);
    }

    [ClientRpc]
    void RpcNeutralCapturePoint(sbyte teamCaptured)
    {
        if (OnNeutralCapture != null)
            OnNeutralCapture((Team)teamCaptured);
    }

    /// <summary>
    /// Recolors the point on every client and, when a player id came with it and is known locally,
    /// posts a capture notice; the nickname is marked for players on the capturing team.
    /// </summary>
    [ClientRpc]
    void RpcCapturePoint(sbyte teamCaptured, uint unetIDPlayerCaptured)
    {
        SetTeamCapturedBaseColor(teamCaptured);
        if(unetIDPlayerCaptured != 0)
        {
            if(Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(unetIDPlayerCaptured))
            {
                PlayerControllerNetwork player = Singleton<SGPlayersManager>.Instance.unetPlayers[unetIDPlayerCaptured].pNet;
                if(player != null)
                {
                    bool shouldMarkNickName = (Singleton<SGPlayersManager>.Instance.PlayerMe.Team == teamCaptured);
                    ManualSingletonMono<MainGameNotification>.Instance.AddNotificationObject(MainGameNotification.TypeNotice.CAPTURE_FLAG, player.nickName, player.charName,null, "", "", shouldMarkNickName);
                }
            }
        }
    }
    #endregion

    #region Automatic-Generation

    // The server calls these Call* senders; each RPC reaches every client's copy of the point, whose
    // Invoke* reads the arguments in the order they were written.
    private static int kRpcRpcStartCapturePoint;
    private static int kRpcRpcStopCapturePoint;
    private static int kRpcRpcTogglePauseCapturePoint;
    private static int kRpcRpcCaptureCompleted;
    private static int kRpcRpcCapturePoint;

    /// <summary>
    /// Maps each RPC's hash to its Invoke* handler so incoming messages reach the right method.
    /// </summary>
    static CaptureThePoint()
    {
        kRpcRpcStartCapturePoint = -1842708953;
        RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcStartCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStartCapturePoint));
        kRpcRpcStopCapturePoint = 145862897;
        RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcStopCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStopCapturePoint));
        kRpcRpcTogglePauseCapturePoint = 267518087;
        RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcTogglePauseCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcTogglePauseCapturePoint));
        kRpcRpcCaptureCompleted = 5974922;
        RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcCaptureCompleted, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcCaptureCompleted));
        kRpcRpcCapturePoint = -1911881137;
        RegisterRpcDelegate(typeof(CaptureThePoint), kRpcRpcCapturePoint, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcCapturePoint));
        NetworkCRC.RegisterBehaviour("CaptureThePoint", 0);
    }

    /// <summary>
    /// Each sender refuses to run without an active server, builds a message with two leading
    /// shorts, the hash, this object's netId and the arguments, and sends it on channel 0.
    /// </summary>
    public void CallRpcStartCapturePoint(sbyte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartCapturePoint called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcStartCapturePoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // The sbyte goes out as a packed uint; -1 becomes 4294967295 and casts back to -1 on the
        // reading side.
        writer.WritePackedUInt32((uint)teamCaptured);
        SendRPCInternal(writer, 0, "RpcStartCapturePoint");
    }

    public void CallRpcStopCapturePoint(sbyte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStopCapturePoint called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcStopCapturePoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)teamCaptured);
        SendRPCInternal(writer, 0, "RpcStopCapturePoint");
    }

    public void CallRpcTogglePauseCapturePoint(sbyte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTogglePauseCapturePoint called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcTogglePauseCapturePoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)teamCaptured);
        SendRPCInternal(writer, 0, "RpcTogglePauseCapturePoint");
    }

    public void CallRpcCaptureCompleted(sbyte teamCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcCaptureCompleted called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcCaptureCompleted);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)teamCaptured);
        SendRPCInternal(writer, 0, "RpcCaptureCompleted");
    }

    public void CallRpcCapturePoint(sbyte teamCaptured, uint unetIDPlayerCaptured)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcCapturePoint called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcCapturePoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)teamCaptured);
        // Second argument, read back in the same order by InvokeRpcRpcCapturePoint.
        writer.WritePackedUInt32(unetIDPlayerCaptured);
        SendRPCInternal(writer, 0, "RpcCapturePoint");
    }

    /// <summary>
    /// Each handler refuses to run without an active client, then reads the arguments in the order
    /// they were written and calls the matching Rpc method on the target object.
    /// </summary>
    protected static void InvokeRpcRpcStartCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)obj).RpcStartCapturePoint((sbyte)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcStopCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStopCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)obj).RpcStopCapturePoint((sbyte)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcTogglePauseCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTogglePauseCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)obj).RpcTogglePauseCapturePoint((sbyte)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcCaptureCompleted(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCaptureCompleted called on server.");
            return;
        }
        ((CaptureThePoint)obj).RpcCaptureCompleted((sbyte)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the team first and the player id second, matching CallRpcCapturePoint.
    /// </summary>
    protected static void InvokeRpcRpcCapturePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCapturePoint called on server.");
            return;
        }
        ((CaptureThePoint)obj).RpcCapturePoint((sbyte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    #endregion
}
