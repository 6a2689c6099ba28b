using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Logging;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Requests;
using System.Globalization;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using DG.Tweening;
using RALNEREX.SFS2X.Network;
public class GarageSceneController : ManualSingletonMono<GarageSceneController>
{
	
	#region VARIABLE

	/// <summary>
	/// Match limit read from limit config record 1 in Start; it stays at its default when the scene
	/// starts offline.
	/// </summary>
	public int LIMIT_MATCHES { get; set; }
	/// <summary>
	/// Static, so the news popup check in SceneLoaded runs once per application run, not on every
	/// reload of the garage scene.
	/// </summary>
	static bool firstTime = true;

	[Header("UIs")]
    public GameObject mainGarageUI;                       
	public GameObject gameModeUI;
    public GameObject playerInfoUI;  
	public GameObject menuUI;
	public GameObject menus;
	/// <summary>
	/// One back button per screen state, and at most one is active at a time (see
	/// SetActiveBackButton). Indexes used here: 0 garage, 2 custom room, 3 game mode, 4 custom room
	/// list, 7 battle preparation, 9 chip menu; the escape handler also treats index 8 specially
	/// when the upgrade panel is open.
	/// </summary>
	public GameObject[] BackButtons;
	/// <summary>
	/// Indexes of BackButtons by purpose. Enable is the garage's own state (index 0, which the escape
	/// key skips), kept while a quick play search runs behind the garage.
	/// </summary>
	public static class BackButtonMode
	{
		public const int Enable = 0;
	}
	public GameObject canvasGroupObj;	
	public GameObject modelGarage;
	public GameObject btnInviteSelected;
	public GameObject characterList;
	public GameObject btnMenu;
	public GameObject btnExitOffline;
	public GameObject btnPlay;	
	public GameObject btnChatSelected;

	public GameObject chatLobbyUI;
	public GameObject notiChatLobby;

	public GameObject playerProperties;
	public GameObject btnChat;
	public GameObject btnInvite;
	public GameObject btnMailBox;
	public GameObject btnDailyQuest;
	public GameObject btnPackage;
	public GameObject btnVideoReward;
	public GameObject btnMembeship;
	public GameObject btnFreeGem;
	public GameObject btnLikeUs;

	public GameObject bgTopToggle;
	public GameObject[] listTopToggle;

	public GameObject boostExpIcon;
	public GameObject boostCoinIcon;
	public GameObject boostDailyIcon;

	public GameObject mailNotiIcon;

	public GameObject toggleGiftCode;
	public GameObject btnSwitchServer;

	[Header("Camera")]
	public Camera cameraOrbit;
	public Camera cameraUI;
	
	[Header("UI Components")]
	public QuickPlayUI quickPlayUI;
	public ListCustomRoomUI listCustomRoomUI;
	public CreateRoomUI createRoomUI;
    public CustomLobbyHandler customRoomUI;
	public PrepareBattleUI prepareBattleUI;
	public CarListComp carListComp;
	public PlayerPropComp playerPropComp;
	public ChipListUI chipMenuUI;
	public SkillTreeUI skillUI;
	public CharacterListComp characterListComp;
	public UpgradeUI upgradeUI;
	
	[HideInInspector]
	public InvitationController invitation;
	
	[Header("Texts")]
	public Text lbPlayerName; 
	public Text lbTimeCountUp;	
	public Text lbNumInvitation;
	public Text lbPopupInvitation;
	public Text lbGameMode;
	public Text lbRoomID;
	public Text lbOffline;
	public Text lbLastestMsg;

	public Image iconChat;
	public Image iconInvite;
	public InputField inputChatLobby;
	public Text lbMailCount;

	public Animator animIconInvitation;	
	public Animator animPopup;

	/*==================================*/
	#endregion

	#region OTHERS
	
    private SmartFox sfs;
    [HideInInspector] 
	public bool isPlayingPractice;
	[HideInInspector]
	public bool isOfflineMode;
	/// <summary>
	/// Polled by the join loop in Start and set true by OnRoomJoin when the room in the "lobby"
	/// group is joined.
	/// </summary>
	private bool isJoinedLobbyRoom; 
	/// <summary>
	/// Seconds counted by InvokeTimeCountUp, which formats them as mm:ss.
	/// </summary>
	private int curTimeCountUp;
	/// <summary>
	/// Read by OnRoomJoin together with lastRoomId to decide whether to ask the server to rejoin an
	/// earlier room after the lobby is joined again.
	/// </summary>
	private bool isReConnect;

    /// <summary>
    /// Pending invitations keyed by invitation id; HandleOnNewInvitation ignores an id already
    /// present, so the badge counts each invitation once.
    /// </summary>
    public Dictionary<int, CWInvitation> dictInvitations = new Dictionary<int, CWInvitation>();
	[HideInInspector] 
	public GameMode currentGameMode = GameMode.None;

	/// <summary>
	/// PlayerPrefs key that holds the time of the last rewarded video, checked by CheckRewardTime.
	/// </summary>
	string REWARD = "reward";
	#endregion
	/// <summary>
	/// Room to rejoin after a reconnect; -1 means none, and OnRoomJoin resets it to -1 after
	/// sending the rejoin request.
	/// </summary>
	private int lastRoomId = -1;
	public override void Awake()
	{
		base.Awake();
		SceneManager.sceneLoaded += SceneLoaded;
		// Decides whether the rewarded video button shows as soon as the object is created, before
		// Start runs.
		CheckRewardTime();
	}

	/// <summary>
	/// Runs on every scene load while this object lives; the static firstTime flag makes the news
	/// popup appear only on the first qualifying load, and never during the tutorial.
	/// </summary>
	void SceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// Newscenter Popup.
		if (isOfflineMode) return;
		if (firstTime && !OpenCubeUI.isTutorial)
		{
			// -1 asks ShowNewsPopup to pick the first news entry that is due to show.
			ShowNewsPopup(-1);
			firstTime = false;
		}
	}

	/// <summary>
	/// Handles the escape key when no dialog is open. A running quick play search is cancelled
	/// first; otherwise the first active back button from index 1 upward is clicked, and only when
	/// none is active does the quit confirmation appear.
	/// </summary>
	private void OnEscapePressed()
	{
		if(!UISingleton<UIManager>.Instance.isAnyDialogShown())
		{
			if (quickPlayUI.gameObject.activeInHierarchy)
			{
			   quickPlayUI.OnClickedBtnCancelSearchPlayer();
			    return;
			}

			// Starts at 1 so the garage's own state (index 0) falls through to the quit prompt.
			for (var i = 1; i < BackButtons.Length; i++)
			{
				if (BackButtons[i].activeInHierarchy)
				{
					// With back button 8 active and the upgrade panel open, escape closes only the
					// upgrade panel and leaves back button 8 as it is.
					if (i == 8 && upgradeUI.gameObject.activeInHierarchy)
					{
						upgradeUI.gameObject.SetActive(false);
						return;
					}
					// The true argument includes inactive children, so the first Button is found
					// even if it is hidden; its onClick runs the same handler a tap would.
					BackButtons[i].GetComponentsInChildren<Button>(true)[0].onClick.Invoke();
					return;
				}
			}
			UIManager.ShowMessage("Are you sure you want to exit the game?", "", MessageBox.Buttons.YesNo, callback => {
				if (callback == MessageBox.DialogResult.Yes)
				{
					Application.Quit();
				}
				return true;
			});
		}
	}
	
    /// <summary>
    /// Coroutine Start so it can wait across frames for the lobby join. The first branch covers a
    /// missing or dropped connection: a known player is sent back to login, and with no player the
    /// garage is set up for offline practice.
    /// </summary>
    IEnumerator Start()
    {
		// Removing before adding keeps each handler registered once, even if listeners were
		// already attached.
		RemoveListeners();
		AddListeners();
		if (OverloadSFS.Instance == null || !OverloadSFS.Instance.SFS.IsConnected)
        {
			if(Singleton<SGPlayersManager>.Instance.PlayerMe != null)
			{
				UIManager.ShowLoading();
				OverloadSFS.Instance.ForceBackToLogin();
			}
			else
			{	
				playerProperties.SetActive(false);
				btnChat.gameObject.SetActive(false);
				btnInvite.gameObject.SetActive(false);
				btnMailBox.gameObject.SetActive(false);
				btnDailyQuest.gameObject.SetActive(false);
				btnPackage.gameObject.SetActive(false);
				btnMembeship.gameObject.SetActive(false);
				btnFreeGem.gameObject.SetActive(false);
				btnLikeUs.gameObject.SetActive(false);
				btnSwitchServer.SetActive(false);
				toggleGiftCode.gameObject.SetActive(false);
			
				btnMenu.SetActive(true);
				btnExitOffline.SetActive(true);
				lbOffline.gameObject.SetActive(true);
				menus.SetActive(false);
				SetActiveTopToggle(false);
				characterListComp.ButtonSkin.transform.parent.gameObject.SetActive(false);
				isOfflineMode = true;
				// Offline play only supports practice, so the mode is fixed here and
				// OnClickedButtonPlay skips mode selection.
				currentGameMode = GameMode.Practice;
			}
        }
		else
		{
			sfs = OverloadSFS.Instance.SFS;
			// Registers the SmartFox event handlers; OnDisable removes them again through
			// UnsubscribeDelegates.
			SubscribeDelegates(false);
		 
			if (Singleton<SGPlayersManager>.Instance.sfsUserMe != null || Singleton<SGPlayersManager>.Instance.PlayerMe != null)
			{
				// Set player's info
				playerPropComp.lbCoin.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin.ToString();
				playerPropComp.lbGem.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem.ToString();
				playerPropComp.lbLevel.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level.ToString();
				playerPropComp.lbScrap.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap.ToString();
				playerPropComp.lbScraftSkin.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CraftSkin.ToString ();
				ExpChanged(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp);
				lbPlayerName.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname;
				ConfigLimitMatchesRecord limitMatch = SGConfigManager.configLimitMatches.GetLimitMatchesByID (1);
				LIMIT_MATCHES = limitMatch.limitMatches;

				btnLikeUs.gameObject.SetActive(!Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsLikedFB);

				playerPropComp.iconMembership.gameObject.SetActive (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsMembership);

				if(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount > 0)
				{
					mailNotiIcon.gameObject.SetActive(true);
					// A count of 100 or less shows as the number itself; anything higher shows as
					// "99+".
					lbMailCount.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount <= 100 ? Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount + string.Empty : "99+";
				}	
				
				if(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.RewardDailyLogin)
				{
				}

				// The exp boost icon shows while boosted matches remain or while the boost's
				// expiry is later than the current login time; the coin boost check below works
				// the same way.
				if(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch > 0 
					|| (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem) > 0)
				{
					boostExpIcon.gameObject.SetActive(true);
				}

				if(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch > 0 
					|| (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem) > 0)
				{
					boostCoinIcon.gameObject.SetActive(true);
				}
				
				// Resets the player's team before any room is joined from the garage.
				Singleton<SGPlayersManager>.Instance.PlayerMe.Team = 0;

				// The flag is cleared first, so the membership reward is credited and shown once
				// per flagged login; gem and scrap come from the membership config for the
				// player's membership type and are added to the local properties.
				if(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsMembershipDailyLogin)
				{
					Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsMembershipDailyLogin = false;
					ConfigMemberShipDailyLoginRecord conf = SGConfigManager.configMembershipDailyLogin.GetConfigByID(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MembershipType);
					Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap += conf.scrap;
					Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem += conf.gem;
					GiftReward reward = new GiftReward(0, conf.gem, conf.scrap, 0, 0, 0, 0, 0, 0, 0);
					UIManager.ShowDialog(UIDialogName.PopupMailContent);
					MailContentPopup.Instance.InitContent(0, "MEMBERSHIP REWARD", string.Empty, TypeAccess.Private, TypeBox.MembershipReward, reward);
					MailContentPopup.Instance.buttonOK.SetActive(true);
					MailContentPopup.Instance.buttonClose.SetActive(false);
					MailContentPopup.Instance.buttonClaim.SetActive(false);
					MailContentPopup.Instance.ShowUI();
				}
			}

			UIManager.ShowLoading();
			// Looks for the lobby among rooms already joined, so returning from another scene
			// while still in the lobby skips the join request.
			Room lobbyRoom = sfs.JoinedRooms.Find(r => r.Name.Equals("The Lobby"));
			if(lobbyRoom == null)
			{
				float timeJoinElapsed = 0f;
				isJoinedLobbyRoom = false;
				sfs.Send(new JoinRoomRequest("The Lobby"));
				// No exit until OnRoomJoin sets isJoinedLobbyRoom; every 5 seconds of waiting the
				// join request is sent again, and the loading overlay stays up the whole time.
				while (!isJoinedLobbyRoom)
				{
					timeJoinElapsed += Time.deltaTime;
					if(timeJoinElapsed >= 5f) // retry join elapsed exceed 5s
					{
						timeJoinElapsed = 0f;
						sfs.Send(new JoinRoomRequest("The Lobby"));
					}
					yield return null;
				}	
			}

			UIManager.HideLoading();
			
			// Sends customPingPong every 60 seconds, the first after 60 seconds, for as long as
			// this object is enabled.
			InvokeRepeating("Ping", 60, 60);

			// The flag is cleared before the dialog opens, so the exp dialog appears once for each
			// pending reward.
			bool hasReward = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.HasReward;
			if (hasReward)
			{
				Singleton<SGPlayersManager>.Instance.PlayerMe.Property.HasReward = false;
				UIManager.ShowDialog(UIDialogName.ExpUI);
			}
			// latestChat is static on ChatLobbyUI, so the last chat line survives reloads of this
			// scene.
			lbLastestMsg.text = ChatLobbyUI.latestChat;
		}
		Debug.Log("Init !?");
		// Runs on both the online and offline paths, after the lobby join has finished.
		carListComp.Init();
		skillUI.Init();
		
		if(Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics != null)
		{
			RankingSystemComp.instance.lbUserMeScore.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.Score.ToString();
			// Rank 0 is treated as unranked and shown as "--".
			if(Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.Rank == 0)
			{
				RankingSystemComp.instance.lbUserMeRank.text = "--";
			}
			else
			{
				RankingSystemComp.instance.lbUserMeRank.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.Rank.ToString();
			}
		}
		// Fetched at the end of Start, but AddListeners and RemoveListeners at the top of Start
		// already touch invitation. If this is the first Start, the field is still null there and
		// they skip it.
		invitation = GetComponent<InvitationController>();
		
		if (invitation == null)
		{
			Debug.LogError("Please add InvitationController script to GarageUI");
		}
		else
		{
			invitation.OnNewInvitation += HandleOnNewInvitation;
		}

		// Cleared each time the garage starts.
		isPlayingPractice = false;
    }

	/// <summary>
	/// Leaves the lobby room when the server connection is still up, then drops every server,
	/// property and invitation handler so a disabled garage no longer reacts to events.
	/// </summary>
	void OnDisable()
	{
		if (sfs != null && sfs.IsConnected)
		{
			Room room = sfs.RoomManager.GetRoomByName("The Lobby");
			if (room != null)
			{
				sfs.Send(new LeaveRoomRequest(room));
			}
		}
		UnsubscribeDelegates();
		
		if (invitation != null)
		{
			invitation.OnNewInvitation -= HandleOnNewInvitation;
		}
		RemoveListeners();
	}

	/// <summary>
	/// SceneManager.sceneLoaded is a static event, so the handler must be removed here or it would
	/// keep firing for a destroyed controller.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		SceneManager.sceneLoaded -= SceneLoaded;
		RemoveListeners();
	}

    #region SUBSCRIBE / UNSUBSCRIBE DELEGATE

	/// <summary>
	/// ROOM_VARIABLES_UPDATE is removed before being added so it cannot be registered twice; the
	/// other events are added without that step.
	/// </summary>
	private void SubscribeDelegates(bool isReconnect)
	{
		OverloadSFS.Instance.OnExtensionResponseListener += OnExtensionResponse;
		OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
		OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
		OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVarsUpdate);
		OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVarsUpdate);
		OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
		OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
		OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);
		OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
	}
	
	/// <summary>
	/// Guards against the network singleton or its client already being gone, for example while the
	/// application shuts down.
	/// </summary>
	private void UnsubscribeDelegates()
	{
		if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS != null)
		{
			OverloadSFS.Instance.OnExtensionResponseListener -= OnExtensionResponse;
			OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
			OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
			OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVarsUpdate);
			OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
			OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
			OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);
			OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
		}
	}

	#endregion

	#region UPDATE FUNCTION
	/// <summary>
	/// Shows the invitation badge with the count of dictInvitations, and hides the badge and clears
	/// its text when the count is 0.
	/// </summary>
	public void UpdateNumInviteList(bool playAnim = false)
	{
        int numInvite = dictInvitations.Count;
		if (numInvite > 0)
		{
			lbNumInvitation.text = numInvite + "";	
			lbNumInvitation.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			lbNumInvitation.text = "";
			lbNumInvitation.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Tweens the label from the value it shows now to the new coin value over 0.25 seconds.
	/// Example: label "100", new value 160, so the label counts 100 up to 160. An unparsable label
	/// starts the tween from 0.
	/// </summary>
	private void CoinChanged(int _coin)
	{
		int userCoin = 0;
		int.TryParse(playerPropComp.lbCoin.text,out userCoin);

		DOTween.To(() => userCoin, x => userCoin = x, _coin, 0.25f)
		.OnUpdate(()=>{
		    playerPropComp.lbCoin.text = userCoin.ToString();
		});
	}
	
	private void GemChanged(int _gem)
	{
		int userGem = 0;
		int.TryParse(playerPropComp.lbGem.text,out userGem);
		
		DOTween.To(() => userGem, x => userGem = x, _gem, 0.25f)
		.OnUpdate(() => {
		    playerPropComp.lbGem.text = userGem.ToString();
		});
	}
	
	/// <summary>
	/// Looks up the exp needed for the next level, clamped to the last configured level. Example
	/// with 10 level records: level 4 reads record 5; level 10 gives 11, which is clamped to 10.
	/// The bar fills to Property.Exp / expRequired, so 150 of 300 gives 0.5.
	/// </summary>
	public void ExpChanged(int _exp)
	{
		int nextLevel = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level + 1;
		if (nextLevel > SGConfigManager.configLevel.Records.Count)
		{
			nextLevel = SGConfigManager.configLevel.Records.Count;
		}
		ConfigLevelRecord levelInfo = SGConfigManager.configLevel.GetLevelInfo(nextLevel);
		if (levelInfo != null)
		{
			float percent = (float)Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp / (float)levelInfo.expRequired;
			playerPropComp.fillEXP.fillAmount = percent;
			playerPropComp.lbExp.text = string.Format("{0}/{1}", _exp, levelInfo.expRequired);
		}
	}
	
	private void LevelChanged(int _level)
	{
		playerPropComp.lbLevel.text = _level.ToString();
	}
	
	private void LootCommonChanged(int _numLoot)
	{	
	}
	
	private void LootRareChanged (int _numLoot)
	{
	}
	
	private void RemainStackEpicChanged(int _stackEpic)
	{
	}
	
	/// <summary>
	/// Same tween as CoinChanged, applied to the scrap label.
	/// </summary>
	private void ScrapChanged(int _scrap)
	{
		int userScrap = 0;
		int.TryParse(playerPropComp.lbScrap.text,out userScrap);
		
		DOTween.To(()=> userScrap , x => userScrap = x , _scrap, 0.25f)
		.OnUpdate(()=>{
		    playerPropComp.lbScrap.text = userScrap.ToString();
		});
	}
	
	/// <summary>
	/// Same tween as CoinChanged, applied to the craft skin label.
	/// </summary>
	private void CraftSkinChange(int _craftSkin)
	{
		int userCraftSkin = 0;
		int.TryParse(playerPropComp.lbScraftSkin.text,out userCraftSkin);
		
		DOTween.To(()=> userCraftSkin , x => userCraftSkin = x , _craftSkin, 0.25f)
		.OnUpdate(()=>{
		    playerPropComp.lbScraftSkin.text = userCraftSkin.ToString();
		});
	}

	private void UserScoreChanged(int _newScore)
	{
		RankingSystemComp.instance.lbUserMeScore.text = _newScore.ToString();
	}

	private void UserRankChanged(int _newRank)
	{
		RankingSystemComp.instance.lbUserMeRank.text = _newRank.ToString();
	}

	#endregion

	#region HANDLE SFS EVENT	
	/// <summary>
	/// Receives every extension response from the network singleton and dispatches on the command
	/// name. The "code" integer is read before the switch, so every response is expected to carry
	/// one; 0 means success for the commands that check it.
	/// </summary>
	void OnExtensionResponse(BaseEvent evt, string cmd, ISFSObject dt)
	{
		int code = dt.GetInt("code");
		switch (cmd)
		{
		case "createCustomRoom":
            // Cleared on any reply so the create room panel can send another request, whether or
            // not this one succeeded.
            createRoomUI.onCreatingRoom = false;
			if (code != 0)
			{
				Debug.Log("Error code: " + code);
				UIManager.ShowMessage("Oops! Something went wrong", "ERROR");
			}
			break;
		case "joinCustomRoom":			
				if (code == 0)
				{
					UpdateNumInviteList ();
					listCustomRoomUI.gameObject.SetActive (false);
				}
				else
				{
						// Join failure codes: 102 game already started, 103 password required, 104
						// wrong password, 105 room missing, 98 already joined, 100 room full; any
						// other code reports the room as not found.
						if (code == 102)
					    {
						    UIManager.ShowMessage("The game has already started!",
							    "Error",
							    callback => {
								    UpdateNumInviteList ();
								    // Room entries in the list are named after their room id, so
								    // the entry for the started room is found by that id, removed,
								    // and the list reloaded.
								    Transform childRoom = listCustomRoomUI.roomContent.transform.FindChild (dt.GetInt ("roomId") + "");
								    if (childRoom != null)
								    {
									    Destroy (childRoom.gameObject);
									    listCustomRoomUI.LoadRoomObject ();

								    }

								    return true;
							    });
					    }
					    else if (code == 103)
					    {
							UIManager.ShowMessage("Room Requires Password", "ERROR");
					    }
					    else if (code == 104)
					    {
						    UIManager.ShowMessage("Wrong Password", "ERROR");
					    }
					    else if (code == 105)
					    {
						    UIManager.ShowMessage("Room doesn't exist!", "ERROR");
					    }
					    else if (code == 98)
					    {
						    UIManager.ShowMessage("You have already joined this room!");
					    }
					    else if (code == 100)
					    {
						    UIManager.ShowMessage("Room is full");
					    }
					    else
					    {
						    UIManager.ShowMessage("Room not found", "ERROR");
					    }
				}
				break;
		case "startGameCustomRoom":
			if(customRoomUI.gameObject.activeSelf)
			{
			    customRoomUI.OnExtensionResponse(evt);	
			}									
			break;
		case "changeTeam":
			if(customRoomUI.gameObject.activeSelf)
			{
			    customRoomUI.OnExtensionResponse(evt);	
			}
			break;
		case "changeMap":
			if(customRoomUI.gameObject.activeSelf)
			{
			    customRoomUI.OnExtensionResponse(evt);	
			}
			break;
		case "rejoinRoom":			
			switch (code)
			{
				// 0 means the rejoin worked and the custom room panel takes over the screen; 100
				// and 101 send the player back to the garage view.
				case 0:
					customRoomUI.gameObject.SetActive (true);
					mainGarageUI.SetActive (false);
					cameraOrbit.enabled = false;
					UIManager.HideLoading();
					break;
				case 100:
				case 101:
					customRoomUI.gameObject.SetActive (false);
					mainGarageUI.SetActive (true);
					cameraOrbit.enabled = true;
					if (cameraOrbit != null)
					{
						cameraOrbit.enabled = true;
					}
					UIManager.HideLoading();
					break;
				default:
					UIManager.ShowMessage("Something went wrong during rejoin room" + "", "ERROR");
					break;
			}
				
					break;
		case "getCustomRooms":
			// Without braces the condition applies only to the next call; the custom room list
			// always receives this response.
			if(prepareBattleUI.gameObject.activeSelf)
			prepareBattleUI.OnExtensionResponse(evt);
			listCustomRoomUI.OnExtensionResponse(evt);
			break;
		case "customRoomAdded":
			listCustomRoomUI.OnExtensionResponse(evt);
			break;		
		case "customRoomRemoved":
			listCustomRoomUI.OnExtensionResponse(evt);
			break;
		case "quickPlay":
			quickPlayUI.OnExtensionResponse(code, dt);
			break;
		// After a kick the player info is shown again, since the room panel hides it.
		case "kickUserCustomRoom":
			UIManager.ShowMessage(dt.GetUtfString("reasonKick"));
			GarageSceneController.Instance.playerPropComp.gameObject.SetActive(true);
			GarageSceneController.Instance.lbPlayerName.gameObject.SetActive(true);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Reacts to room variable changes. For quick play rooms that have started, a true
	/// prepareBattle value opens the preparation panel and passes the server countdown along, and a
	/// false value means preparation is over, so the game server address is stored and the match
	/// scene loaded. Custom room groups are handed to the custom room panel.
	/// </summary>
	void OnRoomVarsUpdate(BaseEvent evt)
	{
		Room room = (Room)evt.Params["room"];
		switch (room.GroupId)
		{
		case "quicksolo":
			if (room.GetVariable("gameStarted").GetBoolValue())
			{
				if(room.ContainsVariable("prepareBattle"))
				{
					if(room.GetVariable("prepareBattle").GetBoolValue())
					{
						prepareBattleUI.gameObject.SetActive(true);
						prepareBattleUI.CurrentRoom = room;	
						// A manual countdown started in OnJoinQuickRoom takes over, so server
						// countdown values are ignored while it runs.
						if(room.ContainsVariable("timeCountdown") && !prepareBattleUI.isManualCountdown)
						{
							prepareBattleUI.OnTimeCountdown(room.GetVariable("timeCountdown").GetIntValue());
						}
						
					}
					else
					{
						// With a manual countdown running, this update does not load the scene.
						if (prepareBattleUI.isManualCountdown)
						{
							return;
						}
						
						// Host and port are static on OverloadSFS, so the match scene can read
						// them after the load.
						OverloadSFS.uServerPort = room.GetVariable("port").GetIntValue();
						OverloadSFS.uServerHost = room.GetVariable("host").GetStringValue ();
						
						int mapId = room.GetVariable("mapId").GetIntValue () ;
						// The scene loads only if the room's mapId matches a configured map; an
						// unknown id leaves the player on the preparation panel.
						ConfigMapRecord conf = SGConfigManager.configMaps.GetMapByID (mapId);
						if (conf != null)
						{
							OverloadAnalytics.AddCustomEvent (OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(), "QUICK_PLAY");
                            // The skin chosen during preparation is saved for the selected car
                            // before the scene changes.
                            SkinListComp.selectedIdxSkin = prepareBattleUI.selectedSkinIndex;
                            CarListComp.listSkin[CarListComp.selectedIdxCar] = SkinListComp.selectedIdxSkin;
                            CarListComp.SaveSkin();
                            SGSceneManager.LoadLevel (conf.sceneNameOnline);
						}
					}						
				}
				
			}
			break;
		case "customsolo":
		case "customteam":
		case "customteamcapture":
			customRoomUI.OnRoomVarUpdate(evt);
			break;
		}
	}
	
	/// <summary>
	/// Called when a quick play room is joined. A room that has already started goes to the
	/// preparation panel; otherwise the quick play search panel opens with this room.
	/// </summary>
	void OnJoinQuickRoom(Room room)
	{
		if (room.GetVariable("gameStarted").GetBoolValue())
		{
			
			quickPlayUI.isRequestQuickPlay = false;
			
			if(room.ContainsVariable("prepareBattle"))
			{
				if(room.GetVariable("prepareBattle").GetBoolValue())
				{
					prepareBattleUI.gameObject.SetActive(true);
					prepareBattleUI.CurrentRoom = room;
					if(room.ContainsVariable("timeCountdown"))
					{
						int countdown = room.GetVariable("timeCountdown").GetIntValue();
						// Less than 10 seconds left on the server countdown: a local countdown of
						// configured length runs instead.
						if(countdown < 10)
						{
							prepareBattleUI.ManualCountDown(SGConfigManager.configUtility.record.timeManualCountdown);
						}
					}
				}
				else
				{
					// Preparation is already over, so the host and port are stored now and a local
					// countdown starts, since no later prepareBattle change will come for this
					// player.
					OverloadSFS.uServerPort = room.GetVariable("port").GetIntValue();
					OverloadSFS.uServerHost = room.GetVariable("host").GetStringValue ();
					prepareBattleUI.gameObject.SetActive(true);
					prepareBattleUI.ManualCountDown(SGConfigManager.configUtility.record.timeManualCountdown);
				}
			}
			
		}
		else
		{	
			quickPlayUI.curGameRoom = room;
			quickPlayUI.gameObject.SetActive (true);
		}
	}
	
	/// <summary>
	/// A started custom game goes straight to preparation with a local countdown; an unstarted one
	/// hides the garage and opens the custom room panel for this room.
	/// </summary>
	void OnJoinCustomRoom(Room room)
	{
		if (room.GetVariable("gameStarted").GetBoolValue())
		{
			OverloadSFS.uServerPort = room.GetVariable("port").GetIntValue();
			OverloadSFS.uServerHost = room.GetVariable("host").GetStringValue ();
			prepareBattleUI.gameObject.SetActive(true);
			prepareBattleUI.ManualCountDown(SGConfigManager.configUtility.record.timeManualCountdown);
		}
		else
		{
			gameModeUI.SetActive(false);
			mainGarageUI.SetActive(false);			
			characterList.SetActive(false);
			cameraOrbit.enabled = false;
			listCustomRoomUI.gameObject.SetActive(false);
			customRoomUI.gameObject.SetActive(true);
			customRoomUI.InitRoom(sfs.MySelf, room);
		}
	}
	
	/// <summary>
	/// Dispatches on the joined room's group. Joining the lobby releases the wait loop in Start;
	/// game room groups set the game mode both here and on MainGameObserver before the room is
	/// opened.
	/// </summary>
	void OnRoomJoin(BaseEvent evt)
	{
		Room room = (Room)evt.Params["room"];
		switch (room.GroupId)
		{
			case "lobby":
				isJoinedLobbyRoom = true;
				
				if(isReConnect)
				{
					// The rejoin request is sent only when a previous room id is stored and
					// differs from the lobby just joined; otherwise the loading overlay is simply
					// hidden.
					if(room.Id != lastRoomId && lastRoomId != -1)
					{
						ISFSObject data = new SFSObject();
						data.PutInt("roomId", lastRoomId);
						ExtensionRequest request = new ExtensionRequest("rejoinRoom", data);
					
					    sfs.Send(request);
						
						isReConnect = false;
						lastRoomId = -1;
					}
					else
					{
						UIManager.HideLoading();
					}
				}
				break;
			
			case "quicksolo":
				// SoloDeathMatch is the default; a gameMode variable on the room replaces it, and
				// only then is currentGameMode updated as well.
				MainGameObserver.gameMode = GameMode.SoloDeathMatch;
				if (room.ContainsVariable("gameMode"))
				{
					int gModeFromRoom = room.GetVariable("gameMode").GetIntValue();
					MainGameObserver.gameMode = (GameMode)gModeFromRoom;
					currentGameMode = (GameMode)gModeFromRoom;
				}
				OnJoinQuickRoom(room);
				break;
		
			case "customsolo":
				currentGameMode = GameMode.SoloDeathMatch;
				MainGameObserver.gameMode = GameMode.SoloDeathMatch;
				OnJoinCustomRoom(room);
				break;
			
			case "customteam" :
				currentGameMode = GameMode.TeamDeathMatch;
				MainGameObserver.gameMode = GameMode.TeamDeathMatch;
				OnJoinCustomRoom(room);
				break;
		
			case "customteamcapture":
				currentGameMode = GameMode.CaptureThePoint;
				MainGameObserver.gameMode = GameMode.CaptureThePoint;
				OnJoinCustomRoom(room);
				break;
		}
	}	
	
	/// <summary>
	/// Any failed join sends the player back to login if they are not in the lobby; otherwise the
	/// failure only hides the loading overlay.
	/// </summary>
	void OnRoomJoinError(BaseEvent evt)
	{
		Room currentRoom = sfs.RoomManager.GetRoomByName("The Lobby");
		if(currentRoom == null)
		{		
			OverloadSFS.Instance.ForceBackToLogin();
		}
		UIManager.HideLoading();
	}

    /// <summary>
    /// Lobby arrivals are forwarded only while the custom room panel is open; arrivals in custom
    /// rooms always go to it, and quick play arrivals are ignored.
    /// </summary>
    void OnUserEnterRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];
        switch (room.GroupId)
        {
            case "lobby":
				if(customRoomUI.gameObject.activeSelf)
				{
					customRoomUI.OnUserEnterLobby(evt);
				}				
                break;
		
			case "quicksolo":						
				break;
		
			case "customsolo":
			case "customteam":
			case "customteamcapture":
				customRoomUI.OnUserEnterRoom(evt);
				break;
        }
    }

    /// <summary>
    /// When the local user leaves a game room, every room panel is closed and the garage state
    /// matching the room group is restored; when someone else leaves, the event is forwarded like
    /// in OnUserEnterRoom.
    /// </summary>
    void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];
        if(user.IsItMe)
        {	
			// Removes the room from the client's joined list when it is the most recently joined
			// one.
			if(sfs.LastJoinedRoom == room)
			{
				sfs.RemoveJoinedRoom(room);
			}

			if(room.GroupId != "lobby")
			{
				if(customRoomUI.gameObject.activeSelf)
				{
					customRoomUI.isQuittingRoom = false;
					customRoomUI.imgMap.gameObject.SetActive(false);
					customRoomUI.gameObject.SetActive(false);
				}

				if(prepareBattleUI.gameObject.activeSelf)
				{
					prepareBattleUI.OnQuitPrepareBattleUI(false);
				}
				
				switch (room.GroupId)
				{
					case "quicksolo":
					    quickPlayUI.gameObject.SetActive(false);			
						break;	
					case "customsolo":
					case "customteam":
					case "customteamcapture":
						// Leaving a custom room returns the player to the custom room list, not to
						// the main garage.
						customRoomUI.gameObject.SetActive(false);
						listCustomRoomUI.gameObject.SetActive(true);
				        lbGameMode.text = string.Empty;
				        lbRoomID.text = string.Empty;
						btnMenu.SetActive(false);
						break;
					default:
						break;
				}
			}
        }
        else
        {
            switch (room.GroupId)
            {
                case "lobby":
					if(customRoomUI.gameObject.activeSelf)
					{
						customRoomUI.OnUserExitLobby(evt);
					}
					break;
			
				case "quicksolo":					
					break;
				
				case "customsolo":
				case "customteam":
				case "customteamcapture":
					customRoomUI.OnUserExitRoom(evt);
					break;
            }
        }
	}

	/// <summary>
	/// Public messages carry a one-digit code as their first character; a non-digit gives code 0.
	/// Code 2 goes to the preparation panel while it is open; everything else goes to the custom
	/// room panel and, unless it is an 'r' or 'i' message, also becomes a lobby chat line.
	/// </summary>
	void OnPublicMessage(BaseEvent evt)
	{
		string message = (string)evt.Params["message"];

		int code = 0;
		int.TryParse(message[0]+"", out code);
		message = message.Remove(0, 1);

		if(prepareBattleUI.gameObject.activeSelf && code == 2)
		{
			prepareBattleUI.OnPublicMessage(evt, message);
		}
		else
		{
			customRoomUI.OnPublicMessage(evt, message);
			
			if (message[0] == 'r' || message[0] == 'i')
			    return;
        
			// Drops one more leading character from the text before it is shown in chat.
			message = message.Remove(0, 1);
			User sender = (User)evt.Params["sender"];
			// The sender's own lines are green and other players' lines blue, with the nickname
			// read from the sender's NICK_NAME variable.
			string chatContent = string.Format("<color={0}>{1}:</color> {2}", sender.IsItMe ? "#00FF00" : "#3B9EFFFF", sender.GetVariable("NICK_NAME").GetStringValue(), message);
			ChatLobbyUI.logChat += chatContent + "\n";
			ChatLobbyUI.latestChat = chatContent;
			// logChat ends with a newline, so Split returns one more element than there are lines.
			// Example with MAX_LINE_CHAT 3: after three messages Split gives 4, which is greater
			// than 3, so the oldest line is dropped and two remain. Only one line is dropped per
			// message.
			if(ChatLobbyUI.logChat.Split('\n').Length > GameConst.MAX_LINE_CHAT)
			{
				int stringIndex = ChatLobbyUI.logChat.IndexOf('\n');
				ChatLobbyUI.logChat = ChatLobbyUI.logChat.Substring(stringIndex + 1); 
			}
			lbLastestMsg.text = chatContent;

			// Appends straight to the chat dialog when it is shown; otherwise the notice icon is
			// lit until OnClickedChatUI clears it.
			if (UISingleton<UIDialogManager>.Instance.DialogState.ContainsKey (UIDialogName.ChatLobbyUI) && 
            UISingleton<UIDialogManager>.Instance.DialogState [UIDialogName.ChatLobbyUI].state == DialogState.Shown) 
            {
				(UISingleton<UIDialogManager>.Instance.DialogState [UIDialogName.ChatLobbyUI] as ChatLobbyUI).AddChatContent (chatContent, sender.IsItMe);
			} else 
            {
				notiChatLobby.SetActive(true);
			}
		}
	}

	void OnUserVarUpdate(BaseEvent evt)
	{
		return;
	}

	#endregion

	#region Invitation

	/// <summary>
	/// Duplicate ids are ignored. The popup and icon animations restart only while the popup label
	/// is inactive, but the count text is updated each time.
	/// </summary>
	void HandleOnNewInvitation(CWInvitation invitation)
	{
		if (dictInvitations.ContainsKey(invitation.id))
		{
			return;
		}

		dictInvitations.Add(invitation.id, invitation);
        UpdateNumInviteList(true);

		if (!lbPopupInvitation.gameObject.activeSelf)
		{
			animPopup.enabled = true;
			animPopup.Play("PopupInvitation", -1, 0);
			animIconInvitation.enabled = true;	
			animIconInvitation.Play("NoticeInvitation", -1, 0);
		}

		lbPopupInvitation.text = "<color=#00ff00>" + dictInvitations.Count + "</color> Invitation(s)";
	}
	#endregion

	#region Join Room
	
	/// <summary>
	/// Sends the join request with the selected car and support skill; the server's answer arrives
	/// in OnExtensionResponse under "joinCustomRoom".
	/// </summary>
	public void JoinRoom(int roomID)
	{
		ISFSObject obj = new SFSObject();
		obj.PutInt("RoomID", roomID);
		obj.PutInt("car_chosen", CarListComp.selectedIdxCar);
		obj.PutInt("support_skill", SkillListComp.idSkillChosen);
		ExtensionRequest request = new ExtensionRequest("joinCustomRoom", obj);
		if(OverloadSFS.Instance.SFS != null)
		{
			OverloadSFS.Instance.SFS.Send(request);
		}
		else
		{
			OverloadSFS.Instance.ShowNetworkError();
		}
	}
	#endregion

	#region Events Unity
    /// <summary>
    /// Chooses the back button for whichever panel is open, checked in the order listed; the first
    /// match wins. With no panel recognised, the garage view and back button 0 are restored.
    /// </summary>
    public void OnButtonBackInventoryClicked()
    {
		if (gameModeUI.activeSelf) 
		{ 
			characterList.SetActive (false);
			// A quick play search running behind the game mode screen keeps the garage back state
			// (0); otherwise the game mode back button (3) is shown.
			if(quickPlayUI.gameObject.activeInHierarchy)
			{
				SetActiveBackButton(0);
			    cameraOrbit.enabled = true;
			}
			else
			{
				SetActiveBackButton(3);
				cameraOrbit.enabled = true;
			}

		} else if (prepareBattleUI.gameObject.activeSelf)
		{
			SetActiveBackButton(7);
			characterList.gameObject.SetActive(true);
			OnShowUnlockSkinButton();
		} else if (listCustomRoomUI.gameObject.activeSelf)
		{
			SetActiveBackButton(4);
		} else if (customRoomUI.gameObject.activeSelf)	
		{
			SetActiveBackButton(2);
		} else if (chipMenuUI.gameObject.activeInHierarchy)
		{
			SetActiveBackButton(9);
			chipMenuUI.UpdateChipMenuUI();
		} else if (skillUI.gameObject.activeInHierarchy)
		{
			// Unapplied skill changes trigger a save prompt: Yes applies them, No reloads the
			// learned skills for the current page and disables both buttons; either way the garage
			// view comes back afterwards.
			if (skillUI.ButtonApply.interactable)
			{
				UIManager.ShowMessage("Do you want to save your changes?", "Skill", MessageBox.Buttons.YesNo, callback => {
					if(callback == MessageBox.DialogResult.Yes)
					{
						skillUI.OnButtonApplyClicked();
					}
					if(callback == MessageBox.DialogResult.No)
					{
						skillUI.GetLearnedSkillData(skillUI.PageList.tableID);
						skillUI.ButtonApply.interactable = false;
						skillUI.ButtonAdd.interactable = false;
					}
					SetActiveBackButton(0);
					SetActiveGarageModel(true);
					return true;
				});
			}
			else
			{
				SetActiveBackButton(0);
				SetActiveGarageModel(true);
			}
		} 
		else 
    	{
			SetActiveBackButton(0);
			SetActiveGarageModel(true);
		}
    }

	/// <summary>
	/// Same save prompt for the chip menu; the garage returns through ShowGarage whichever answer
	/// is picked.
	/// </summary>
	public void OnButtonBackChipMenuClicked()
	{
		if (chipMenuUI.ButtonApply.interactable)
			{
				UIManager.ShowMessage("Do you want to save your changes?", "Equip Chip", MessageBox.Buttons.YesNo, callback => {
					if(callback == MessageBox.DialogResult.Yes)
					{
						chipMenuUI.OnClickedActionButton("Apply");
					}
					StartCoroutine(ShowGarage());
					return true;
				});
			}
			else
			{
				StartCoroutine(ShowGarage());
			}
	}

	/// <summary>
	/// Waits 0.2 seconds before hiding the chip menu and restoring the garage.
	/// </summary>
	IEnumerator ShowGarage()
	{
		yield return new WaitForSeconds (0.2f);
		chipMenuUI.gameObject.SetActive(false);
		SetActiveBackButton(0);
		SetActiveGarageModel(true);
	}

	public void OnClickedChatUI()
	{
		UIManager.ShowDialog(UIDialogName.ChatLobbyUI);
		notiChatLobby.SetActive(false);
	}

	public void OnClickedMenuButtons()
	{
		SetActiveGarageModel(false);
	}

	public void OnClickedExitOffline()
	{
		SGSceneManager.LoadLevel("scene_login");
	}

	public void OnClickedInviteList()
	{
		UIManager.ShowDialog(UIDialogName.InviteUI);
	}

	public void OnClickedCloseChatInviteUI()
	{
	}

	/// <summary>
	/// Offline play skips game mode selection and opens the preparation panel with the character
	/// list; online play opens the game mode screen instead.
	/// </summary>
	public void OnClickedButtonPlay()
	{
		if(isOfflineMode)
		{
			mainGarageUI.SetActive(false);
			prepareBattleUI.gameObject.SetActive(true);
			characterList.SetActive(true);
			characterListComp.unlockMenu.SetActive(false);
		}
		else
		{
			mainGarageUI.SetActive(false);
			characterList.SetActive(false);
			characterListComp.unlockMenu.SetActive(false);
			gameModeUI.SetActive(true);
		}
		btnMenu.SetActive(false);
	}

	/// <summary>
	/// Blank or whitespace-only input is not sent. The "0" prefix is the code digit that
	/// OnPublicMessage strips from each public message.
	/// </summary>
	public void OnSubmitChatLobby()
	{
		if(inputChatLobby.text.Trim() != string.Empty)
		{
			sfs.Send(new PublicMessageRequest("0"+inputChatLobby.text));
			inputChatLobby.text = string.Empty;	
		}
	}

	public void OnClickedChangeSkin(int stepChanged)
	{
		carListComp.LoadSkinCarModel();
	}

	void Ping()
	{
		if(sfs != null)
		{
			ISFSObject pingData = new SFSObject();
			ExtensionRequest request = new ExtensionRequest("customPingPong", pingData);
			sfs.Send(request);
		}
	}

	/// <summary>
	/// Adds one second and formats it as mm:ss. Example: 125 gives "02:05". Minutes are not
	/// wrapped, so 3725 gives "62:05".
	/// </summary>
	void InvokeTimeCountUp()
	{
		curTimeCountUp++;
		int m = curTimeCountUp / 60;
		string minute = m >= 10 ? m + string.Empty : "0" + m;
		int s = curTimeCountUp % 60;
		string second = s >= 10 ? s + string.Empty : "0" + s;
		lbTimeCountUp.text = minute + ":" + second;
	}

	public void OnButtonDailyQuestClicked()
	{
		UIManager.ShowDialog(UIDialogName.DailyQuestUI);
	}

	public void OnButtonBoostExpClicked()
	{
		UserInfoController.Instance.OnClickedActionButton("ToggleBoostExp");
		CountDownExpiredItemUI.instance.lbExpiredCoinBoostItem.gameObject.SetActive(false);
		CountDownExpiredItemUI.instance.lbExpiredExpBoostItem.gameObject.SetActive(true);
	}

	public void OnButtonBoostCoinClicked()
	{
		UserInfoController.Instance.OnClickedActionButton("ToggleBoostCoin");
		CountDownExpiredItemUI.instance.lbExpiredCoinBoostItem.gameObject.SetActive(true);
		CountDownExpiredItemUI.instance.lbExpiredExpBoostItem.gameObject.SetActive(false);
	}

	public void OnButtonPackagesClicked()
	{
		UserInfoController.Instance.OnClickedActionButton("TogglePackage");
	}

	public void OnButtonMembershipClicked()
	{
		UserInfoController.Instance.OnClickedActionButton("ToggleMembership");
	}

	public void OnButtonMailBoxClicked()
	{
		UIManager.ShowDialog(UIDialogName.MailboxUI);
	}

	/// <summary>
	/// Nothing happens when no rewarded video is ready; the outcome arrives in HandleShowResult.
	/// </summary>
	public void OnButtonVideoReward()
	{
		if(Advertisement.IsReady("rewardedVideo"))
		{
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;
			Advertisement.Show("rewardedVideo", options);
		}
	}

	public void OnButtonLikeUs()
	{
		Application.OpenURL("https://www.facebook.com/examplegamepage");
		// The reward is requested from the server; on success the like button hides and the gem
		// amount from reward video config 1 is shown in the mail popup.
		OverloadSFS.Instance.Request<RewardLikeFBResponse>(new RewardLikeFBRequest(), (res, state, unit) => {
			if (state == SGSFRequestUnit.State.Completed) {
				if (res.ErrorCode == 0) {
					Debug.Log ("Reward Like Us");
                	btnLikeUs.gameObject.SetActive(false);

					var conf = SGConfigManager.configRewardVideo.GetConfigByID(1);
					var reward = new GiftReward(0, conf.gemRewardLikeFB, 0, 0, 0, 0, 0, 0, 0, 0);
					UIManager.ShowDialog(UIDialogName.PopupMailContent);
					MailContentPopup.Instance.InitContent(0, "YOU GOT", string.Empty, TypeAccess.Private, TypeBox.MembershipReward, reward);
					MailContentPopup.Instance.buttonOK.SetActive(true);
					MailContentPopup.Instance.buttonClose.SetActive(false);
					MailContentPopup.Instance.buttonClaim.SetActive(false);
					MailContentPopup.Instance.ShowUI();
				}
				else {
					Debug.LogErrorFormat("[ErrorCode = {0}]", res.ErrorCode);
				}
			}
		});
	}

	/// <summary>
	/// Only a finished video grants the reward and restarts the waiting period; skipped and failed
	/// views change nothing.
	/// </summary>
	public void HandleShowResult(ShowResult result)
	{
		switch(result)
		{
			case ShowResult.Finished:
			    RewardVideo();
				SaveTimeGetReward();
				break;
			case ShowResult.Skipped:
				break;
			case ShowResult.Failed:
				break;
		}
	}

	/// <summary>
	/// Hides the video button, then shows it again only when a video is ready and enough minutes
	/// have passed since the stored time. With no stored time, the current time is saved and the
	/// button may show right away.
	/// </summary>
	void CheckRewardTime()
	{
		btnVideoReward.SetActive(false);
		if (!PlayerPrefs.HasKey(REWARD))
		{
			PlayerPrefs.SetString(REWARD, System.DateTime.Now.ToString());
			PlayerPrefs.Save();
			btnVideoReward.SetActive(Advertisement.IsReady("rewardedVideo"));
		}
		else
		{
			string dateSave = PlayerPrefs.GetString(REWARD);
			// The time is saved and parsed with DateTime's default formatting on both sides.
			System.DateTime dateTimeSave = System.DateTime.Parse(dateSave);
			// TotalMinutes counts the whole span, including hours and days.
			int timePass = (int)System.DateTime.Now.Subtract(dateTimeSave).TotalMinutes;
			if (timePass >= SGConfigManager.configRewardVideo.GetConfigByID(1).enableTime)
			{
				btnVideoReward.SetActive(Advertisement.IsReady("rewardedVideo"));
			}
		}
	}

	void SaveTimeGetReward()
	{
		// Stores the current time, so the next check measures time passed since the reward.
		System.DateTime timeGetReward = System.DateTime.Now;
		PlayerPrefs.SetString(REWARD, timeGetReward.ToString());
		PlayerPrefs.Save();
		// Invoke takes seconds, so this re-check runs after enableTime seconds although enableTime
		// is measured in minutes.
		Invoke("CheckRewardTime", SGConfigManager.configRewardVideo.GetConfigByID(1).enableTime);
	}
	
	public void ShowNewsPopup(int idPopup)
	{
		StartCoroutine (ShowNewsPopup_coroutine (idPopup));
	}

	/// <summary>
	/// Waits two frames before choosing. With -1 the first available entry that passes
	/// CheckShowPopup is shown. For a given id, the scan starts at that entry; the first entry from
	/// there on that passes the check causes idPopup itself to be shown.
	/// </summary>
	IEnumerator ShowNewsPopup_coroutine(int idPopup){
		yield return 0;
		yield return 0;
		if (idPopup == -1) {
			for (int i = 0; i < SGConfigManager.configNewsPopup.listAvaiable.Count; i++) {
				var id = SGConfigManager.configNewsPopup.listAvaiable[i].id;
				if (CheckShowPopup (id)) {
					StartCoroutine (GetImageAndShowNewsPopup_Coroutine (id));
					break;
				}
			}
		} else {
			bool foundId = false;
			for (int i = 0; i < SGConfigManager.configNewsPopup.listAvaiable.Count; i++) {
				if(idPopup == SGConfigManager.configNewsPopup.listAvaiable[i].id)
					foundId = true;
				if (foundId) {
					if (CheckShowPopup (SGConfigManager.configNewsPopup.listAvaiable[i].id)) {
						StartCoroutine (GetImageAndShowNewsPopup_Coroutine (idPopup));
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Fetches every image listed in the entry's newsImage field, split on ';', then opens the news
	/// dialog. Failed downloads add null, so the count still reaches the number of URLs; textures
	/// are listed in the order their callbacks run.
	/// </summary>
	IEnumerator GetImageAndShowNewsPopup_Coroutine(int newsId){
		var conf = SGConfigManager.configNewsPopup.GetConfigByID (newsId);
		if (conf != null) {
			List<Texture2D> listTexture = new List<Texture2D> ();
			var listImgUrl = conf.newsImage.Trim ().Split (';');
			for (int i = 0; i < listImgUrl.Length; i++) {
				Utils.GetImageFromUrl (this.GetComponent<MonoBehaviour>(), listImgUrl [i], (cb) => {
					if (cb)
						listTexture.Add (cb);
					else
						listTexture.Add (null);
				});
			}
			// Waits frame by frame until every image callback has added its entry.
			while (listTexture.Count < listImgUrl.Length) {
				yield return null;
			}
			var par = new NewsPopupParameters();
			par.configId = newsId;
			par.listTexture = listTexture;
			UIManager.ShowDialog(UIDialogName.NewsUIDialog,par);
		}
	}
	
	/// <summary>
	/// Returns true when no news data is stored, when the id has no stored entry, or when its
	/// stored time is earlier than now; the stored time is parsed with the fixed format dd/MM/yyyy
	/// HH:mm:ss and en-US culture.
	/// </summary>
	private bool CheckShowPopup(int newsId){
		var NewsDataStr = SGLocalDataManager.LoadData<string> (LocalDataType.TimeShowNews);
		if (!string.IsNullOrEmpty (NewsDataStr)) {
			var newsData = JsonReader.Deserialize <NewsPopupData> (NewsDataStr);
			if (newsData.listID.Contains (newsId)) {
				var index = newsData.listID.FindIndex ((r) => {
					return r == newsId;
				});

				// listID and listTimeShow are parallel lists, so the index found for the id
				// selects its time.
				var valueTime = newsData.listTimeShow [index];
				var dt = System.DateTime.ParseExact (valueTime, "dd/MM/yyyy HH:mm:ss", new CultureInfo ("en-US", true));
				if (System.DateTime.Compare (dt, System.DateTime.Now) < 0) {
					// can show
					return true;
				} else
					return false;
			} else {
				// not shown before, so it can show
				return true;

			}
		} else {
			return true;
		}
	}
	
	#endregion
	
	#region Reward Video

	/// <summary>
	/// Asks the server to grant the video reward and, on success, shows the gem amount returned in
	/// res.userGem in the mail popup.
	/// </summary>
	public void RewardVideo()
	{
		OverloadSFS overloadSFS = OverloadSFS.Instance;
		RewardVideoRequest rewardVideoRequest = new RewardVideoRequest();
		overloadSFS.Request<RewardVideoResponse>(rewardVideoRequest, (res, state, unit) => {
			if (state == SGSFRequestUnit.State.Completed) 
			{
				if (res.ErrorCode == 0) 
				{
					Debug.Log ("Reward Video");
					
					TypeAccess typeAccess = TypeAccess.Private;
					GiftReward reward = new GiftReward(0, res.userGem, 0, 0, 0, 0, 0, 0, 0, 0);
					MailContentPopup.Instance.InitContent(0, "Reward", string.Empty, typeAccess, TypeBox.MembershipReward, reward);
					MailContentPopup.Instance.buttonOK.SetActive(true);
					MailContentPopup.Instance.buttonClaim.SetActive(false);
					MailContentPopup.Instance.lbTitle.text = "You Got";
					MailContentPopup.Instance.lbContent.text = string.Empty;
					MailContentPopup.Instance.ShowUI();
				}
				else {
					Debug.LogErrorFormat("[ErrorCode = {0}]", res.ErrorCode);
				}
			}
		});
	}
	#endregion
	
	/// <summary>
	/// Shows the unlock menu only when the skin list is active and the selected skin is not owned;
	/// skin index 0 never shows it.
	/// </summary>
	public void OnShowUnlockSkinButton()
	{
		if (!characterListComp.skinList.isActiveAndEnabled)
		    return;
			
		if(!characterListComp.skinList.listOwnedSkin.Contains(characterListComp.skinList.configSkins[SkinListComp.selectedIdxSkin].id)
        && SkinListComp.selectedIdxSkin != 0 && characterListComp.skinList.gameObject.activeSelf)
        {
            characterListComp.unlockMenu.SetActive(true);
        }
	}

	/// <summary>
	/// Shows or hides the garage panel and character list together; the orbit camera follows, so it
	/// does not react to input while other panels are open.
	/// </summary>
	public void SetActiveGarageModel(bool isActive)
	{
		mainGarageUI.SetActive(isActive);
		characterList.SetActive(isActive);
		if(cameraOrbit != null)
		{
			cameraOrbit.enabled = isActive;
		}
	}

	/// <summary>
	/// Also toggles the UI canvas and UI camera, for hiding the whole garage rather than just the
	/// model view.
	/// </summary>
	public void SetActiveGarageUI(bool isActive)
	{
		SetActiveGarageModel(isActive);
		canvasGroupObj.SetActive(isActive);
		cameraUI.enabled = isActive;
	}

	/// <summary>
	/// Exactly one back button ends up active; an index outside the array, such as -1, leaves all
	/// of them inactive.
	/// </summary>
	public void SetActiveBackButton (int index) 
	{	
		for (int i = 0; i < BackButtons.Length; i++)
			BackButtons [i].SetActive (i == index);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		Debug.Log("Paused = " + pauseStatus);
		if(pauseStatus)
		{
	    }
		else
		{
			// On resume, a lost connection sends the player back to login. Offline practice is
			// left where it is.
			if(!isOfflineMode && (sfs == null || !sfs.IsConnected))
			{
				UIManager.ShowLoading();
				OverloadSFS.Instance.ForceBackToLogin();
			}
		}
	}

	#region Listener

	/// <summary>
	/// Hooks the on-screen values to the player's property and statistics change events, and the
	/// escape key and chat join button to this controller. Statistics is dereferenced whenever
	/// PlayerMe exists.
	/// </summary>
	private void AddListeners()
	{
		if(Singleton<SGPlayersManager>.Instance.PlayerMe != null)
		{
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.coinChanged += CoinChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.gemChanged += GemChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.expChanged += ExpChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.levelChanged += LevelChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootCommonChanged += LootCommonChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootRareChanged += LootRareChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.remainStackEpicChanged += RemainStackEpicChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.scrapChanged += ScrapChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.craftSkinChanged += CraftSkinChange;
			
			Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.scoreChanged += UserScoreChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.rankChanged += UserRankChanged;
		}

		// invitation may still be null here; see the note in Start.
		if (invitation != null)
		{
			invitation.OnNewInvitation += HandleOnNewInvitation;
		}
		UIManager.OnEscapePressed += OnEscapePressed;

		ChatLobbyUI.OnClickJoinRoom += JoinRoom;
	}

	/// <summary>
	/// Mirrors AddListeners and also drops the extension response handler added in
	/// SubscribeDelegates; it is safe to call when nothing is registered, which Start relies on.
	/// </summary>
	private void RemoveListeners()
	{
		if(Singleton<SGPlayersManager>.Instance.PlayerMe != null)
		{
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.coinChanged -= CoinChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.gemChanged -= GemChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.expChanged -= ExpChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.levelChanged -= LevelChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootCommonChanged -= LootCommonChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.lootRareChanged -= LootRareChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.remainStackEpicChanged -= RemainStackEpicChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.scrapChanged -= ScrapChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Property.craftSkinChanged -= CraftSkinChange;

			Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.scoreChanged -= UserScoreChanged;
			Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.rankChanged -= UserRankChanged;
		}

		if(OverloadSFS.Instance != null)
		{
			OverloadSFS.Instance.OnExtensionResponseListener -= OnExtensionResponse;
		}

		if (invitation != null)
		{
			invitation.OnNewInvitation -= HandleOnNewInvitation;
		}
		UIManager.OnEscapePressed -= OnEscapePressed;

		ChatLobbyUI.OnClickJoinRoom -= JoinRoom;
	}

	public void ActiveButtonPlay(bool isActive)
	{
		if(isActive)
		{
			btnPlay.SetActive(true);
		}
		else
		{
			btnPlay.SetActive(false);
		}
		
	}
	#endregion

	/// <summary>
	/// Shows or hides every top toggle; offline mode hides them all in Start.
	/// </summary>
	public void SetActiveTopToggle(bool active)
	{
		for(int i = 0; i < listTopToggle.Length; i++)
		{
			listTopToggle[i].SetActive(active);
		}
	}
}
