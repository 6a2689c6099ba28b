/*
 * Runs one networked match on both server and clients. Awake sorts item prefabs into static lists
 * and registers client spawn handlers for items, capture points and the arena trap. On the server,
 * Start builds the team start positions and spawns map items and mode objects. Update starts a
 * five-second countdown once enough players are ready; the countdown then starts either a match
 * clock or, in Capture the Point, a per-player count-up. The server ends the match on timeout or
 * when a custom room loses its players, reports stats through RewardEndMatch and sends RpcEndGame.
 * Each client shows the result, waits for gotCheckMatchResponse, then leaves the room and stops
 * the host.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Logging;
using Sfs2X.Util;
using Sfs2X.Protocol.Serialization;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Exceptions;
using Sfs2X.Entities.Invitation;
using Sfs2X.Requests.Buddylist;

using Pathfinding.Ionic.Zip;
using Pathfinding.Serialization.JsonFx;
using PathologicalGames;
using UniLinq;

using System;

/// <summary>
/// UNET sends this behaviour's SyncVar changes on channel 0, at most once every 0.1 seconds.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = 0.1f)]
public class MainGameObserver : NetworkBehaviour 
{
	/// <summary>
	/// Start value of countdownStartGame, also reapplied in OnStartServer. InvokeCountdownStartGame
	/// takes one off per second, so 5 reaches 0 about five seconds after isStartedGame is set.
	/// </summary>
	private const int TIME_COUNT_DOWN_START_GAME = 5;
	/// <summary>
	/// Update compares numReady against this before it starts the countdown.
	/// </summary>
	private const int NUM_PLAYER_REQUIRE_START_GAME = 2;
	public delegate void OnTimeCountdownDelegate(int timeRemaining);
	/// <summary>
	/// Raised only on the server, once per tick of InvokeTimeCountdown, with the remaining seconds
	/// after clamping.
	/// </summary>
	public event OnTimeCountdownDelegate OnTimeCountdownEvent;

	/// <summary>
	/// Static, so Awake, OnStartClient, Start, the timers and RewardEndMatch all branch on the same
	/// mode value.
	/// </summary>
	public static GameMode gameMode;
	/// <summary>
	/// The server resets this to GameLogic.GameTime when the start countdown ends. Clients
	/// overwrite it in RpcTimeCountdown, so 120 only applies until the first tick.
	/// </summary>
	[HideInInspector]public int currentTimeInGame = 120;

	[HideInInspector]public int numReady;
	/// <summary>
	/// On clients the hook CountdownStartGame runs on each change. It updates the notification and
	/// re-enables MainUI once the value reaches 0.
	/// </summary>
	[SyncVar(hook="CountdownStartGame")]public short countdownStartGame = TIME_COUNT_DOWN_START_GAME;

    /// <summary>
    /// Sync list of start transforms. Each entry goes over the wire as six floats: position x, y,
    /// z, then Euler rotation x, y, z.
    /// </summary>
    public class TeamNetworkStartPos : SyncListStruct<CustomNetworkStartPos>
    {
        public override void SerializeItem(NetworkWriter writer, CustomNetworkStartPos item)
        {
            writer.Write(item.posX);
            writer.Write(item.posY);
            writer.Write(item.posZ);
            writer.Write(item.rotX);
            writer.Write(item.rotY);
            writer.Write(item.rotZ);
        }

        /// <summary>
        /// Must read the six floats in exactly the order SerializeItem writes them; any mismatch
        /// would swap position and rotation components.
        /// </summary>
        public override CustomNetworkStartPos DeserializeItem(NetworkReader reader)
        {
            CustomNetworkStartPos item = new CustomNetworkStartPos
            {
                posX = reader.ReadSingle(),
                posY = reader.ReadSingle(),
                posZ = reader.ReadSingle(),
                rotX = reader.ReadSingle(),
                rotY = reader.ReadSingle(),
                rotZ = reader.ReadSingle()
            };
            return item;
        }
    }

    /// <summary>
    /// Filled only on the server in Start and synced to clients. "Team A" gets whichever child
    /// group the random pick chose first.
    /// </summary>
    public TeamNetworkStartPos listPosTeamA = new TeamNetworkStartPos();
    public TeamNetworkStartPos listPosTeamB = new TeamNetworkStartPos();
    /// <summary>
    /// Client spawn points used in NormalDeathMatch, filled in Awake. Index i of listSpawnPos pairs
    /// with index i of listSpawnRot.
    /// </summary>
    public List<Vector3> listSpawnPos = new List<Vector3>();
    public List<Vector3> listSpawnRot = new List<Vector3>();
    
	/// <summary>
	/// Static prefab catalogues filled in Awake. listItemWeapons holds every weapon, and the gun
	/// and bomb lists are subsets of it.
	/// </summary>
	private static List<BaseItem> listItemSupports = new List<BaseItem>();
	private static List<BaseItem> listItemWeapons = new List<BaseItem>();
	private static List<BaseItem> listGunWeapons = new List<BaseItem>();
	private static List<BaseItem> listBombWeapons = new List<BaseItem>();
	/// <summary>
	/// Scene placeholders read on the server. Each one's BaseItem describes the type, prefab name
	/// and timeSpawn for the item spawned there.
	/// </summary>
	private BaseItem[] listItemSpawnPos;
	/// <summary>
	/// Cached and reused by every WaitSpawnItem call, so each respawn waits 10 seconds.
	/// </summary>
	private WaitForSeconds delaySpawnItem = new WaitForSeconds(10f);

	public static MainGameObserver Instance{ get{ return mInstance; } }
	/// <summary>
	/// Assigned in Awake, so the most recently awakened observer wins.
	/// </summary>
	private static MainGameObserver mInstance;
	
	private Camera mainCam;
	/// <summary>
	/// Live items keyed by netId. Clients use it to billboard sprites in Update; the server uses it
	/// to look up items in DestroyItem.
	/// </summary>
	private static List<ItemSpawn> listItems = new List<ItemSpawn>();

	private SmartFox sfs;

	public float timeStart;
	[SyncVar(hook="UpdateScoreTeamA")] public ushort scoreTeamA;
	[SyncVar(hook="UpdateScoreTeamB")] public ushort scoreTeamB;

	/// <summary>
	/// Synced so that a client joining late can choose between the waiting, countdown and objective
	/// notices in OnStartClient.
	/// </summary>
	[SyncVar] private bool isStartedGame;
	[SyncVar] public bool isEndGame;
	// Set on the server once a Capture the Point score passes 90.
	[HideInInspector] public bool isOverTimeGame;

	/// <summary>
	/// Derived from the SyncVar alone: any countdown value of 0 or below counts as playing.
	/// </summary>
	public bool isPlayingGame
	{
		get
		{ 
			if(countdownStartGame > 0)
			{
                return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Set by RpcNoReward; BackToLobby_Coroutine polls it every frame before it leaves the match.
	/// </summary>
	public bool gotCheckMatchResponse { get; set; }

	/// <summary>
	/// Static so the static SpawnHandler can compare incoming asset ids against these prefabs.
	/// </summary>
	private static GameObject[] capturePoint;
	private static GameObject arenaTrap;

	private void Awake()
	{
		mInstance = this;
		mainCam = Camera.main;
        OpenCubeUI.isFromLoginScene = false;
        // Each item prefab's assetId is bound to SpawnHandler and UnSpawnHandler. Clients
        // therefore take items from the pool instead of letting UNET instantiate them.
        GameObject[] prefabItems = Resources.LoadAll<GameObject> ("Prefabs/Items/");
		for (int i = 0; i < prefabItems.Length; i++) 
		{
			NetworkHash128 assetID = prefabItems [i].GetComponent<NetworkIdentity> ().assetId;
			ClientScene.RegisterSpawnHandler (assetID, SpawnHandler, UnSpawnHandler);
		}

		// Capture point prefabs use the same handlers, but SpawnHandler instantiates them rather
		// than pooling them.
		capturePoint = Resources.LoadAll<GameObject> ("Prefabs/Online/CapturePoints/");
		for (int i = 0; i < capturePoint.Length; i++) 
		{
			NetworkHash128 assetID = capturePoint [i].GetComponent<NetworkIdentity> ().assetId;
			ClientScene.RegisterSpawnHandler (assetID, SpawnHandler, UnSpawnHandler);
		}

		arenaTrap = Resources.Load<GameObject> ("Prefabs/Online/ColosseumTrap");
		NetworkHash128 idArenatrap = arenaTrap.GetComponent<NetworkIdentity> ().assetId;
		ClientScene.RegisterSpawnHandler (idArenatrap, SpawnHandler, UnSpawnHandler);

		// The lists are static and outlive scene reloads, so they are cleared before each refill
		// to avoid duplicates.
		listItemSupports.Clear ();
		listItemWeapons.Clear ();
		listGunWeapons.Clear ();
		listBombWeapons.Clear ();

		// A Support prefab goes into listItemSupports. A Weapon goes into listItemWeapons and also
		// into the gun or bomb list that matches its weaponType.
		for (int i = 0; i < prefabItems.Length; i++) 
		{
			if (prefabItems [i].GetComponent<BaseItem> ().itemType == ItemType.Support) {
				listItemSupports.Add (prefabItems [i].GetComponent<BaseItem> ());
			} else if (prefabItems [i].GetComponent<BaseItem> ().itemType == ItemType.Weapon) {
				listItemWeapons.Add (prefabItems [i].GetComponent<BaseItem> ());
				if (prefabItems [i].GetComponent<BaseItem> ().weaponType == WeaponType.Gun) {
					listGunWeapons.Add (prefabItems [i].GetComponent<BaseItem> ());
				} else if (prefabItems [i].GetComponent<BaseItem> ().weaponType == WeaponType.Bomb) {
					listBombWeapons.Add (prefabItems [i].GetComponent<BaseItem> ());
				}
			}
		}
        // Pings only when a SmartFox connection exists: first after 60 seconds, then every 60
        // seconds.
        if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS != null) {
			sfs = OverloadSFS.Instance.SFS;
            InvokeRepeating("Ping", 60f, 60f);
        } else {
			Debug.LogWarning ("Error SFS!!!");
		}

		// Only non-headless peers in NormalDeathMatch load spawn points. The match is a
		// case-sensitive substring test on the scene name: a scene containing "desert" loads
		// Desert_SpawnPos, and anything without "colosseum" or "desert" falls back to City.
		if (!OverloadSFS.isServerHeadless && (gameMode == GameMode.NormalDeathMatch)) {
			string name = SceneManager.GetActiveScene().name;
			if(name.Contains("colosseum"))
            {
                name = "Colosseum";
            }
			else if(name.Contains("desert"))
            {
                name = "Desert";
            }
			else
            {
                name = "City";
            }

			// Instantiated only to read its child transforms, then destroyed right after the
			// positions and rotations are copied.
			GameObject playerSpawnGO = Instantiate (Resources.Load ("Prefabs/Online/PlayerSpawnPos/" + name + "_SpawnPos")) as GameObject;
			for (int i = 0; i < playerSpawnGO.transform.childCount; i++) {
				listSpawnPos.Add (playerSpawnGO.transform.GetChild (i).position);
				listSpawnRot.Add (playerSpawnGO.transform.GetChild (i).rotation.eulerAngles);
			}
            Destroy(playerSpawnGO);
		}
	}

	public override void OnStartServer()
	{
		// Puts the countdown back to its full value when the server starts, then hooks room-exit
		// events so a custom match can end early.
		base.OnStartServer ();

		countdownStartGame = TIME_COUNT_DOWN_START_GAME;

		if (OverloadSFS.Instance != null) {
			OverloadSFS.Instance.OnUserExitRoomListener += OnUserExitRoom;
		}

		timeStart = Time.time;
	}

	public override void OnStartClient()
	{
		base.OnStartClient ();

		// Team 0 picks one side layout of the ranking UI, and any other team the mirrored one.
		RankingInGame.Instance.SetTeamSideUI (Singleton<SGPlayersManager>.Instance.PlayerMe.Team == 0);
		if (gameMode == GameMode.TeamDeathMatch) 
		{
			RankingInGame.Instance.scoreTeamObj.SetActive (true);
			RankingInGame.Instance.scoreObj.SetActive (true);
			RankingInGame.Instance.countdownObj.SetActive (true);
			RankingInGame.Instance.lbScoreTeamA.text = scoreTeamA + string.Empty;
			RankingInGame.Instance.lbScoreTeamB.text = scoreTeamB + string.Empty;
		} 
		else if (gameMode == GameMode.CaptureThePoint) 
		{
			RankingInGame.Instance.scoreTeamObj.SetActive (true);
			RankingInGame.Instance.captureBarObj.SetActive (true);
			RankingInGame.Instance.countdownObj.SetActive (false);
			RankingInGame.Instance.lbCaptureTeamA.text = "0%";
			RankingInGame.Instance.lbCaptureTeamB.text = "0%";
		}

		// MainUI stays disabled until the countdown hook sees the value reach 0.
		if (!isPlayingGame) 
		{
			MainUI.Instance.enabled = false;
		}

		// Uses the synced flags at join time: not started shows the waiting notice, counting down
		// shows the remaining seconds, otherwise the objective.
		if (!isStartedGame) 
		{
			MainGameNotification.Instance.ShowWaitingPlayers ();
		} 
		else 
		{
            if (countdownStartGame > 0) 
			{
				MainGameNotification.Instance.ShowCountdownGameStart (countdownStartGame);
			} 
			else 
			{
				StartCoroutine (MainGameNotification.Instance.ShowObjective(gameMode));
			}
		}

		Singleton<SGPlayersManager>.Instance.PlayerMe.DailyQuest.OnCompleteQuest += OnCompleteQuest;
	}

	/// <summary>
	/// A client removes only its quest handler; a headless server removes only the room-exit
	/// handler.
	/// </summary>
	private void OnDestroy()
	{
        if (!OverloadSFS.isServerHeadless) {
            Singleton<SGPlayersManager>.Instance.PlayerMe.DailyQuest.OnCompleteQuest -= OnCompleteQuest;
		} else {
			// NETWORK SERVER //
			OverloadSFS.Instance.OnUserExitRoomListener -= OnUserExitRoom;
		}
	}

	private void Start () 
	{
		if (isServer) 
		{
			// rand picks which child of CustomPlayersSpawnPos becomes team A; the other child
			// becomes team B after the flip below.
			int rand = UnityEngine.Random.Range (0, 2);	// TEAM A OR TEAM B WILL SPAWN FIRST
			GameObject spawnPosObj = GameObject.Find ("CustomPlayersSpawnPos");
			if (spawnPosObj != null) 
			{
				// The server arrays hold both teams interleaved: team A at even indices and team B
				// at odd ones. With 3 points per team the length is 6, A fills 0, 2, 4 and B fills
				// 1, 3, 5.
				OverloadUnet.listServerSpawnPos = new Vector3[spawnPosObj.transform.GetChild (0).childCount + spawnPosObj.transform.GetChild (1).childCount];
				OverloadUnet.listServerSpawnRot = new Vector3[spawnPosObj.transform.GetChild (0).childCount + spawnPosObj.transform.GetChild (1).childCount];
				for (int i = 0; i < spawnPosObj.transform.GetChild (rand).childCount; i++) 
				{
					Transform t = spawnPosObj.transform.GetChild (rand).GetChild (i);
					listPosTeamA.Add (new CustomNetworkStartPos() 
					{
                        posX = t.position.x, posY = t.position.y, posZ = t.position.z,
                        rotX = t.rotation.eulerAngles.x, rotY = t.rotation.eulerAngles.y, rotZ = t.rotation.eulerAngles.z
					});
					OverloadUnet.listServerSpawnPos [i * 2] = t.position;
					OverloadUnet.listServerSpawnRot [i * 2] = t.rotation.eulerAngles;
				}
	
				rand = (rand == 0) ? 1 : 0;	// TEAM B OR TEAM A WILL SPAWN SECOND
				for (int j = 0; j < spawnPosObj.transform.GetChild (rand).childCount; j++) 
				{
					Transform t = spawnPosObj.transform.GetChild (rand).GetChild (j);
					listPosTeamB.Add (new CustomNetworkStartPos() 
					{
                        posX = t.position.x, posY = t.position.y, posZ = t.position.z,
                        rotX = t.rotation.eulerAngles.x, rotY = t.rotation.eulerAngles.y, rotZ = t.rotation.eulerAngles.z
					});
					OverloadUnet.listServerSpawnPos [j * 2 + 1] = t.position;
					OverloadUnet.listServerSpawnRot [j * 2 + 1] = t.rotation.eulerAngles;
				}
			}

			// Children of ItemRespawnPos act as spawn templates. Items are spawned only if this
			// object exists in the scene.
			GameObject itemRespawnPos = GameObject.Find ("ItemRespawnPos");
			if (itemRespawnPos != null) 
			{
				listItemSpawnPos = new BaseItem[itemRespawnPos.transform.childCount];
				for (int i = 0; i < itemRespawnPos.transform.childCount; i++) 
				{
					listItemSpawnPos [i] = itemRespawnPos.transform.GetChild (i).GetComponent<BaseItem> ();
				}

				InitSpawnItem ();
			}

			// The scene's CapturePoint object is announced to clients, who rebuild it from the
			// capturePoint prefabs in SpawnHandler.
			if (gameMode == GameMode.CaptureThePoint) 
			{
				GameObject capture = GameObject.Find ("CapturePoint");
				if (capture != null) 
				{
					NetworkServer.Spawn (capture);
				}
			}

			if (gameMode == GameMode.NormalDeathMatch) 
			{
				// The trap is spawned only on the Colosseum map in NormalDeathMatch.
				if (SFSUnetConnector.mapName == MapName.Colosseum.ToString()) 
				{
					GameObject obj = GameObject.Find ("ColosseumTrap");
					if (obj != null) 
					{
						NetworkServer.Spawn (obj);
					}
				}
			}
		}

        // Reset on every peer when a match scene starts.
        Mine.incrementMine = 0;
	}

	private void Update()
	{
		if (isServer) 
		{
			// isStartedGame is set in the same frame, so the repeating countdown is scheduled only
			// once.
			if (numReady >= NUM_PLAYER_REQUIRE_START_GAME && !isStartedGame) 
			{
				InvokeRepeating ("InvokeCountdownStartGame", 1f, 1f);
				isStartedGame = true;
			}
		} 
		else 
		{
            // Turns each item sprite to face the camera: its forward points opposite the camera's
            // forward and its up follows the camera's up.
            for (int i = 0; i < listItems.Count; i++) 
			{
				ItemSpawn item = listItems [i];
				if (item != null && item.item != null && mainCam != null) 
				{
					item.item.transform.LookAt (item.item.transform.position + mainCam.transform.rotation * Vector3.back, mainCam.transform.rotation * Vector3.up);
				}
			}

			// Drops entries whose wrapper or item is gone; Unity's null check also treats
			// destroyed objects as null.
			for (int i = 0; i < listItems.Count; i++) 
            {
				ItemSpawn item = listItems [i];
				if (item == null || item.item == null) {
					listItems.Remove (item);
				}
			}
		}
	}

	private void OnUserExitRoom(User user, Sfs2X.Entities.Room room)
	{
		// Reacts only to game rooms whose group id contains "custom", and only before the match
		// has ended.
		if (room.IsGame && room.GroupId.Contains ("custom") && !isEndGame)
		{
			bool doEndGame = false;

			// A single remaining player ends any custom match.
			doEndGame = (room.PlayerList.Count == 1);

			sbyte teamWin = 0;
			// In team rooms, players without a "team" variable are not counted. A team value of 0
			// counts as A and anything else as B.
			if (room.GroupId == "customteamcapture" || room.GroupId == "customteam") 
			{
				int remainTeamA = 0;
				int remainTeamB = 0;
				for (int i = 0; i < room.PlayerList.Count; i++) 
				{
					User remainPlayer = room.PlayerList [i];
					if (remainPlayer.ContainsVariable ("team")) 
					{
						int team = remainPlayer.GetVariable ("team").GetIntValue ();
						if (team == 0) 
						{
							remainTeamA++;
						} 
						else 
						{
							remainTeamB++;
						}
					}
				}

				// Whichever team still has players wins. With A=0 and B=2, teamWin is 1; if both
				// teams are empty, it is also 1.
				if (remainTeamA == 0 || remainTeamB == 0) 
				{
					doEndGame = true;
					teamWin = (remainTeamA <= 0) ? (sbyte)1 : (sbyte)0;
				}
			}

			if (doEndGame) 
			{
				isEndGame = true;
                // Stops every repeating invoke on this behaviour, including the countdown, the
                // clock and Ping.
                CancelInvoke();
				
				// The boolean matters only in Capture the Point; TeamDeathMatch reads the scores
				// instead.
				RewardEndMatch (teamWin == 0);

				CallRpcEndGame (teamWin);
			}
		}
	}

	/// <summary>
	/// Runs once on the server and spawns one item per template in listItemSpawnPos.
	/// </summary>
	private void InitSpawnItem()
	{
		for (int i = 0; i < listItemSpawnPos.Length; i++) {
			BaseItem item = null;

			if (listItemSpawnPos [i].itemType == ItemType.Support) {
				// An empty prefab name picks a random support. A named one takes the first support
				// whose itemNamePrefab matches, and yields null when none matches, so that
				// template is skipped.
				if (listItemSpawnPos [i].itemNamePrefab == string.Empty) {
					item = listItemSupports [UnityEngine.Random.Range (0, listItemSupports.Count)];
				} else {
					item = listItemSupports.FirstOrDefault<BaseItem> (r => r.itemNamePrefab == listItemSpawnPos [i].itemNamePrefab);
				}
			} else if (listItemSpawnPos [i].itemType == ItemType.Weapon) {
				// An unnamed weapon template is random within its gun or bomb list. A named one is
				// searched across all weapons.
				if (listItemSpawnPos [i].itemNamePrefab == string.Empty) {
					if (listItemSpawnPos [i].weaponType == WeaponType.Gun) {
						item = listGunWeapons [UnityEngine.Random.Range (0, listGunWeapons.Count)];
					} else if (listItemSpawnPos [i].weaponType == WeaponType.Bomb) {
						item = listBombWeapons [UnityEngine.Random.Range (0, listBombWeapons.Count)];
					}
				} else {
					item = listItemWeapons.FirstOrDefault<BaseItem> (r => r.itemNamePrefab == listItemSpawnPos [i].itemNamePrefab);
				}
			}

			if (item != null) {
				// Copies the template's timeSpawn onto the chosen prefab's BaseItem before it is
				// passed to SGGameObjectUtils.LoadGameObject.
				item.timeSpawn = listItemSpawnPos [i].timeSpawn;
				BaseItem itemPrefab = (BaseItem)SGGameObjectUtils.LoadGameObject (item.gameObject).GetComponent<BaseItem> ();
				if (itemPrefab != null) {
					// Uses the template's localPosition, i.e. its position relative to
					// ItemRespawnPos.
					itemPrefab.transform.position = listItemSpawnPos [i].transform.localPosition;
					itemPrefab.name = item.name;
				}
				NetworkServer.Spawn (itemPrefab.gameObject);
				// The netId is read only after NetworkServer.Spawn, which is when UNET assigns it.
				listItems.Add (new ItemSpawn (itemPrefab.GetComponent<NetworkIdentity> ().netId.Value, itemPrefab));
			}
		}
	}

	/// <summary>
	/// Client spawn delegate. It matches the incoming asset id by string against supports, then
	/// weapons, then capture points, then the trap, and returns null when nothing matches.
	/// </summary>
	private static GameObject SpawnHandler(Vector3 position, NetworkHash128 assetID)
	{
		for (int i = 0; i < listItemSupports.Count; i++) 
		{
			NetworkHash128 aId = listItemSupports[i].GetComponent<NetworkIdentity> ().assetId;
			if (aId.ToString () == assetID.ToString ()) 
			{
				// Pooled instances are re-activated with renderer, collider and first child
				// enabled, so a reused object is visible and can be picked up.
				Transform itemTmp = PathologicalGames.PoolManager.Pools [DefinedPoolName.ITEM].Spawn (listItemSupports[i].name);
				itemTmp.position = position;
				itemTmp.name = listItemSupports [i].name;
				itemTmp.gameObject.SetActive (true);
				itemTmp.GetComponent<SpriteRenderer> ().enabled = true;
				itemTmp.GetComponent<Collider> ().enabled = true;
				itemTmp.transform.GetChild (0).gameObject.SetActive (true);
				listItems.Add (new ItemSpawn (itemTmp.GetComponent<NetworkIdentity> ().netId.Value, itemTmp.GetComponent<BaseItem> ()));
				return itemTmp.gameObject;
			}
		}

		for (int i = 0; i < listItemWeapons.Count; i++) 
		{
			NetworkHash128 aId = listItemWeapons[i].GetComponent<NetworkIdentity> ().assetId;
			if (aId.ToString () == assetID.ToString ()) 
			{
				SpawnPool spawn = PathologicalGames.PoolManager.Pools [DefinedPoolName.ITEM];
				Transform itemTmp = spawn.Spawn (listItemWeapons[i].name);
				itemTmp.position = position;
				itemTmp.name = listItemWeapons [i].name;
				itemTmp.gameObject.SetActive (true);
				itemTmp.GetComponent<SpriteRenderer> ().enabled = true;
				itemTmp.GetComponent<Collider> ().enabled = true;
				itemTmp.transform.GetChild (0).gameObject.SetActive (true);
				listItems.Add (new ItemSpawn (itemTmp.GetComponent<NetworkIdentity> ().netId.Value, itemTmp.GetComponent<BaseItem> ()));
				return itemTmp.gameObject;
			}
		}

		for (int i = 0; i < capturePoint.Length; i++) 
		{
			NetworkHash128 aId = capturePoint[i].GetComponent<NetworkIdentity> ().assetId;
			if (aId.ToString () == assetID.ToString ()) 
			{
				GameObject cap = GameObject.Instantiate(capturePoint[i]);
				cap.transform.position = position;
				cap.name = capturePoint [i].name;
				return cap;
			}
		}

		if (arenaTrap != null) 
		{
			if (arenaTrap.GetComponent<NetworkIdentity> ().assetId.ToString () == assetID.ToString ()) 
			{
				GameObject cap = GameObject.Instantiate(arenaTrap);
				cap.transform.position = position;
				cap.name = arenaTrap.name;
				return cap;
			}
		}

		return null;
	}

	/// <summary>
	/// Client unspawn delegate. It removes the object from listItems by netId, destroys the trap
	/// outright, and hands every other object back to the ITEM pool.
	/// </summary>
	private static void UnSpawnHandler(GameObject _gameObject)
	{
		if (_gameObject.GetComponent<NetworkIdentity> () != null) 
		{
			ItemSpawn getItem = listItems.Find (r => r.uid == _gameObject.GetComponent<NetworkIdentity> ().netId.Value);
			if (getItem != null) {
				listItems.Remove (getItem);
			}
		}

		if (_gameObject.GetComponent<ColosseumTrapHandler> () != null) 
		{
			Destroy (_gameObject);
		} 
		else 
		{
			SpawnPool spawn = PathologicalGames.PoolManager.Pools[DefinedPoolName.ITEM];
			spawn.Despawn (_gameObject.transform);
		}
	}

	/// <summary>
	/// Waits the cached 10 seconds, then respawns at the position where the item was destroyed.
	/// </summary>
	IEnumerator WaitSpawnItem(Vector3 spawnPos, ItemType itemType, float timeDelay, string itemNamePrefab, WeaponType _weaponType) 
	{
		yield return delaySpawnItem;
        SpawnItem(spawnPos, itemType, itemNamePrefab, _weaponType);
	}

	/// <summary>
	/// Chooses a prefab like InitSpawnItem, except that a weapon is always random within its gun or
	/// bomb list, whatever its name.
	/// </summary>
	private void SpawnItem(Vector3 spawnPos, ItemType itemType, string itemNamePrefab, WeaponType _weaponType)
	{
		GameObject item = null;

		if (itemType == ItemType.Support) {
			if (itemNamePrefab == string.Empty) {
				item = listItemSupports [UnityEngine.Random.Range (0, listItemSupports.Count)].gameObject;
			} else {
				item = listItemSupports.FirstOrDefault<BaseItem> (r => r.itemNamePrefab == itemNamePrefab).gameObject;
			}
		} else if (itemType == ItemType.Weapon){
			if (_weaponType == WeaponType.Gun) {
				item = listGunWeapons [UnityEngine.Random.Range (0, listGunWeapons.Count)].gameObject;
			} else if (_weaponType == WeaponType.Bomb) {
				item = listBombWeapons [UnityEngine.Random.Range (0, listBombWeapons.Count)].gameObject;
			}
		}
			
		GameObject itemObj = Instantiate (item);
		itemObj.transform.position = spawnPos;
		NetworkServer.Spawn (itemObj);
		listItems.Add (new ItemSpawn(itemObj.GetComponent<NetworkIdentity>().netId.Value, itemObj.GetComponent<BaseItem>()));
	}

	/// <summary>
	/// Looks up the item by netId and records its position before destroying it. It then schedules
	/// a replacement of the same type, name and weapon type at that spot.
	/// </summary>
	public void DestroyItem(uint uid)
	{
		ItemSpawn item = listItems.FirstOrDefault<ItemSpawn> (r => r.uid == uid);
		if (item != null) {
			Transform itemTransform = item.item.transform;
			Vector3 respawnPos = itemTransform.position;
			NetworkServer.Destroy (itemTransform.gameObject);
			listItems.Remove (item);

			StartCoroutine (WaitSpawnItem (respawnPos, item.item.itemType, item.item.timeSpawn, item.item.itemNamePrefab, item.item.weaponType));
		}
	}

	/// <summary>
	/// One tick per second on the server. The decrement fires the client hook. On the tick that
	/// reaches 0, the server starts either the match clock, with currentTimeInGame reset to
	/// GameLogic.GameTime, or the Capture the Point count-up.
	/// </summary>
	private void InvokeCountdownStartGame()
	{
		if (NetworkServer.active && countdownStartGame > 0) 
		{
			countdownStartGame = (short)(countdownStartGame - 1);
			if (countdownStartGame <= 0) 
			{
				if (gameMode != GameMode.CaptureThePoint) {
					InvokeRepeating ("InvokeTimeCountdown", 1f, 1f);
					currentTimeInGame = GameLogic.GameTime;
				} else {
					InvokeRepeating ("InvokeTimeCountUp", 1f, 1f);
				}
			} 
		}
	}

	private void InvokeTimeCountdown()
    {
		if (NetworkServer.active) 
		{
			if (!isEndGame) 
			{
				// Clamps to the range from 0 to GameLogic.GameTime, so repeated ticks never go
				// negative.
				currentTimeInGame--;
				currentTimeInGame = Mathf.Clamp (currentTimeInGame, 0, GameLogic.GameTime);

				if (OnTimeCountdownEvent != null) {
					OnTimeCountdownEvent (currentTimeInGame);
				}

				// A player whose timeStartGame is still 0 gets the remaining time at the first
				// tick they are seen.
				foreach (KeyValuePair<uint, PlayerModel> item in Singleton<SGPlayersManager>.Instance.unetPlayers) {
					if (item.Value.pNet.timeStartGame == 0) {
                        item.Value.pNet.timeStartGame = (ushort)currentTimeInGame;
					}
				}

                CallRpcTimeCountdown(currentTimeInGame);

                // Reaching 0 only sets the flag. Rewards and the end RPC follow on the next tick
                // through the else branch.
                if (currentTimeInGame == 0)
                {
                    isEndGame = true;
                }
			} 
            else 
            {
				CancelInvoke ();

				RewardEndMatch (false);

				sbyte teamWin = 0;	// 0: TEAM_A, 1: TEAM_B, 2: DRAW
				// Maps the scores to a winner: A=3, B=5 gives 1; A=4, B=4 gives 2; A=6, B=2 gives
				// 0.
				teamWin = (scoreTeamA <= scoreTeamB) ? ((scoreTeamB <= scoreTeamA) ? (sbyte)2 : (sbyte)1) : (sbyte)0;
				CallRpcEndGame (teamWin);
			}
		}
	}

	/// <summary>
	/// Capture the Point has no clock, so each player's timeStartGame counts up once per second and
	/// stops at 10000.
	/// </summary>
	private void InvokeTimeCountUp()
	{
		if(Singleton<SGPlayersManager>.Instance != null)
		{
	        foreach (KeyValuePair<uint, PlayerModel> item in Singleton<SGPlayersManager>.Instance.unetPlayers)
		    {
				if (item.Value.pNet.timeStartGame < 10000) 
				{
					item.Value.pNet.timeStartGame++;
				}
		    }
		}
	}

	/// <summary>
	/// Sends an empty "customPingPong" extension request over the stored SmartFox connection.
	/// </summary>
	private void Ping()
	{
		if (sfs != null) 
		{
			ISFSObject data = new SFSObject ();
			ExtensionRequest request = new ExtensionRequest ("customPingPong", data);
			sfs.Send (request);
		}
	}

	// RPC
	[ClientRpc]
	void RpcTimeCountdown(int _currentTimeInGame)
	{
		currentTimeInGame = _currentTimeInGame;

		// Formats the time as m:ss; for example, 125 seconds gives minutes 2 and seconds 5, shown
		// as "2:05".
		int minutes = _currentTimeInGame / 60;
		int seconds = (_currentTimeInGame % 60);
		string strSecond = (seconds >= 10) ? seconds + string.Empty : ("0" + seconds);
        MainUI.Instance.lbTime.text = minutes + ":" + strSecond;

		// Shows the timer's parent the first time a tick arrives.
		if (!MainUI.Instance.lbTime.transform.parent.gameObject.activeSelf) {
			MainUI.Instance.lbTime.transform.parent.gameObject.SetActive (true);
		}
	}

	[ClientRpc]
	public void RpcEndGame(sbyte teamWin)
	{
		// Disables input, marks the match as ended locally, and locks the ranking menu buttons
		// before the result is shown.
		MainUI.Instance.enabled = false;

		isEndGame = true;

		RankingInGame.Instance.btnExitRanking.gameObject.SetActive (false);
		RankingInGame.Instance.btnMenuOption.interactable = false;
        RankingInGame.Instance.btnClose.gameObject.SetActive(false);
        RankingInGame.Instance.menuObj.SetActive(false);
		MainGameNotification.Instance.Clear ();

		// CANCEL INVOKE RESPAWN
		PlayerControllerNetwork.playerMeObject.CancelInvoke ("CountdownRespawn");

		// Play voice
		int idxVoice = PlayerControllerNetwork.playerMeObject.idxPlayerPrefab;
        
		if (gameMode == GameMode.TeamDeathMatch || gameMode == GameMode.CaptureThePoint) 
		{
			RankingInGame.Instance.lbMatchResult.transform.parent.gameObject.SetActive (true);

			// Team numbers line up with the result code: 0 is team A, 1 is team B, and 2 is a
			// draw.
			int teamA_Win = teamWin;	// 2: DRAW


			int myTeam = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.team;



			string carMyName = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.carName;

			// A draw is checked first, so a result of 2 never matches a team number.
			if (teamA_Win == 2) 	// DRAW
			{
				RankingInGame.Instance.lbMatchResult.text = "DRAW";
				RankingInGame.Instance.lbResultRanking.text = "DRAW";
				RankingInGame.Instance.lbMatchResult.transform.parent.GetComponent<Image> ().color = new Color (245 / 255f, 139 / 255f, 61 / 255f, 150 / 255f);
				RankingInGame.Instance.lbResultRanking.transform.parent.GetComponent<Image> ().color = new Color (245 / 255f, 139 / 255f, 61 / 255f, 1);
				RankingInGame.Instance.lbResultRanking.transform.parent.gameObject.SetActive (true);

				OverloadAnalytics.Event eventName = OverloadAnalytics.Event.END_GAME;
				OverloadAnalytics.AddCustomEvent (eventName.ToString (), OverloadAnalytics.Param.EndGame.DRAW.ToString (), carMyName);
			} 
			else if (myTeam == teamA_Win) 
			{
				RankingInGame.Instance.lbMatchResult.text = "VICTORY";
				RankingInGame.Instance.lbResultRanking.text = "VICTORY";
				RankingInGame.Instance.lbMatchResult.transform.parent.GetComponent<Image> ().color = new Color (255 / 255f, 180 / 255f, 3 / 255f, 150 / 255f);
				RankingInGame.Instance.lbResultRanking.transform.parent.GetComponent<Image> ().color = new Color (255 / 255f, 180 / 255f, 3 / 255f, 1);
				RankingInGame.Instance.lbResultRanking.transform.parent.gameObject.SetActive (true);

				AudioClip audioClip = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idxVoice)[2]]);
				CustomMusicController.instance.Play3DSFX(audioClip, PlayerControllerNetwork.playerMeObject.transform.position, 0f, true, CustomMusicController.VOLUME_SFX);	// PlayVoiceVictory

				OverloadAnalytics.Event eventName = OverloadAnalytics.Event.END_GAME;
				OverloadAnalytics.AddCustomEvent (eventName.ToString (), OverloadAnalytics.Param.EndGame.WIN.ToString (), carMyName);
			} 
			else 
			{
				RankingInGame.Instance.lbMatchResult.text = "DEFEAT";
				RankingInGame.Instance.lbResultRanking.text = "DEFEAT";
				RankingInGame.Instance.lbMatchResult.transform.parent.GetComponent<Image> ().color = new Color (255 / 255f, 26 / 255f, 0, 150 / 255f);
				RankingInGame.Instance.lbResultRanking.transform.parent.GetComponent<Image> ().color = new Color (255 / 255f, 36 / 255f, 36/ 255f, 1);
				RankingInGame.Instance.lbResultRanking.transform.parent.gameObject.SetActive (true);

				AudioClip audioClip = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idxVoice)[3]]);
				CustomMusicController.instance.Play3DSFX(audioClip, PlayerControllerNetwork.playerMeObject.transform.position, 0f, true, CustomMusicController.VOLUME_SFX);	// PlayVoiceDefeat

				OverloadAnalytics.AddCustomEvent (OverloadAnalytics.Event.END_GAME.ToString (), OverloadAnalytics.Param.EndGame.LOSE.ToString (), carMyName);
			}
		} 
		else 
		{
			// Modes without teams skip the banner and go straight to the ranking.
			RankingInGame.Instance.ShowRanking ();
		}

		// Starts the delayed return using the configured result screen time.
		StartCoroutine (BackToLobby_Coroutine(SGConfigManager.configUtility.record.timeResultMatch));
	}

	/// <summary>
	/// Unblocks the BackToLobby_Coroutine wait when the match gives no reward.
	/// </summary>
	[ClientRpc]
	public void RpcNoReward()
	{
		gotCheckMatchResponse = true;
	}

	public void UpdateScoreTeamA(ushort _score)
	{
		// A UNET SyncVar hook replaces the automatic assignment, so the hook must store the new
		// value itself.
		scoreTeamA = _score;

		// The label is updated only once the local player and its network component exist.
		if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null) 
		{
			RankingInGame.Instance.lbScoreTeamA.text = scoreTeamA + string.Empty;
		}
	}

	public void UpdateScoreTeamB(ushort _score)
	{
		scoreTeamB = _score;

		if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null) 
		{
			RankingInGame.Instance.lbScoreTeamB.text = scoreTeamB + string.Empty;
		}
	}

	/// <summary>
	/// Hook for countdownStartGame. It stores the value, shows it, and re-enables MainUI once it
	/// reaches 0 or below.
	/// </summary>
	public void CountdownStartGame(short _time)
	{
		countdownStartGame = _time;
		MainGameNotification.Instance.ShowCountdownGameStart (countdownStartGame);

		if (countdownStartGame <= 0) 
		{
			MainUI.Instance.enabled = true;
		}
	}

	/// <summary>
	/// After the delay, swaps the result banner for the ranking and waits frame by frame for
	/// gotCheckMatchResponse. It then leaves the SmartFox room, stops the host, clears the player
	/// table and resets the reconnect data.
	/// </summary>
	IEnumerator BackToLobby_Coroutine(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        RankingInGame.Instance.ShowRanking();

		RankingInGame.Instance.lbMatchResult.transform.parent.gameObject.SetActive (false);

		while (!gotCheckMatchResponse) {
			yield return null;
		}

        OverloadSFS.Instance.LeaveLastJoinedRoom();
		NetworkManager.singleton.StopHost();
		Singleton<SGPlayersManager>.Instance.unetPlayers.Clear ();
		Singleton<SGPlayersManager>.Instance.syncDataReconnect = new PlayerReconnectData();
        
        RankingInGame.Instance.btnBackToGarage.gameObject.SetActive(true);
    }

	public void RewardEndMatch(bool isTeamA_Win = false)
	{
		// NormalDeathMatch is the only mode treated as not team-based; every other mode reports
		// per-team results.
		bool isEnoughPlayers = (gameMode == GameMode.NormalDeathMatch) ? false : true;
		int teamWin = 0;

		if (!isEnoughPlayers) 
		{
			// Removes players without pNet and sorts the rest by kills, highest first, then by
			// deaths, lowest first. The first entry is later treated as the winner.
			Singleton<SGPlayersManager>.Instance.unetPlayers = Singleton<SGPlayersManager>.Instance.unetPlayers.Where (r => r.Value.pNet != null).OrderByDescending (r => r.Value.pNet.countKilled).ThenBy (r => r.Value.pNet.countDead).ToDictionary (x => x.Key, x => x.Value);	// Sort player ranking indescending
		} 
		else if (gameMode == GameMode.TeamDeathMatch) 
		{
			// Same mapping as in InvokeTimeCountdown: A higher gives 0, B higher gives 1, equal
			// gives 2.
			teamWin = (scoreTeamA <= scoreTeamB) ? ((scoreTeamA >= scoreTeamB) ? 2 : 1) : 0;	// 0: TEAM_A, 1: TEAM_B, 2: DRAW
		}
		else if(gameMode == GameMode.CaptureThePoint)
		{
			teamWin = isTeamA_Win ? 0 : 1;	// 0: TEAM_A, 1: TEAM_B, 2: DRAW
		}

		// Parallel arrays: one entry per unique user, in the order of the player dictionary.
		ISFSArray listUserId = new SFSArray ();

		ISFSArray listNumKilled = new SFSArray ();
		ISFSArray listNumDead = new SFSArray ();
		ISFSArray listMaxKillStreak = new SFSArray ();
		ISFSArray listNumAssist = new SFSArray ();
		ISFSArray listTimeInMatch = new SFSArray ();
		ISFSArray listMatchResult = new SFSArray ();
		ISFSArray listCarId = new SFSArray ();
		ISFSArray listTotalDamageInMatch = new SFSArray ();
		ISFSArray listNumDestroyCar = new SFSArray ();

		int k = 0;
		foreach (KeyValuePair<uint, PlayerModel> item in Singleton<SGPlayersManager>.Instance.unetPlayers) 
		{
			if (item.Value.pNet != null) 
            {
				// A user id already added is skipped, so that user is not reported twice.
				if (listUserId.Contains (item.Value.UserId)) {
					continue;
				}

				listUserId.AddUtfString (item.Value.UserId);
				listCarId.AddInt (item.Value.pNet.carId);

				listNumKilled.AddShort((short)item.Value.pNet.countKilled);
				listNumDead.AddShort((short)item.Value.pNet.countDead);
				listMaxKillStreak.AddShort((short)item.Value.pNet.maxKillStreak);
				listNumAssist.AddShort((short)item.Value.pNet.countAssist);

				// Converts seconds to minutes with 10 seconds added before the integer division.
				// 170 becomes 180 / 60 = 3; 45 becomes 0.
				short timeInMatch = (short)((item.Value.pNet.timeStartGame + 10) / 60);	// timeStartGame in seconds - get time play in minutes --> send to server

				// The reported minutes are kept between 0 and 10.
				short timeValid = (short)Mathf.Clamp (timeInMatch, 0, 10);
				listTimeInMatch.AddShort (timeValid);

                listTotalDamageInMatch.AddInt(item.Value.totalDamageInMatch);
				listNumDestroyCar.AddInt (item.Value.numDestroyCar);

				if (isEnoughPlayers) 
				{
					if (teamWin == 0) 	// teamA win
					{
						if (item.Value.Team == 0) 	// teamA
						{
							listMatchResult.AddByte(0);	// win
							item.Value.pNet.CallRpcWinPlayer ();
						} 
						else if (item.Value.Team == 1) 	// teamB
						{
							listMatchResult.AddByte(2);	// lose
						}
					} 
					else if (teamWin == 1) 	// teamB win
					{
						if (item.Value.Team == 0) 	// teamA
						{
							listMatchResult.AddByte(2);	// lose
						} 
						else if (item.Value.Team == 1) 	// teamB
						{
							listMatchResult.AddByte(0);	// win
							item.Value.pNet.CallRpcWinPlayer ();
						}
					} 
					else 
					{
						listMatchResult.AddByte(1);	// draw
					}
				} 
				else 
				{
					// Only the first entry of the sorted dictionary gets the win RPC in
					// NormalDeathMatch.
					if (k == 0) 
					{
						item.Value.pNet.CallRpcWinPlayer ();
					}
				}

				OverloadAnalytics.Event eventName = OverloadAnalytics.Event.END_GAME;
				OverloadAnalytics.AddCustomEvent (eventName.ToString (), OverloadAnalytics.Param.EndGame.TIME.ToString (), (int)timeInMatch);
			}
			k++;
		}

        bool isCustomMode = SFSUnetConnector.isCustomMode;

        // With nonReward set, no reward request is sent. Clients are released through RpcNoReward
        // instead.
        if (SFSUnetConnector.nonReward) {
            CallRpcNoReward();
        } else {
			OverloadSFS.Instance.SendMessageToServer (new MessageRequestRewardMatch (isEnoughPlayers, isCustomMode, listUserId, listNumKilled, listNumDead, listMaxKillStreak, listNumAssist, listTimeInMatch, listMatchResult, listCarId, listTotalDamageInMatch, listNumDestroyCar), null);
        }
    }

    /// <summary>
    /// Logs and quits the application.
    /// </summary>
    private void InvokeQuitGame()
    {
        Debug.Log("Force quit end game");
        Application.Quit();
    }

    //----------------DAILY & EVENT QUEST---------------//
    private void OnCompleteQuest(int questID)
    {
        // Forwards the completed quest id to ExpUI.
        ExpUI.QuestCompleted(questID);
    }

	#region Automatic-Generation

	// The server calls these Call* senders; each RPC reaches every client's copy of the observer, whose
	// Invoke* reads the arguments in the order they were written.
	private static int kRpcRpcTimeCountdown;
	private static int kRpcRpcEndGame;
	private static int kRpcRpcNoReward;

	/// <summary>
	/// Binds each RPC id to its static Invoke handler, so incoming messages with that id reach this
	/// type. The ids must match the ones written by the Call methods.
	/// </summary>
	static MainGameObserver()
	{
		kRpcRpcTimeCountdown = -1073528875;
		RegisterRpcDelegate(typeof(MainGameObserver), kRpcRpcTimeCountdown, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcTimeCountdown));
		kRpcRpcEndGame = 124989982;
		RegisterRpcDelegate(typeof(MainGameObserver), kRpcRpcEndGame, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcEndGame));
		kRpcRpcNoReward = -1514325057;
		RegisterRpcDelegate(typeof(MainGameObserver), kRpcRpcNoReward, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcNoReward));
		NetworkCRC.RegisterBehaviour("MainGameObserver", 0);
	}

	/// <summary>
	/// Server only. It writes the two header shorts, then the RPC id, this object's netId and the
	/// time as a packed uint, and sends on channel 0.
	/// </summary>
	public void CallRpcTimeCountdown(int _currentTimeInGame)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcTimeCountdown called on client.");
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write((short)2);
		writer.WritePackedUInt32((uint)kRpcRpcTimeCountdown);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.WritePackedUInt32((uint)_currentTimeInGame);
		SendRPCInternal(writer, 0, "RpcTimeCountdown");
	}

	/// <summary>
	/// teamWin is 0, 1 or 2, so the cast to a packed uint and back to sbyte in InvokeRpcRpcEndGame
	/// keeps its value.
	/// </summary>
	public void CallRpcEndGame(sbyte teamWin)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcEndGame called on client.");
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write((short)2);
		writer.WritePackedUInt32((uint)kRpcRpcEndGame);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.WritePackedUInt32((uint)teamWin);
		SendRPCInternal(writer, 0, "RpcEndGame");
	}

	/// <summary>
	/// Carries no arguments beyond the RPC id and netId.
	/// </summary>
	public void CallRpcNoReward()
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcNoReward called on client.");
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write((short)2);
		writer.WritePackedUInt32((uint)kRpcRpcNoReward);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		SendRPCInternal(writer, 0, "RpcNoReward");
	}

	/// <summary>
	/// Client only. It reads the packed time back in the order CallRpcTimeCountdown wrote it.
	/// </summary>
	protected static void InvokeRpcRpcTimeCountdown(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcTimeCountdown called on server.");
			return;
		}
		((MainGameObserver)obj).RpcTimeCountdown((int)reader.ReadPackedUInt32());
	}

	/// <summary>
	/// Client only. It reads the packed result back and casts it to sbyte before calling
	/// RpcEndGame.
	/// </summary>
	protected static void InvokeRpcRpcEndGame(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcEndGame called on server.");
			return;
		}
		((MainGameObserver)obj).RpcEndGame((sbyte)reader.ReadPackedUInt32());
	}

	/// <summary>
	/// Client only. There is nothing to read, so it calls RpcNoReward directly.
	/// </summary>
	protected static void InvokeRpcRpcNoReward(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcNoReward called on server.");
			return;
		}
		((MainGameObserver)obj).RpcNoReward();
	}

	#endregion
}
