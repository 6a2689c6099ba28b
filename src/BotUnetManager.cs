/*
 * Keeps the state of server-run AI bots in six parallel synced lists and turns that state into
 * local AI cars on each client. On the server, ServerSpawnBot appends one entry to every list.
 * Each frame, Update credits the killers of bots whose HP reached zero, schedules their respawn,
 * and counts down per-bot support skill cooldowns, which fire an RPC. Clients install change
 * callbacks in InitBot; those callbacks create AIController objects through ClientSpawnBot and
 * copy HP, waypoint, kill counts and death state onto them. Position i means the same bot in every
 * list, so additions and removals must touch all of them together, and the client side waits until
 * list lengths match before reading by index.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// State changes of these lists go out on channel 0, at most once every 0.1 seconds.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = 0.1f)]

public class BotUnetManager : NetworkBehaviour
{
	/// <summary>
	/// Points to the most recently awoken instance, and is null until an instance's Awake has run.
	/// </summary>
	public static BotUnetManager Instance { get { return mInstance; } }
	private static BotUnetManager mInstance;

	/// <summary>
	/// Client-side prefab cache loaded once by InitBot. A bot's carId is used as an index into it,
	/// so the order of the loaded assets decides which car each id produces.
	/// </summary>
	private GameObject[] listBotPrefab;
	private GameObject waypointsContainer;

	/// <summary>
	/// Network ids of the six lists. The static constructor assigns them before any instance
	/// exists, so Awake can pass them to InitializeBehaviour.
	/// </summary>
	private static int kListlistBotInfo;
	private static int kListlistBotTransform;
	private static int kListlistBotProperty;
	private static int kListlistBotCurHP;
	private static int kListlistBotLastHit;
	private static int kListlistBotCurWayPoint;
	private static int kRpcRpcUseSupportSkill;
	
	/// <summary>
	/// listBotInfo, listBotTransform, listBotProperty and the three lists below are parallel:
	/// position i in each describes the same bot, matched to the bot's unetID through listBotInfo.
	/// </summary>
	public ListBotPersistentData listBotInfo = new ListBotPersistentData();
	public ListBotTransform listBotTransform = new ListBotTransform();
	public ListBotProperty listBotProperty = new ListBotProperty();

	public SyncListUInt listBotCurHP = new SyncListUInt();
	public SyncListUInt listBotLastHit = new SyncListUInt();
	public SyncListInt listBotCurWayPoint = new SyncListInt();

	/// <summary>
	/// Server-only countdowns keyed by bot unetID rather than by list position, so a despawn that
	/// shifts the parallel lists leaves them unaffected.
	/// </summary>
	private List<BotCooldown> listBotCooldownSupportSkill = new List<BotCooldown>();

	/// <summary>
	/// Client-side AI cars created by ClientSpawnBot. Every callback finds a bot's car here by its
	/// id and skips a bot whose car isn't listed yet.
	/// </summary>
	public List<AIController> listBotCarController = new List<AIController>();

	void Awake()
	{
		mInstance = this;

		// Binds each synced list to this behaviour under its registered id, so its changes are
		// sent and received through this object.
		listBotInfo.InitializeBehaviour(this, kListlistBotInfo);
		listBotTransform.InitializeBehaviour(this, kListlistBotTransform);
		listBotProperty.InitializeBehaviour(this, kListlistBotProperty);
		listBotCurHP.InitializeBehaviour(this, kListlistBotCurHP);
		listBotLastHit.InitializeBehaviour(this, kListlistBotLastHit);
		listBotCurWayPoint.InitializeBehaviour(this, kListlistBotCurWayPoint);
	}

	/// <summary>
	/// Adds one bot with a random name, id, car, support skill and starting waypoint, appending to
	/// all six synced lists. Unless its id already has a cooldown entry, it also adds one starting
	/// at 0, so its support skill can trigger on the first check.
	/// </summary>
	[ServerCallback]
	public void ServerSpawnBot()
	{
		if(!NetworkServer.active)
		{
			return;
		}

		// Picks the name record that supplies the bot's nickname, built as first name followed
		// directly by last name.
		int indexGeneralSupplierName = UnityEngine.Random.Range(0, SGConfigManager.configName.Records.Count - 1);
		ConfigNameRecord record = SGConfigManager.configName.Records[indexGeneralSupplierName];

		// Random id from 1000000000 up to 1999999999. Every later lookup, cooldown and RPC finds
		// the bot by this value.
		uint botId = (uint)UnityEngine.Random.Range(1000000000, 2000000000);	//unetID of character
		// Car id 0 to 8, later used both as the prefab index and as the stats id.
		byte carId = (byte)UnityEngine.Random.Range(0, 9);
		byte level = 1;	//level	
		// Teams alternate by the current bot count: with 2 bots already listed the new one gets
		// team 0, with 3 it gets team 1.
		byte team = (byte)(listBotInfo.Count%2);	//team ID
		// Range gives 0, 1 or 2, and 1 is then folded into 0, so a new bot's support skill is 0 or
		// 2.
		byte supportId = (byte)UnityEngine.Random.Range(0, 3);	//supportskill ID
		if(supportId == 1)
		{
			supportId = 0;
		}

		listBotInfo.Add (new BotPersistentDataStructure(botId, carId, supportId, level, team, record.fristName + record.lastName));

		// Falls back to 1000 when no stats record exists for this car id.
		short maxHP = 1000;	//maxHP
		ConfigStatsRecord stats = SGConfigManager.configStats.GetStatsById(carId);
		if(stats != null)
		{
			maxHP = (short)stats.maxHP;
		}
		listBotProperty.Add(new BotPropertyStructure(maxHP));	//property: maxHP,...

		listBotCurHP.Add((uint)maxHP);	//property: currentHP
		listBotLastHit.Add(0);	//property: lastHit
		// Starting waypoint from 0 to 9, picked at random.
		listBotCurWayPoint.Add(UnityEngine.Random.Range(0, 10));	//property: currentWayPoint
		
		bool isExisted = false;
		for (int i = 0; i < listBotCooldownSupportSkill.Count; i++)
		{
			if(listBotCooldownSupportSkill[i].id == botId)
			{
				isExisted = true;
				break;
			}
		}

		if(!isExisted)
		{
			listBotCooldownSupportSkill.Add(new BotCooldown(botId, 0));
		}

		// A new bot starts at (0, -10, 0); only the respawn coroutine moves it to a spawn point.
		Vector3 spawnPos = new Vector3(0, -10, 0);
		Vector3 spawnRot = new Vector3(0, 0, 0);
		listBotTransform.Add(new BotTransformStructure(spawnPos, spawnRot, new Vector3(0, 0, 0)));	//transform
	}
	
	/// <summary>
	/// Removes the bot with this id from all six lists at the same index so they stay aligned. An
	/// unknown id changes nothing.
	/// </summary>
	public void ServerDespawnBot(uint unetID)
	{
		for (int i = 0; i < listBotInfo.Count; i++)
		{
			if(listBotInfo[i].unetID == unetID)
			{
				listBotInfo.RemoveAt(i);
				listBotTransform.RemoveAt(i);
				listBotProperty.RemoveAt(i);
				listBotLastHit.RemoveAt(i);
				listBotCurHP.RemoveAt(i);
				listBotCurWayPoint.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Runs only on the server: each frame it first finds newly dead bots, then handles support
	/// skill cooldowns.
	/// </summary>
	[ServerCallback]
	void Update()
	{
		if(!NetworkServer.active)
		{
			return;
		}

		if (isServer)
		{
			CheckBotAlive();
			CheckUseSupportSkill();
		}
	}

	/// <summary>
	/// Turns a bot whose HP reached zero into a dead bot, credits its killer and schedules its
	/// respawn three seconds later.
	/// </summary>
	void CheckBotAlive()
	{
		// If the lists differ in length, reading them at one index would mix up bots, so the whole
		// check waits for a later frame.
		if(listBotInfo.Count != listBotProperty.Count || listBotInfo.Count != listBotCurHP.Count)
		{
			return;
		}

		for (int i = 0; i < listBotProperty.Count; i++)
		{
			// isDie stops a dead bot from being counted again every frame until the respawn
			// coroutine clears it. HP is unsigned, so <= 0 means exactly 0.
			if(listBotProperty[i].isDie == false && listBotCurHP[i] <= 0)
			{
				// The entry is a struct copy, so it is changed and then written back; the write is
				// what marks the list as changed for clients.
				BotPropertyStructure tmp = listBotProperty[i];
				tmp.isDie = true;
				tmp.countDead++;
				tmp.curKillStreak = 0;
				listBotProperty[i] = tmp;

				// The killer is looked up first among players, then among bots. If the id matches
				// neither, nobody is credited, but the death and respawn still go ahead.
				uint lastHitId = listBotLastHit[i];

				if(Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(lastHitId))
				{
					PlayerControllerNetwork player = Singleton<SGPlayersManager>.Instance.unetPlayers[lastHitId].pNet;
					player.countKilled++;
					player.curKillStreak++;

					// In TeamDeathMatch a killer on team 0 scores for team A, and any other team
					// value scores for team B.
					if(MainGameObserver.gameMode == GameMode.TeamDeathMatch)
					{
						if(player.team == 0)
						{
							MainGameObserver.Instance.scoreTeamA++;
						}
						else
						{
							MainGameObserver.Instance.scoreTeamB++;
						}
					}
				
					//auto heal
					int playerPrefabId = player.idxPlayerPrefab;
					ConfigCharacterRecord character = SGConfigManager.configCharacter.GetCharByID(playerPrefabId);
					if(character != null && character.charClass.Equals("Tanker"))
					{
						// Tanker killers regain recoverHpOnKill, clamped to 0..maxHP. For example,
						// 300 HP plus 200 with maxHP 450 gives 450, which is also sent to clients
						// through the HP RPC.
						short newHP = (short)Mathf.Clamp((player.currentHP + (short)SGConfigManager.configUtility.record.recoverHpOnKill), 0, player.maxHP);
						player.currentHP = newHP;
						player.CallRpcUpdateHP(newHP);
					}
				}
				else//bot is killer
				{
					// The bot killer's counters live in its own property entry, copied and written
					// back like the victim's.
					int indexBotLastHit = GetBotIndexByUnetID(lastHitId);
					if(indexBotLastHit != -1)
					{
						BotPropertyStructure killer = listBotProperty[indexBotLastHit];
						killer.countKilled++;
						killer.curKillStreak++;
						listBotProperty[indexBotLastHit] = killer;

						if(MainGameObserver.gameMode == GameMode.TeamDeathMatch)
						{
							if(listBotInfo[indexBotLastHit].team == 0)
							{
								MainGameObserver.Instance.scoreTeamA++;
							}
							else
							{
								MainGameObserver.Instance.scoreTeamB++;
							}
						}
					}
				}

				// Index i is valid now; the coroutine keeps the bot's id and looks its index up
				// again after each wait, since a despawn in between shifts the lists.
				StartCoroutine(RespawnBot_Coroutine(i, 3));
			}
		}
	}
	
	/// <summary>
	/// Counts every cooldown down by the frame time. Once one is at or below zero, its bot's
	/// support skill is checked each frame, and if the skill is used the cooldown restarts at 20
	/// seconds.
	/// </summary>
	void CheckUseSupportSkill()
	{
		if(listBotInfo.Count != listBotCurHP.Count || listBotInfo.Count != listBotProperty.Count)
		{
			return;
		}

		for (int i = 0; i < listBotCooldownSupportSkill.Count; i++)
		{
			BotCooldown cd = listBotCooldownSupportSkill[i];
			cd.value -= Time.deltaTime;
			
			// A bot not found in listBotInfo, or whose condition isn't met, keeps its expired
			// cooldown and is checked again next frame.
			if(cd.value <= 0)
			{
				for (int j = 0; j < listBotInfo.Count; j++)
				{
					BotPersistentDataStructure botInfo = listBotInfo[j];
					if(botInfo.unetID == cd.id)
					{
						//auto use support skill
						int supportSkillId = listBotInfo[j].supportSkillId;
						bool isUseSkill = false;
						if(supportSkillId == 2)
						{
							//boost
							float curHP = (float)listBotCurHP[j] / listBotProperty[j].maxHP;
							// HP ratio as a fraction of maxHP: 350 of 1000 is 0.35, which passes
							// this 0.4 limit. 650 of 1000 (0.65) does not, though it would pass
							// the 0.7 limit of skills 0 and 3.
							if(curHP <= 0.4f)
							{
								isUseSkill = true;
							}
						}
						else if(supportSkillId == 0)
						{
							//nitro
							float curHP = (float)listBotCurHP[j] / listBotProperty[j].maxHP;
							if(curHP <= 0.7f)
							{
								isUseSkill = true;
							}
						}
						else if(supportSkillId == 3)
						{
							//regain
							float curHP = (float)listBotCurHP[j] / listBotProperty[j].maxHP;
							if(curHP <= 0.7f)
							{
								// Tracks the nearest player distance so far. The skill fires as
								// soon as any player is within 20 units of the bot's synced
								// position, and an empty player table leaves it unused.
								float min = 1000000;
								for (int k = 0; k < Singleton<SGPlayersManager>.Instance.unetPlayers.Count; k++)
								{
									Vector3 pPos = Singleton<SGPlayersManager>.Instance.unetPlayers.ElementAt(k).Value.pNet.transform.position;
									float dis = Vector3.Distance(pPos, listBotTransform[j].pos);
									min = min>dis?dis:min;
									Debug.Log(min);
									
									if(min <= 20.0f)
									{
										isUseSkill = true;
										break;
									}
								}
							}
						}

						if(isUseSkill)
						{
							//call rpc to client use skill
							CallRpcUseSupportSkill(cd.id);
							cd.value = 20;	//support skill cooldown
						}

						break;
					}
				}
			}
			// cd is a copy of the struct, so the new countdown only persists once it is stored
			// back.
			listBotCooldownSupportSkill[i] = cd;
		}
	}
	
	/// <summary>
	/// Server-side respawn: after timeDelay seconds the bot is revived at full HP on a free spawn
	/// point with isRespawn raised. 0.1 seconds later isRespawn is lowered again, so clients see a
	/// short pulse that makes them build the car again.
	/// </summary>
	IEnumerator RespawnBot_Coroutine(int idxBot, float timeDelay)
	{
		uint botUnetId = listBotInfo[idxBot].unetID;
		yield return new WaitForSeconds(timeDelay);
		idxBot = GetBotIndexByUnetID(botUnetId);
		if(idxBot == -1)
		{
			yield break;
		}
		
		BotPropertyStructure botProp = listBotProperty[idxBot];
		botProp.isDie = false;
		botProp.isRespawn = true;
		listBotProperty[idxBot] = botProp;

		listBotCurHP[idxBot] = (uint)botProp.maxHP;	//property: currentHP
		listBotLastHit[idxBot] = 0;	//property: LastHit
		listBotCurWayPoint[idxBot] = UnityEngine.Random.Range(0, 10);	//property: currentWayPoint

		BotTransformStructure botTransform = listBotTransform[idxBot];

		Vector3 spawnPos = new Vector3(0, -10, 0);
		Vector3 spawnRot = new Vector3(0, 0, 0);

		// Without configured spawn points the bot stays at (0, -10, 0). Otherwise the position and
		// rotation come from the same index of the two spawn arrays.
		if(OverloadUnet.listServerSpawnPos.Length > 0)
		{
			int spawnPointIdx = GetIndexSpawnPos();
			spawnPos = OverloadUnet.listServerSpawnPos[spawnPointIdx];
			spawnRot = OverloadUnet.listServerSpawnRot[spawnPointIdx];
		}
			
		botTransform.pos = spawnPos;
		botTransform.rot = spawnRot;
		// Zero velocity is what clients apply to the new car's Rigidbody when they build it.
		botTransform.vel = new Vector3(0, 0, 0);
		listBotTransform[idxBot] = botTransform;

		// The second wait gives clients a window to observe isRespawn as true before it is
		// cleared; the index is then resolved again, since the lists may have shifted meanwhile.
		yield return new WaitForSeconds(0.1f);

		idxBot = GetBotIndexByUnetID(botUnetId);
		if(idxBot == -1)
		{
			yield break;
		}
		botProp = listBotProperty[idxBot];
		botProp.isRespawn = false;
		listBotProperty[idxBot] = botProp;
	}

	/// <summary>
	/// Returns the first spawn point with no player and no bot within 25 units, checking players
	/// first. When every point is occupied it falls back to index 0, so callers must make sure the
	/// spawn list is not empty.
	/// </summary>
	int GetIndexSpawnPos()
	{
		for (int i = 0; i < OverloadUnet.listServerSpawnPos.Length; i++)
		{
			Vector3 spawnPos = OverloadUnet.listServerSpawnPos[i];

			bool isEmptySpawn = true;
			foreach (KeyValuePair<uint, PlayerModel> p in Singleton<SGPlayersManager>.Instance.unetPlayers)
			{
				if(Vector3.Distance(p.Value.pNet.transform.position, spawnPos) <= 25.0f)
				{
					isEmptySpawn = false;
					break;
				}
			}

			if(isEmptySpawn)
			{
				for (int j = 0; j < listBotTransform.Count; j++)
				{
					if(Vector3.Distance(listBotTransform[j].pos, spawnPos) <= 25.0f)
					{
						isEmptySpawn = false;
						break;
					}
				}
			}
			
			if(isEmptySpawn)
			{
				return i;
			}
		}

		return 0;
	}

	#region rpc_function
	/// <summary>
	/// Runs on clients: finds the local car for this bot id and triggers its support skill. It
	/// ignores bots that have no car yet or whose car is dead.
	/// </summary>
	[ClientRpc]
	public void RpcUseSupportSkill(uint botId)
	{
		AIController ai = listBotCarController.Find(r => r.id == botId);
		if(ai != null && !ai.carProps.IsDie)
		{
			ai.carAI.UseSupportSkill();
		}
	}
	#endregion

	#region client_spawn_bot
	/// <summary>
	/// Client entry point: loads the bot prefabs and the waypoint container once, installs the list
	/// change callbacks, then creates cars for listed bots that have none. Callbacks are set before
	/// the loop, so changes arriving afterwards are handled as well.
	/// </summary>
	public void InitBot()
	{
		if(listBotPrefab == null)
		{
			listBotPrefab = Resources.LoadAll<GameObject>("Prefabs/Offline/AI");
		}
		
		if(waypointsContainer == null)
		{
			waypointsContainer = GameObject.FindGameObjectWithTag("WayPoint");
			if(waypointsContainer == null)
			{
				Debug.LogWarning("WayPoint not found!!!");
			}
		}

		this.listBotInfo.Callback = OnListBotDataChanged;
		this.listBotTransform.Callback = OnListBotTransformChanged;
		this.listBotProperty.Callback = OnListBotPropertyChanged;
		this.listBotLastHit.Callback = OnListSyncLastHitChanged;
		this.listBotCurHP.Callback = OnListSyncCurHPChanged;
		this.listBotCurWayPoint.Callback = OnListSyncCurWayPointChanged;

		for (int i = 0; i < listBotInfo.Count; i++)
		{
			AIController bot = listBotCarController.Find(r => r.id == listBotInfo[i].unetID);
			if(bot != null)
			{
				continue;
			}
			
			StartCoroutine(ClientSpawnBot(i));
		}
	}
	
	#region client_sync_data
	/// <summary>
	/// Any change to listBotInfo, whatever the operation, starts the spawn check for that index;
	/// SpawnBot_Coroutine decides whether a car is actually needed.
	/// </summary>
	void OnListBotDataChanged(SyncListStruct<BotPersistentDataStructure>.Operation op, int index)
	{
		StartCoroutine(SpawnBot_Coroutine(index));
	}
	
	void OnListBotTransformChanged(SyncListStruct<BotTransformStructure>.Operation op, int index)
	{
		
	}
	
	/// <summary>
	/// Mirrors a property change onto the bot's car. A newly dead bot gets its killer id and OnDie
	/// unless its car is already dead; a living one gets its counters, and maxKillStreak keeps the
	/// highest streak seen. A raised isRespawn starts a new car after 0.5 seconds, even when no car
	/// was found.
	/// </summary>
	void OnListBotPropertyChanged(SyncListStruct<BotPropertyStructure>.Operation op, int index)
	{
		AIController bot = listBotCarController.Find(r => r.id == listBotInfo[index].unetID);
		if(bot != null)
		{
			BotPropertyStructure botProp = listBotProperty[index];

			if(botProp.isDie)
			{
				if(!bot.carProps.IsDie)
				{
					bot.killerId = listBotLastHit[index];
					bot.OnDie();
				}
			}
			else
			{
				bot.countKill = this.listBotProperty[index].countKilled;
				bot.countDead = this.listBotProperty[index].countDead;
				bot.countAssist = this.listBotProperty[index].countAssist;
				bot.curKillStreak = this.listBotProperty[index].curKillStreak;
				if(bot.maxKillStreak < bot.curKillStreak)
				{
					bot.maxKillStreak = bot.curKillStreak;
				}
			}
		}

		if(listBotProperty[index].isRespawn)
		{
			StartCoroutine(ClientSpawnBot(index, 0.5f));
		}
	}
	
	void OnListSyncLastHitChanged(SyncListUInt.Operation op, int index)
	{
		// The length check keeps index valid for listBotInfo, since the two lists sync separately
		// and can briefly differ in length.
		if(listBotInfo.Count == listBotLastHit.Count)
		{
			AIController bot = listBotCarController.Find(r => r.id == listBotInfo[index].unetID);
			if(bot != null)
			{
				bot.lastHitId = listBotLastHit[index];
			}
		}
	}
	
	void OnListSyncCurHPChanged(SyncListUInt.Operation op, int index)
	{
		if(listBotInfo.Count == listBotCurHP.Count)
		{
			AIController bot = listBotCarController.Find(r => r.id == listBotInfo[index].unetID);
			if(bot != null)
			{
				bot.CurrentHP = (short)listBotCurHP[index];
			}
		}
	}
	
	void OnListSyncCurWayPointChanged(SyncListInt.Operation op, int index)
	{
		if(listBotInfo.Count == listBotCurWayPoint.Count)
		{
			AIController bot = listBotCarController.Find(r => r.id == listBotInfo[index].unetID);
			if(bot != null)
			{
				bot.carAI.currentWaypoint = listBotCurWayPoint[index];
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Waits frame by frame until the info, transform and property lists have the same length,
	/// because each list syncs on its own and ClientSpawnBot reads all of them at one index. It
	/// then skips indices that no longer exist and bots that already have a car.
	/// </summary>
	IEnumerator SpawnBot_Coroutine(int index)
	{
		while(listBotInfo.Count != listBotTransform.Count || listBotInfo.Count != listBotProperty.Count)
		{
			yield return null;
		}

		if(index >= listBotInfo.Count)
		{
			yield break;
		}
		
		AIController bot = listBotCarController.Find(r => r.id == listBotInfo[index].unetID);
		if(bot != null)
		{
			yield break;
		}

		StartCoroutine(ClientSpawnBot(index));
	}
	
	/// <summary>
	/// Builds the local car for list entry index after an optional delay. It instantiates the
	/// prefab picked by carId; copies identity, team tag, synced transform, waypoint and counters
	/// onto it; sets its support skill and gun; and registers it in listBotCarController. index is
	/// read only after the delay, so it must still point at the same bot by then.
	/// </summary>
	IEnumerator ClientSpawnBot(int index, float timeDelay = 0.0f)
	{
		if(timeDelay > 0)
		{
			yield return new WaitForSeconds(timeDelay);
		}

		BotPersistentDataStructure botData = listBotInfo[index];

		AIController bot = SGGameObjectUtils.LoadGameObject(listBotPrefab[botData.carId]).
			GetComponent<AIController>();
		// A prefab named Car_AI is looked up in the stats config as Car. Without a match, carID
		// keeps the prefab's value.
		string carName = listBotPrefab[botData.carId].name.Replace("_AI", string.Empty);
		ConfigStatsRecord conf = SGConfigManager.configStats.GetStatsByName(carName);
		if(conf != null)
		{
			bot.carID = conf.id;
		}
			
		bot.id = botData.unetID;
		bot.nickName = botData.nickName;
		bot.team = botData.team;
		bot.level = botData.level;

		// Tags are relative to the local player: the same team gets Ally, any other team Enemy. In
		// SoloDeathMatch, or before the local player's network object exists, the prefab's tag is
		// kept.
		if(MainGameObserver.gameMode != GameMode.SoloDeathMatch
			&& Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
		{
			if(botData.team == Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.team)
			{
				bot.gameObject.tag = "Ally";
			}
			else
			{
				bot.gameObject.tag = "Enemy";
			}
		}
		
		bot.transform.position = listBotTransform[index].pos;
		// Rotation is stored in the list as Euler angles and converted to a quaternion here.
		bot.transform.rotation = Quaternion.Euler(listBotTransform[index].rot);
		bot.GetComponent<Rigidbody>().velocity = listBotTransform[index].vel;
		
		CarAI enemyAI = bot.GetComponent<CarAI>();
		enemyAI.currentWaypoint = listBotCurWayPoint[index];

		enemyAI.canUseSpecialSkill = true;
		enemyAI.canUseSupportSkill = true;

		CarProperties botCarProp = bot.GetComponent<CarProperties>();
		bot.carProps = botCarProp;

		bot.countKill = listBotProperty[index].countKilled;
		bot.countDead = listBotProperty[index].countDead;
		bot.countAssist = listBotProperty[index].countAssist;
		bot.curKillStreak = listBotProperty[index].curKillStreak;

		bot.carProps.skillManager.SetSupportSkillByID(listBotInfo[index].supportSkillId, bot.gameObject);
		bot.SetGunID(botData.unetID);
		
		listBotCarController.Add(bot);
	}

	/// <summary>
	/// Linear search by unetID. It returns -1 when the id is absent, which callers treat as the bot
	/// being gone.
	/// </summary>
	public int GetBotIndexByUnetID(uint unetId)
	{
		for (int i = 0; i < listBotInfo.Count; i++)
		{
			if(listBotInfo[i].unetID == unetId)
			{
				return i;
			}
		}

		return -1;
	}
	#endregion

	void UNetVersion()
	{
	}
	
	/// <summary>
	/// Receives a change message for listBotInfo and applies it to this instance's list, or logs an
	/// error and ignores it if no client is active. The five handlers below do the same for the
	/// other lists.
	/// </summary>
	protected static void InvokeSyncListlistBotInfo(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList listBotInfo called on server.");
			return;
		}
		((BotUnetManager)obj).listBotInfo.HandleMsg(reader);
	}
	
	protected static void InvokeSyncListlistBotTransform(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList listBotTransform called on server.");
			return;
		}
		((BotUnetManager)obj).listBotTransform.HandleMsg(reader);
	}
	
	protected static void InvokeSyncListlistBotProperty(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList listBotProperty called on server.");
			return;
		}
		((BotUnetManager)obj).listBotProperty.HandleMsg(reader);
	}
	
	protected static void InvokeSyncListlistBotCurHP(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList listBotCurHP called on server.");
			return;
		}
		((BotUnetManager)obj).listBotCurHP.HandleMsg(reader);
	}
	
	protected static void InvokeSyncListlistBotLastHit(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList listBotLastHit called on server.");
			return;
		}
		((BotUnetManager)obj).listBotLastHit.HandleMsg(reader);
	}
	
	protected static void InvokeSyncListlistBotCurWayPoint(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList listBotCurWayPoint called on server.");
			return;
		}
		((BotUnetManager)obj).listBotCurWayPoint.HandleMsg(reader);
	}
	
	/// <summary>
	/// Runs before any instance is created: assigns the ids that tie the RPC and each synced list
	/// to its handler, then registers them for this type. Receivers find the handler by the id sent
	/// with each message, so both sides must use the same ids.
	/// </summary>
	static BotUnetManager()
	{
		kRpcRpcUseSupportSkill = -176893995;
		RegisterRpcDelegate(typeof(BotUnetManager), kRpcRpcUseSupportSkill, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUseSupportSkill));

		kListlistBotInfo = 1906450039;
		RegisterSyncListDelegate(typeof(BotUnetManager), kListlistBotInfo, InvokeSyncListlistBotInfo);
		kListlistBotTransform = 987195203;
		RegisterSyncListDelegate(typeof(BotUnetManager), kListlistBotTransform, InvokeSyncListlistBotTransform);
		kListlistBotProperty = 944409374;
		RegisterSyncListDelegate(typeof(BotUnetManager), kListlistBotProperty, InvokeSyncListlistBotProperty);
		kListlistBotCurHP = -1034913121;
		RegisterSyncListDelegate(typeof(BotUnetManager), kListlistBotCurHP, InvokeSyncListlistBotCurHP);
		kListlistBotLastHit = 708148916;
		RegisterSyncListDelegate(typeof(BotUnetManager), kListlistBotLastHit, InvokeSyncListlistBotLastHit);
		kListlistBotCurWayPoint = -971169704;
		RegisterSyncListDelegate(typeof(BotUnetManager), kListlistBotCurWayPoint, InvokeSyncListlistBotCurWayPoint);
		NetworkCRC.RegisterBehaviour("BotUnetManager", 0);
	}

	#region rpc_send

	/// <summary>
	/// Server-only sender: writes the message type, the RPC id, this object's netId and the packed
	/// bot id, then sends it to clients on channel 0.
	/// </summary>
	public void CallRpcUseSupportSkill(uint botId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("RPC Function RpcUseSupportSkill called on client.");
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write(MsgType.Rpc);
		writer.WritePackedUInt32((uint)kRpcRpcUseSupportSkill);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.WritePackedUInt32(botId);
		SendRPCInternal(writer, 0, "RpcUseSupportSkill");
	}
	#endregion

	#region rpc_receive

	/// <summary>
	/// Reads back the packed bot id written by CallRpcUseSupportSkill and runs the RPC body with
	/// it.
	/// </summary>
	protected static void InvokeRpcRpcUseSupportSkill(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("RPC RpcUseSupportSkill called on server.");
			return;
		}
		((BotUnetManager)obj).RpcUseSupportSkill(reader.ReadPackedUInt32());
	}

	#endregion

	/// <summary>
	/// With forceAll, all six lists are written in a fixed order. Otherwise the dirty-bit mask is
	/// written once, before the first dirty list, followed by each dirty list in bit order: 1 info,
	/// 2 transform, 4 property, 8 HP, 16 last hit, 32 waypoint. A mask of 10 writes the mask, then
	/// transform, then HP. With nothing dirty, the mask is still written and false is returned.
	/// </summary>
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		if (forceAll)
		{
			Unity.GeneratedNetworkCode._WriteStructListBotPersistentData_BotUnetManager(writer, listBotInfo);
			Unity.GeneratedNetworkCode._WriteStructListBotTransform_BotUnetManager(writer, listBotTransform);
			Unity.GeneratedNetworkCode._WriteStructListBotProperty_BotUnetManager(writer, listBotProperty);
			SyncListUInt.WriteInstance(writer, listBotCurHP);
			SyncListUInt.WriteInstance(writer, listBotLastHit);
			SyncListInt.WriteInstance(writer, listBotCurWayPoint);
			return true;
		}
		bool flag = false;
		if ((syncVarDirtyBits & 1u) != 0u)
		{
			if (!flag)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				flag = true;
			}
			Unity.GeneratedNetworkCode._WriteStructListBotPersistentData_BotUnetManager(writer, listBotInfo);
		}
		if ((syncVarDirtyBits & 2u) != 0u)
		{
			if (!flag)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				flag = true;
			}
			Unity.GeneratedNetworkCode._WriteStructListBotTransform_BotUnetManager(writer, listBotTransform);
		}
		if ((syncVarDirtyBits & 4u) != 0u)
		{
			if (!flag)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				flag = true;
			}
			Unity.GeneratedNetworkCode._WriteStructListBotProperty_BotUnetManager(writer, listBotProperty);
		}
		if ((syncVarDirtyBits & 8u) != 0u)
		{
			if (!flag)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				flag = true;
			}
			SyncListUInt.WriteInstance(writer, listBotCurHP);
		}
		if ((syncVarDirtyBits & 16u) != 0u)
		{
			if (!flag)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				flag = true;
			}
			SyncListUInt.WriteInstance(writer, listBotLastHit);
		}
		if ((syncVarDirtyBits & 32u) != 0u)
		{
			if (!flag)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				flag = true;
			}
			SyncListInt.WriteInstance(writer, listBotCurWayPoint);
		}
		if (!flag)
		{
			writer.WritePackedUInt32(syncVarDirtyBits);
		}
		return flag;
	}

	/// <summary>
	/// Mirror of OnSerialize: the lists must be read in exactly the order and under the same bits
	/// they were written with, or every later value is misread.
	/// </summary>
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		if (initialState)
		{
			Unity.GeneratedNetworkCode._ReadStructListBotPersistentData_BotUnetManager(reader, listBotInfo);
			Unity.GeneratedNetworkCode._ReadStructListBotTransform_BotUnetManager(reader, listBotTransform);
			Unity.GeneratedNetworkCode._ReadStructListBotProperty_BotUnetManager(reader, listBotProperty);
			SyncListUInt.ReadReference(reader, listBotCurHP);
			SyncListUInt.ReadReference(reader, listBotLastHit);
			SyncListInt.ReadReference(reader, listBotCurWayPoint);
			return;
		}
		int num = (int)reader.ReadPackedUInt32();
		if ((num & 1) != 0)
		{
			Unity.GeneratedNetworkCode._ReadStructListBotPersistentData_BotUnetManager(reader, listBotInfo);
		}
		if ((num & 2) != 0)
		{
			Unity.GeneratedNetworkCode._ReadStructListBotTransform_BotUnetManager(reader, listBotTransform);
		}
		if ((num & 4) != 0)
		{
			Unity.GeneratedNetworkCode._ReadStructListBotProperty_BotUnetManager(reader, listBotProperty);
		}
		if ((num & 8) != 0)
		{
			SyncListUInt.ReadReference(reader, listBotCurHP);
		}
		if ((num & 16) != 0)
		{
			SyncListUInt.ReadReference(reader, listBotLastHit);
		}
		if ((num & 32) != 0)
		{
			SyncListInt.ReadReference(reader, listBotCurWayPoint);
		}
	}

	#region type_define

	/// <summary>
	/// Fields go on the wire in a fixed order, with the byte fields packed as uint; DeserializeItem
	/// must read them back in the same order and narrow them to byte.
	/// </summary>
	public class ListBotPersistentData : SyncListStruct<BotPersistentDataStructure>
	{
		public override void SerializeItem(NetworkWriter writer, BotPersistentDataStructure item)
		{
			writer.WritePackedUInt32(item.unetID);
			writer.WritePackedUInt32(item.carId);
			writer.WritePackedUInt32(item.supportSkillId);
			writer.WritePackedUInt32(item.level);
			writer.WritePackedUInt32(item.team);
			writer.Write(item.nickName);
		}
		
		public override BotPersistentDataStructure DeserializeItem (NetworkReader reader)
		{
			BotPersistentDataStructure item = new BotPersistentDataStructure();
			
			item.unetID = reader.ReadPackedUInt32();
			item.carId = (byte)reader.ReadPackedUInt32();
			item.supportSkillId = (byte)reader.ReadPackedUInt32();
			item.level = (byte)reader.ReadPackedUInt32();
			item.team = (byte)reader.ReadPackedUInt32();
			item.nickName = reader.ReadString();
			return item;
		}
	};
	
	public class ListBotTransform : SyncListStruct<BotTransformStructure>
	{
		public override void SerializeItem(NetworkWriter writer, BotTransformStructure item)
		{
			writer.Write(item.pos);
			writer.Write(item.rot);
			writer.Write(item.vel);
		}
		
		public override BotTransformStructure DeserializeItem (NetworkReader reader)
		{
			BotTransformStructure item = new BotTransformStructure();
			
			item.pos = reader.ReadVector3();
			item.rot = reader.ReadVector3();
			item.vel = reader.ReadVector3();
			return item;
		}
	};
	
	/// <summary>
	/// maxHP is sent through uint and read back as short, the counters are narrowed to byte on
	/// read, and the two flags follow as booleans.
	/// </summary>
	public class ListBotProperty : SyncListStruct<BotPropertyStructure>
	{
		public override void SerializeItem(NetworkWriter writer, BotPropertyStructure item)
		{
			writer.WritePackedUInt32((uint)item.maxHP);
			writer.WritePackedUInt32(item.countKilled);
			writer.WritePackedUInt32(item.countDead);
			writer.WritePackedUInt32(item.countAssist);
			writer.WritePackedUInt32(item.curKillStreak);
			writer.Write(item.isDie);
			writer.Write(item.isRespawn);
		}
		
		public override BotPropertyStructure DeserializeItem (NetworkReader reader)
		{
			BotPropertyStructure item = new BotPropertyStructure();
			
			item.maxHP = (short)reader.ReadPackedUInt32();
			item.countKilled = (byte)reader.ReadPackedUInt32();
			item.countDead = (byte)reader.ReadPackedUInt32();
			item.countAssist = (byte)reader.ReadPackedUInt32();
			item.curKillStreak = (byte)reader.ReadPackedUInt32();
			item.isDie = reader.ReadBoolean();
			item.isRespawn = reader.ReadBoolean();
			return item;
		}
	};

	/// <summary>
	/// Seconds left before a bot's support skill may be checked again, keyed by the bot's unetID.
	/// </summary>
	struct BotCooldown
	{
		public BotCooldown(uint _id, float _value)
		{
			id = _id;
			value = _value;
		}
		public uint id;
		public float value;
	};
	#endregion

}
