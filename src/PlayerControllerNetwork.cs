/*
 * Drives one networked player car on the server, the owning client and remote clients. Awake
 * builds the skill and status managers and finds the aim reticle. OnStartLocalPlayer sets up the
 * owner's camera, HUD, spawn pose, skills and repeating network sends. The Start coroutine hides
 * the car until a non-zero unetId arrives, then shows it, registers it with SGPlayersManager and
 * tags remote cars Ally or Enemy. HP and guard go through properties that write the synced value
 * and update the HUD or the overhead bar. For the local player, Start relies on
 * mainCamSmoothFollow, which only OnStartLocalPlayer assigns.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using SUPERCharacter;
using TMPro;
using DG.Tweening;
using Sfs2X.Entities;

[NetworkSettings(channel = 0, sendInterval = 0.05f)]
public partial class PlayerControllerNetwork : BaseControllerNetwork
{
	#region Singleton
	/// <summary>
	/// Assigned in OnStartLocalPlayer, so it holds the most recently started local player on this
	/// client and stays null on the server and on clients without a local car.
	/// </summary>
	public static PlayerControllerNetwork playerMeObject;
	#endregion

	#region References to other GameObjects
	[HideInInspector]
	public Animator lockTarget;
	/// <summary>
	/// Found as the "AimTarget" child in Awake. Its first grandchild supplies lockTarget, and its
	/// starting local position and scale are kept in originAimPos and originAimScale.
	/// </summary>
	private Transform aimTarget;
	private SpriteRenderer aimTargetSprite;
	private Transform killerTrans;
	private SmoothFollow mainCamSmoothFollow;
	#endregion

	#region Properties
	/// <summary>
	/// Used as both the initial delay and the repeat interval for SendHitDamage, so the owner
	/// reports hits every 0.05 seconds.
	/// </summary>
	private float timeHitDamageSendToServer = 0.05f;
	private BaseSkill activeSkill;
	public BaseSkill ActiveSkill
	{
		get { return activeSkill; }
		set { activeSkill = value; }
	}
	public string carName { get; set; }
	public string charName { get; set; }
	public bool isAdmin { get; set; }
	private Vector3 originAimPos;
	private Vector3 originAimScale;
	/// <summary>
	/// A short, so large accumulated values wrap around instead of growing past its range.
	/// </summary>
	private short totalDamage;
	public short TotalDamage
	{
		get { return totalDamage; }
		set { totalDamage = value; }
	}
	private uint lastHitNetId;
	public uint LastHitNetId
	{
		get { return lastHitNetId; }
		set { lastHitNetId = value; }
	}
	/// <summary>
	/// Set to false in Awake; nothing in this file sets it back to true.
	/// </summary>
	private bool canTakeDamage;
	public short CurrentHP
	{
		get
		{
			return currentHP;
		}
		set
		{
			// A dead car always ends at 0 HP, whatever value was assigned.
			if (carProps.IsDie)
				value = 0;

			NetworkcurrentHP = value;
			// Clamps after writing, so the stored HP ends in [0, maxHP]. For example, assigning
			// 150 with maxHP 100 stores 100, and assigning -20 stores 0.
			NetworkcurrentHP = (short)Mathf.Clamp(currentHP, 0, maxHP);

			// Computed after clamping, so it lies in [0, 1] as long as maxHP is positive.
			float percentHp = (float)currentHP / (float)maxHP;
			if (isLocalPlayer)
			{
				// The owner sees HP on its own HUD. Every other copy updates the health bar above
				// the car and, for allies, the teammate panel.
				ManualSingletonMono<PlayerInfoUI>.Instance.SetHP(currentHP, maxHP);
			}
			else
			{
				if (carProps.healthBarTrans != null)
				{
					carProps.healthBarImage.fillAmount = percentHp;
					if (MainGameObserver.gameMode == GameMode.DeathMatch)
					{
						// In DeathMatch, red is 1 - 0.75 × percent and green is percent. Full HP
						// gives (0.25, 1, 0), half HP gives (0.625, 0.5, 0), and zero HP gives
						// pure red.
						carProps.healthBarImage.color = new Color(Mathf.Clamp(1.0f - percentHp * 0.75f, 0, 1), percentHp, 0);
					}
				}
				if (CompareTag("Ally"))
				{
					ManualSingletonMono<PlayerInfoUI>.Instance.SetTeammateHP(unetId, percentHp);
				}
			}

			// Raised on every copy after the clamp, so listeners always receive the final stored
			// HP.
			carEvent.InvokeUpdateHPEvent(currentHP, maxHP);
		}
	}
	public short Guard
	{
		get
		{
			return guard;
		}
		set
		{
			// The HUD value is refreshed only on a pure client that owns the car. The shield
			// toggle below runs on every copy.
			Networkguard = value;
			if (!isServer && ManualSingletonMono<PlayerInfoUI>.Instance != null && isLocalPlayer)
			{
				ManualSingletonMono<PlayerInfoUI>.Instance.SetGuard(guard);
			}

			if (guard <= 0)
			{
				carProps.shield.SetActive(false);
				if (isLocalPlayer)
				{
					// Only the owner tells the server the guard is gone. Other copies just hide
					// the shield locally.
					CallCmdUpdateGuard(false);
				}
			}
			else
			{
				carProps.shield.SetActive(true);
			}
		}
	}
	[Header("SyncVar")]
	[SyncVar]
	public string userID;
	[SyncVar]
	public ushort level;
	[SyncVar]
	public string nickName;
	[SyncVar]
	public ushort idSkillSupport;
	[SyncVar]
	public int skinId;
	[SyncVar]
	public int carId;
	[SyncVar]
	public short idxPlayerPrefab = -1;
	[SyncVar]
	public uint targetId;
	[SyncVar]
	public string strSkills;
	[SyncVar]
	public string strCarChips;
	[SyncVar]
	public byte stamina;

	//--------------------//
	[SyncVar]
	public short reconnectMaxHP;
	[SyncVar]
	public short reconnectCurrentHP;
	/// <summary>
	/// A non-zero value marks a reconnect. OnStartLocalPlayer places the car here and then resets
	/// this field and reconnectRot to zero, so the next start spawns normally.
	/// </summary>
	[SyncVar]
	public Vector3 reconnectPos;
	[SyncVar]
	public Vector3 reconnectRot;

	[SyncVar]
	public bool isRespawing;
	
	[SyncVar]
	public float timeElapsedFromServer;

	//--------------------//
	[SyncVar(hook = "HookCountKilled")]
	public ushort countKilled;
	[SyncVar(hook = "HookCountDead")]
	public ushort countDead;
	[SyncVar(hook = "HookCountAssist")]
	public ushort countAssist;

	//--------------------//
	[SyncVar(hook = "HookMaxKillStreak")]
	public ushort maxKillStreak;
	/// <summary>
	/// Not synced, unlike maxKillStreak, so each copy keeps its own value.
	/// </summary>
	[HideInInspector]
	public ushort curKillStreak;
	[HideInInspector]
	public ushort timeStartGame;
	[HideInInspector]
	public bool idleState;

	[HideInInspector]
	public List<UnityEngine.UI.Image> listSlotItemUI = new List<UnityEngine.UI.Image>();
	[HideInInspector]
	public List<UnityEngine.UI.Image> listSlotGrenadeUI = new List<UnityEngine.UI.Image>();

	private float curTimeHeartBeat = 0f;
	private float heartBeatTimeout = 3f;
	#endregion

	/// <summary>
	/// Bound to this behaviour and kListsyncWeaponsItem in Awake, before any network start callback
	/// runs.
	/// </summary>
	public PlayerControllerNetwork.SyncWeapons syncWeaponsItem = new PlayerControllerNetwork.SyncWeapons();

	protected override void Awake()
	{
		base.Awake();

		// Damage is blocked from the moment the object wakes.
		canTakeDamage = false;

		// Each car gets its own SkillManager instance. The passive skill is added here, and
		// support skills are added later in OnStartLocalPlayer.
		carProps.skillManager = ScriptableObject.CreateInstance<SkillManager>();
		carProps.skillManager.AddPassiveSkillByID((int)carProps.typePassiveSkill, gameObject);

		carProps.statusEffectManager = ScriptableObject.CreateInstance<StatusEffectManager>();

		aimTarget = trans.FindChild("AimTarget");
		aimTargetSprite = aimTarget.GetComponent<SpriteRenderer>();
		// Expects AimTarget to have a child with its own child that carries an Animator; if that
		// hierarchy is absent, Awake throws here.
		lockTarget = aimTarget.GetChild(0).GetChild(0).GetComponent<Animator>();
		originAimPos = aimTarget.localPosition;
		originAimScale = aimTarget.localScale;

		carProps.shield.SetActive(true);
		// The spawn shield shows for three seconds on every copy. OnStartLocalPlayer hides it
		// right away on the owner and then sets Guard to 500 on a fresh spawn, which shows it
		// again.
		Invoke("InvokeHideShield", 3.0f);

		GetComponent<CarEventHandler>().OnCarDamageEvent += OnCarDamageByBullet;

		// Binds the synced weapon list to this behaviour before any network start callback can use
		// it.
		syncWeaponsItem.InitializeBehaviour(this, kListsyncWeaponsItem);
	}

	private AudioClip skillVoice;
	private AudioClip cacheVoice;
	protected AudioClip getItemSound;

	#region Launch Game
	public override void OnStartLocalPlayer()
	{
		base.OnStartLocalPlayer();

		mainCamSmoothFollow = Camera.main.GetComponent<SmoothFollow>();

		carEvent.OnShieldDamageEvent += OnShieldDamageByBullet;
		carEvent.OnTakeDamageAOEEvent += OnTakeDamageAOE;
		carEvent.OnGetItemEvent += OnGetItem;
		// These handlers are subscribed only on the owner's copy, so only the owner reacts to
		// shield hits, AOE damage, item pickups, radar locks and emoticons.
		carProps.radarCol.GetComponent<RadarDetect>().OnLockedTargetEvent += OnLockedTarget;
		ManualSingletonMono<EmoticonUI>.Instance.OnShowEmoticon += OnShowEmoticon;
		// The owner's car carries the "Player" tag, while Start tags remote cars "Ally" or
		// "Enemy".
		this.tag = "Player";

		playerMeObject = this;

		if (MainGameObserver.Instance.isPlayingGame)
			ManualSingletonMono<MainUI>.Instance.enabled = true;

		//Re-Init ManualSingletonMono<MainUI>.Instance lại cho mỗi lần join room khác nhau cùng phiên chạy game
		ManualSingletonMono<MainUI>.Instance.hudMainGame.SetActive(true);
		// Clears cooldowns, indicators and effect icons left from an earlier room, because these
		// UI singletons live for the whole session.
		ManualSingletonMono<MainUI>.Instance.ResetAllCooldownItem();
		ManualSingletonMono<MainUI>.Instance.ResetIndicator();
		ManualSingletonMono<MainUI>.Instance.DisableSkillUI(false);
		ManualSingletonMono<MainGameNotification>.Instance.HideRespawn();
		killerTrans = null;

		ManualSingletonMono<EffectIcon>.Instance.refPlayerMe = this;
		ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.Clear();
		SGGameObjectUtils.ClearAllChild(ManualSingletonMono<EffectIcon>.Instance.content);

		ManualSingletonMono<PlayerInfoUI>.Instance.ResetDamageDirection();

		mainCamSmoothFollow.enabled = true;
		mainCamSmoothFollow.Target = trans;
		// Throws if no object is tagged "CamTarget", because GetComponent is called before the
		// null check. The rotation copy below also uses camTarget without a check.
		carProps.camTarget = GameObject.FindGameObjectWithTag("CamTarget").GetComponent<Camera>();
		if (carProps.camTarget != null)
		{
			carProps.camTarget.GetComponent<SmoothFollow>().Target = trans;
			carProps.camTarget.enabled = true;
			carProps.camTarget.gameObject.SetActive(true);
		}

		carProps.shield.SetActive(false);

		// A reconnect restores the saved pose and skips the spawn guard. A fresh spawn gets Guard
		// 500 and a spawn point chosen by game mode.
		if (reconnectPos != Vector3.zero)
		{
			carUserControl.SetStartPosition(reconnectPos);
			carUserControl.SetStartRotation(Quaternion.Euler(reconnectRot));
			trans.position = reconnectPos;
			trans.rotation = Quaternion.Euler(reconnectRot);

			NetworkreconnectPos = Vector3.zero;
			NetworkreconnectRot = Vector3.zero;
		}
		else
		{
			Guard = 500;
			if((MainGameObserver.gameMode == GameMode.TeamDeathMatch) || (MainGameObserver.gameMode == GameMode.CaptureThePoint))
			{
				float posX = 0;
				float posY = 0;
				float posZ = 0;

				float rotX = 0;
				float rotY = 0;
				float rotZ = 0;
				if (team == (int)Team.TeamA)
				{
					if (MainGameObserver.Instance.listPosTeamA.Count > 0)
					{
						// Two slots share one spawn entry. For example, slotId 5 uses index 2 of
						// the team's list. An empty list only logs an error and leaves the car at
						// the origin.
						posX = MainGameObserver.Instance.listPosTeamA[slotId / 2].posX;
						posY = MainGameObserver.Instance.listPosTeamA[slotId / 2].posY;
						posZ = MainGameObserver.Instance.listPosTeamA[slotId / 2].posZ;

						rotX = MainGameObserver.Instance.listPosTeamA[slotId / 2].rotX;
						rotY = MainGameObserver.Instance.listPosTeamA[slotId / 2].rotY;
						rotZ = MainGameObserver.Instance.listPosTeamA[slotId / 2].rotZ;
					}
					else
					{
						Debug.LogError("Init Pos Team A Failed!");
					}
                    ManualSingletonMono<PlayerInfoUI>.Instance.teamBGAvatar.color = new Color(30.0f / 255.0f, 143.0f / 255.0f, 1, 1);
                }
				else
				{
					if (MainGameObserver.Instance.listPosTeamB.Count > 0)
					{
						posX = MainGameObserver.Instance.listPosTeamB[slotId / 2].posX;
						posY = MainGameObserver.Instance.listPosTeamB[slotId / 2].posY;
						posZ = MainGameObserver.Instance.listPosTeamB[slotId / 2].posZ;

						rotX = MainGameObserver.Instance.listPosTeamB[slotId / 2].rotX;
						rotY = MainGameObserver.Instance.listPosTeamB[slotId / 2].rotY;
						rotZ = MainGameObserver.Instance.listPosTeamB[slotId / 2].rotZ;
					}
					else
					{
						Debug.LogError("Init Pos Team B Failed!");
					}
                    ManualSingletonMono<PlayerInfoUI>.Instance.teamBGAvatar.color = new Color(30.0f / 255.0f, 143.0f / 255.0f, 1, 1);
                }

				carUserControl.SetStartPosition(new Vector3(posX, posY, posZ));
				carUserControl.SetStartRotation(Quaternion.Euler(rotX, rotY, rotZ));
				trans.position = new Vector3(posX, posY, posZ);
				trans.rotation = Quaternion.Euler(rotX, rotY, rotZ);
			}
			else
			{
				// In other modes, the server has already placed the car. The first spawn point
				// within 2 units of that position supplies the rotation from listSpawnRot at the
				// same index.
				for (int i = 0; i < MainGameObserver.Instance.listSpawnPos.Count; i++)
				{
					Vector3 posI = MainGameObserver.Instance.listSpawnPos[i];
					if (Vector3.Distance(posI, trans.position) <= 2f)
					{
						trans.rotation = Quaternion.Euler(MainGameObserver.Instance.listSpawnRot[i]);
						break;
					}
				}
			}
		}

		Camera.main.transform.rotation = trans.rotation;
		carProps.camTarget.transform.rotation = trans.rotation;

		GameObject[] listSlotItemGo = GameObject.FindGameObjectsWithTag("SlotItem");
		// Sorting by name gives a stable slot order, so each index lines up with a PlayerItemType
		// value. The Grenade index goes to the grenade list and every other slot goes to the item
		// list.
		System.Array.Sort(listSlotItemGo, delegate (GameObject go1, GameObject go2) { return go1.name.CompareTo(go2.name); });
		listSlotItemUI.Clear();
		if (listSlotItemGo != null && listSlotItemGo.Length > 0)
		{
			for (int i = 0; i < listSlotItemGo.Length; i++)
			{
				UnityEngine.UI.Image itemSlotSprite = listSlotItemGo[i].GetComponent<UnityEngine.UI.Image>();
				itemSlotSprite.sprite = null;
				itemSlotSprite.color = new Color(1, 1, 1, 0f);
				listSlotItemGo[i].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;
				if (i== (int)PlayerItemType.Grenade)
				{
					listSlotGrenadeUI.Add(itemSlotSprite);
				}
				else
				{
                    listSlotItemUI.Add(itemSlotSprite);
				}
				
			}
		}

		GameObject slotSpecialSkill = GameObject.Find("SlotSpecialSkill");
		if (slotSpecialSkill != null)
		{
			slotSpecialSkill.transform.GetComponent<UnityEngine.UI.Image>().sprite = SpriteRepository.GetSkillSprite(carProps.gunner.specialSkill.iconName);
			slotSpecialSkill.transform.FindChild("imgDisableSkill").GetComponent<Image>().sprite = SpriteRepository.GetSkillSprite(carProps.gunner.specialSkill.iconName + "_off");
			slotSpecialSkill.transform.GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
		}

		// Called again in Start once unetId is known. At this point the id may still be 0.
		carProps.gunner.specialSkill.AssignSpecSkID(this.unetId);

		if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
		{
			Singleton<SGPlayersManager>.Instance.PlayerMe.pNet = this;
			if (!Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(unetId))
			{
				Singleton<SGPlayersManager>.Instance.unetPlayers.Add(unetId, Singleton<SGPlayersManager>.Instance.PlayerMe);
			}
			else
			{
				Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].pNet = this;
			}
			NetworknickName = Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname;
		}
		else
		{
			NetworknickName = "Anonymous";
		}
		this.name = nickName;
		carProps.nickname = nickName;

		charName = ManualSingletonMono<PlayerInfoUI>.Instance.SetAvatarByIdInfo(idxPlayerPrefab);

		carProps.skillManager.AddSupportSkillByID(idSkillSupport, gameObject);
		// Support skill 1 is always added alongside the synced idSkillSupport, and Apply runs once
		// both are in place.
		carProps.skillManager.AddSupportSkillByID(1, gameObject);
		carProps.skillManager.Apply();

		// Afterwards, the selection from SkillListComp.idSkillChosen is made the active support
		// skill.
		carProps.skillManager.SetSupportSkillByID(SkillListComp.idSkillChosen, gameObject);

		// Three repeating owner-only sends: hit damage every 0.05 s, heartbeat every 0.1 s and bot
		// data every 0.2 s.
		InvokeRepeating("SendHitDamage", timeHitDamageSendToServer, timeHitDamageSendToServer);
		InvokeRepeating("SendHeartBeat", 0.1f, 0.1f);
		InvokeRepeating("IvkSyncBotData", 0.1f, 0.2f);

		if (UISingleton<UIManager>.Instance != null)
		{
			UIManager.HideLoading();
		}

        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            Singleton<SGPlayersManager>.Instance.PlayerMe.pNet = this;
            if (!Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(unetId))
            {
                Singleton<SGPlayersManager>.Instance.unetPlayers.Add(unetId, Singleton<SGPlayersManager>.Instance.PlayerMe);
            }
            else
            {
                Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].pNet = this;
            }
        }

        ConfigCharacterRecord refConfigCharacaterRecord = SGConfigManager.configCharacter.GetCharByID(idxPlayerPrefab);
        if (refConfigCharacaterRecord != null)
        {
            carName = refConfigCharacaterRecord.carIcon;
        }

        SetSkin();

        // Analytics and the special-skill stack count are recorded only while MainUI reports the
        // first spawn of the match.
        if (ManualSingletonMono<MainUI>.Instance.isFirstPlayerSpawn)
        {
            var gameMode = MainGameObserver.gameMode;
            OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.GAME_MODE.ToString(), gameMode.ToString());
            OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.SUPPORT_SKILL.ToString(), ((SupportSkills)idSkillSupport).ToString());
            if (carName != string.Empty)
            {
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.VEHICLE.ToString(), carName);
            }
            ManualSingletonMono<MainUI>.Instance.playerCurStack = carProps.gunner.specialSkill.CurrentStack;
        }

        //respawn voice
        if (countDead % 3 == 0)
        {
            // Plays on deaths 0, 3, 6 and so on. Skin 5 always uses entry 0 of the character's
            // voice list. Other skins pick entry 0 or 4, because Random.Range with ints excludes
            // the upper bound 2.
            AudioClip[] voices = new AudioClip[2];

            voices[0] = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idxPlayerPrefab)[0]]);
            voices[1] = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idxPlayerPrefab)[4]]);
            if(skinId == 5)
            {
                CustomMusicController.instance.Play3DSFX(voices[0], Camera.main.transform.position, 0.5f);
            }            
            else
            {
                CustomMusicController.instance.Play3DSFX(voices[UnityEngine.Random.Range(0, 2)], Camera.main.transform.position, 0.5f);
            }
        }

		if (BotUnetManager.Instance != null)
		{
			BotUnetManager.Instance.InitBot();
		}
    }
	#endregion

	private IEnumerator Start()
	{
		// Remote cars seen by a pure client switch off radar and aim, so they never lock targets
		// or detect hits on that client.
		if (!isServer && !isLocalPlayer)
		{
			//Chỉ nhận tess công từ những người bắn trong mạng, ko bắt được tín hiện server không bắn cho mình
			carProps.radarCol.gameObject.SetActive(false);
			aimTarget.gameObject.SetActive(false);
		}

        carProps.refMeshTransform.gameObject.SetActive(false);
        carProps.particlesContainer.gameObject.SetActive(false);
        GetComponent<Rigidbody>().isKinematic = true;

        // The car stays hidden and kinematic until the network assigns a non-zero unetId. Gun
        // ownership and player registration below depend on that id.
        while (unetId == 0)
            yield return null;

		if (isLocalPlayer)
		{
			mainCamSmoothFollow.enabled = true;
			carProps.camTarget.enabled = true;
			carProps.radarCol.enabled = true;

			if (MainGameObserver.Instance.isPlayingGame)
				ManualSingletonMono<MainUI>.Instance.enabled = true;
			ManualSingletonMono<MainUI>.Instance.GetComponent<Canvas>().enabled = true;
		}

		carProps.refMeshTransform.gameObject.SetActive(true);
		carProps.particlesContainer.gameObject.SetActive(true);
		GetComponent<Rigidbody>().isKinematic = false;
		// Every main gun is stamped with the owner's id once it is known, so its shots can be
		// credited to this player.
		for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
		{
			carProps.gunner.mainGuns[i].OwnerId = unetId;
		}

		carProps.gunner.specialSkill.AssignSpecSkID(this.unetId);

		if (!Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(unetId))
		{
			// The first copy to register a unetId creates its PlayerModel. A later start only
			// rebinds pNet to this instance.
			Singleton<SGPlayersManager>.Instance.unetPlayers.Add(unetId, new PlayerModel(userID, nickName, "", unetId, team, this));

			// Only the server, outside custom mode and with an SFS connection, asks the backend to
			// consume stamina for carId and to apply the player's match limit.
			if (isServer && !SFSUnetConnector.isCustomMode && OverloadSFS.Instance != null)
			{
				User _user = OverloadSFS.Instance.SFS.UserManager.GetUserByName(userID);
				if (_user != null)
				{					
					OverloadSFS.Instance.SendMessageToServer(new MessageRequestConsumeStamina(_user.Id, carId));
					var maxMatch = Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].Property.LimitMatches;
					OverloadSFS.Instance.SendMessageToServer(new MessageRequestLimitMatch(Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].UserId, maxMatch));
				}
			}
		}
		else
		{
			Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].pNet = this;
		}

		if (!isServer && !isLocalPlayer)
		{
			if ((MainGameObserver.gameMode == GameMode.TeamDeathMatch)
					|| (MainGameObserver.gameMode == GameMode.CaptureThePoint)
                    )
            {
				if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
				{
					// The local player's pNet must exist before the team comparison, so the
					// coroutine waits frame by frame. With no local player at all, the car is
					// tagged Enemy.
					while(Singleton<SGPlayersManager>.Instance.PlayerMe.pNet == null)
					{
						yield return null;
					}

					if (team == Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.team)
					{
						tag = "Ally";
					}
					else
					{
						tag = "Enemy";
					}
				}
				else
				{
					tag = "Enemy";
				}
			}
			else
			{
				tag = "Enemy";
			}
		}

		if (isServer)
		{
			// Admin status is resolved only on the server; client copies keep the default false.
			isAdmin = SGConfigManager.configAdmin.isUserAdmin(userID);
		}

		SetCarStat();

		if (!isServer)
		{
			// Pure clients load the skill voice: entry 1 of the character's voice list, or entry 4
			// for character 5. The item pickup sound is loaded once and reused.
			int indexVoice = 1;//skill voice normal or Enermy is kill
			if (idxPlayerPrefab == 5)
			{
				indexVoice = 4; //skill voice Blue
			}
			skillVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idxPlayerPrefab)[indexVoice]]);

			if (getItemSound == null)
				getItemSound = Resources.Load<AudioClip>("Audio/CarSFX/Getting Items/Get_Items_01");
		}

		if (isRespawing)
		{
			if (isLocalPlayer)
			{
				Singleton<SGPlayersManager>.Instance.syncDataReconnect.isRespawning = true;
				// The respawn fires after TimeRespawn minus decreaseRespawnTime minus 2 seconds.
				// For example, 10 − 3 − 2 gives 5 seconds. The camera and HUD are off meanwhile,
				// and the countdown ticks every second.
				Invoke("RespawnPlayer", SGConfigManager.configGameLogic.record.TimeRespawn - carProps.decreaseRespawnTime - 2f);
				mainCamSmoothFollow.enabled = false;
				carProps.camTarget.enabled = false;
				ManualSingletonMono<MainUI>.Instance.hudMainGame.SetActive(false);
				ManualSingletonMono<MainGameNotification>.Instance.countTimeRespawn = 0;
				ManualSingletonMono<MainGameNotification>.Instance.DownFillRespawn(carProps.decreaseRespawnTime);
				InvokeRepeating("CountdownRespawn", 0.0f, 1.0f);
			}

			// Every copy hides the respawning car again and makes it kinematic, undoing the reveal
			// done above.
			carProps.refMeshTransform.gameObject.SetActive(false);
			carProps.particlesContainer.gameObject.SetActive(false);
			GetComponent<Rigidbody>().isKinematic = true;
			DisablePlayerCar(false);
		}		

		// This subscription is on a static event and happens on every copy that reaches the end of
		// Start, not only the owner's.
		MainUI.UseBoost += UseActiveSkill;
	}

	/// <summary>
	/// Maps a uint id to a float value for assist tracking; it starts empty and nothing in this
	/// file writes to it.
	/// </summary>
	private System.Collections.Generic.Dictionary<uint, float> dictAssists = new System.Collections.Generic.Dictionary<uint, float>();
}
