/*
 * Connects to a SmartFoxServer client held by OverloadSFS, logs in with a fixed uid, then offers
 * one method per server action: match rewards, skills, loot boxes, chips, skins, boosts, tutorial
 * progress, gift codes and a few account calls. Start begins the connection and registers
 * handlers. OnConnection sends the SmartFox login, and OnLogin builds the local player and issues
 * a second login request whose reply fills player data and, in the garage scene, refreshes the
 * currency, level and experience display. The other public methods each pass a request either to
 * OverloadSFS.Instance.Request with a callback and a 15 timeout, or to SendMessageToServer with no
 * reply handling. Every callback ignores states other than Completed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using RALNEREX.SFS2X.Network;

public class TestNetwork : MonoBehaviour
{
	/// <summary>
	/// Static handle set in Awake; each TestNetwork that wakes overwrites it, so with several in a
	/// scene the last one to run Awake is the one reached here.
	/// </summary>
	public static TestNetwork instance;
	/// <summary>
	/// Display-name override read by OnLogin; while it stays empty the server-side user name is
	/// used instead.
	/// </summary>
	private string nickname = string.Empty;
	/// <summary>
	/// Used as the SmartFox login user name in OnConnection and as the target of GetUserInfo and
	/// UpdateLimitMatches; being public, a value set in the Inspector replaces this default.
	/// </summary>
	public string uid = "00000000-0000-4000-8000-000000000001";

	// Use this for initialization
	void Awake()
	{
		instance = GetComponent<TestNetwork>();
	}

	/// <summary>
	/// Client taken from OverloadSFS in Start; it stays null until then, which is what OnDisable
	/// checks before unregistering.
	/// </summary>
	Sfs2X.SmartFox sfs;

	void Start()
	{
		OverloadSFS.Instance.Connect();
		// Read after Connect is called, so sfs is whatever client OverloadSFS holds once the
		// connection attempt has begun.
		sfs = OverloadSFS.Instance.SFS;

		// These three handlers are the only ones this class registers, and OnDisable removes
		// exactly the same set.
		sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
		sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
	}

	void OnDisable()
	{
		// If the component is disabled before Start has run, sfs is still null and there is
		// nothing to unregister.
		if (sfs != null)
		{
			sfs.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
			sfs.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
			sfs.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		}
	}

	public void OnConnection(BaseEvent evt)
	{
		// The connection event reports its outcome as a boolean under "success"; on failure the
		// reason is read from "errorMessage".
		bool success = (bool)evt.Params["success"];

		if (success)
		{
			Debug.Log("Connect SFS success");

			// Logs in with uid as the user name, an empty password and the zone set on
			// OverloadSFS; the result comes back through OnLogin or OnLoginError.
			sfs.Send(new Sfs2X.Requests.LoginRequest(uid, string.Empty, OverloadSFS.Instance.zone));
		}
		else
		{
			// On a failed connection the OverloadSFS subscriber state is reset before the error is
			// logged.
			OverloadSFS.Instance.ResetSubcriber();
			Debug.LogError("cannot connect to server" + (string)evt.Params["errorMessage"]);
		}
	}

	private void OnLogin(BaseEvent evt)
	{
		User user = (User)evt.Params["user"];
		Debug.Log("User " + user.Name + " login SFS Success!");
        // This local shadows the field: with the field empty and user.Name "abc", both name
        // arguments below become "abc".
        var nickname = this.nickname == string.Empty ? user.Name : this.nickname;
        // The local player record is created before the follow-up request, so the callback below
        // can write into PlayerMe.
        Singleton<SGPlayersManager>.Instance.CreatePlayerMe(user, nickname, nickname, string.Empty, string.Empty, 0);
        // Second-stage login carrying the device language as the enum's name (for example
        // "English"); its reply supplies the stored nickname and user data.
        OverloadSFS.Instance.Request<LoginViaGuessResponse>(new LoginViaGuessRequest(Application.systemLanguage.ToString()), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.NONE)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname = res.nickname;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.SetUserDataFromLogin(res.userdata);
                    // Labels are refreshed only when the active scene is "scene_garage" and its
                    // controller exists; in any other scene the data is stored but no UI is
                    // touched.
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "scene_garage")
                    {
                        if (ManualSingletonMono<GarageSceneController>.Instance != null)
                        {
                            ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.lbCoin.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin.ToString();
                            ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.lbGem.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem.ToString();
                            ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.lbLevel.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level.ToString();
                            ManualSingletonMono<GarageSceneController>.Instance.ExpChanged(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp);
                        }
                    }
                }
                else
                {
                    // Any code other than NONE is shown to the player with the code in the message
                    // text.
                    UIManager.ShowMessage(string.Format("Something went wrong (ErrorCode = {0})", res.ErrorCode));
                }
            }
        }, timeout: 15);
    }
    
	private void OnLoginError(BaseEvent evt)
	{
		string errorMessage = (string)evt.Params["errorMessage"];
		// Login errors are only logged; nothing here retries.
		Debug.LogError("Login failed: " + errorMessage);
	}
    
    /// <summary>
    /// Builds a match-reward message for a single player: every array holds exactly one entry, so
    /// index 0 of each lines up with the uid in the first array. The uid parameter shadows the
    /// field.
    /// </summary>
    public void RewardEXP(string uid, int countKill, int killStreak, int countAssist, int timePlayed, int carId)
    {
        ISFSArray sfsArrayUidPlayer = new SFSArray();
        sfsArrayUidPlayer.AddUtfString(uid);

        ISFSArray sfsArrayKillTeams = new SFSArray();
        // The short casts wrap for values above 32767; for example a timePlayed of 40000 is sent
        // as -25536.
        sfsArrayKillTeams.AddShort((short)countKill);

        // Ranking is fixed at 1, the quit flag at 0, the table at 1000 and the team at 2, whatever
        // the match was.
        ISFSArray sfsArrayRankings = new SFSArray();
        sfsArrayRankings.AddShort((short)1);

        ISFSArray sfsArrayKillStreaks = new SFSArray();
        sfsArrayKillStreaks.AddShort((short)killStreak);

        ISFSArray sfsArrayAssists = new SFSArray();
        sfsArrayAssists.AddShort((short)countAssist);

        ISFSArray sfsArrayTimePlayeds = new SFSArray();
        sfsArrayTimePlayeds.AddShort((short)timePlayed);

        ISFSArray sfsArrayHasQuits = new SFSArray();
        sfsArrayHasQuits.AddByte((byte)0);

        ISFSArray sfsArrayCarIds = new SFSArray();
        sfsArrayCarIds.AddInt(carId);

        ISFSArray sfsArrayTables = new SFSArray();
        sfsArrayTables.AddInt(1000);

        ISFSArray sfsArrayTeams = new SFSArray();
        sfsArrayTeams.AddInt(2);

        // Sent without a callback, so no server reply is handled here.
        OverloadSFS.Instance.SendMessageToServer(new MessageRequestRewardMatch(false, false, sfsArrayUidPlayer	//all users
                                                                               , sfsArrayKillTeams
                                                                               , sfsArrayRankings
                                                                               , sfsArrayKillStreaks
                                                                               , sfsArrayAssists
                                                                               , sfsArrayTimePlayeds
                                                                               , sfsArrayHasQuits
                                                                               , sfsArrayCarIds
                                                                               , sfsArrayTables	//tất cả phòng arena: 1000
                                                                               , sfsArrayTeams));
    }
    
	/// <summary>
	/// Each dictionary entry is encoded as "key;value", so {3: 2} becomes the string "3;2"; entries
	/// are sent in the dictionary's enumeration order, and an empty dictionary sends an empty
	/// array.
	/// </summary>
	public void LearnedSkillRequest(int tableID, Dictionary<int, int> skill)
	{
		ISFSArray skillArray = new SFSArray();
		foreach (var item in skill)
		{
			skillArray.AddUtfString(item.Key + ";" + item.Value);
		}

		// Only the error code is acted on; the response's other content is not read.
		OverloadSFS.Instance.Request<LearnSkillResponse>(new LearnSkillRequest(tableID, skillArray), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{


				}
			}
		}, timeout: 15);
	}

	public void ResetSkill(int tableID)
	{
		OverloadSFS.Instance.Request<ResetSkillResponse>(new ResetSkillRequest(tableID), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
				}
				else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
				{
				}

			}
		}, timeout: 15);
	}

	// số lượng skill page player đã mua
	public void BuySkillPage(int skillPage)
	{
		// Of a completed reply, only the error code is logged.
		OverloadSFS.Instance.Request<BuySkillPageResponse>(new BuySkillPageRequest(skillPage), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{

				}
			}
		}, timeout: 15);
	}

	public void OpenLootBox(LootBoxType lootBoxType)
	{
		// Always asks to open one box of the given type.
		OverloadSFS.Instance.Request<OpenLootBoxResponse>(new OpenLootBoxRequest(lootBoxType, 1), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					// Each reward object is checked for "coin", then "newChip", then
					// "scrapConverted"; the first key found decides the branch, and an object with
					// none of them is skipped silently.
					for (int i = 0; i < res.arrReward.Size(); ++i)
					{
						ISFSObject sfsObjectReward = res.arrReward.GetSFSObject(i);
						if (sfsObjectReward.ContainsKey("coin"))
						{
							Debug.LogFormat("reward coin ne: {0}", sfsObjectReward.GetInt("coin"));
						}
						else if (sfsObjectReward.ContainsKey("newChip"))
						{
							Debug.LogFormat("reward new chip ne, ChipID = {0}", sfsObjectReward.GetInt("newChip"));
						}
						else if (sfsObjectReward.ContainsKey("scrapConverted"))
						{
							// A duplicate chip arrives as a nested object holding the chip id and
							// the scrap it was turned into.
							ISFSObject sfsObjectScrapConvert = sfsObjectReward.GetSFSObject("scrapConverted");
							int chipConvertID = sfsObjectScrapConvert.GetInt("chipConverted");
							int scrapReward = sfsObjectScrapConvert.GetInt("scrapReward");
							Debug.LogFormat("Reward chip {0} but had existed! -> convert to {1} scrap", chipConvertID, scrapReward);
						}
					}
				}
			}
		}, timeout: 15);
	}

	public void BuyLootBox(LootBoxType lootBoxType, int amount)
	{
		// Level-up boxes are refused locally, so no request is sent for them.
		if (lootBoxType == LootBoxType.LEVEL_UP)
		{
			Debug.LogWarning("Loot_Box_LevelUp can't buy");
			return;
		}

		OverloadSFS.Instance.Request<BuyLootBoxResponse>(new BuyLootBoxRequest(lootBoxType, amount), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					// openLoot is only logged; no box is opened from here.
					if (res.openLoot)
					{
						Debug.Log("Show Loot Box now");
					}
				}
			}
		}, timeout: 15);
	}

	public void EquipCarChip(int _carID, List<int> _listBodyChips, List<int> _listWeaponChips, List<int> _listSpecificChips)
	{
		// The three chip lists are passed to the request as given; an empty reply body is not
		// inspected.
		OverloadSFS.Instance.Request<EquipChipResponse>(new EquipChipRequest(_carID, _listBodyChips, _listWeaponChips, _listSpecificChips), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{

				}
			}
		}, timeout: 15);
	}

	public void UpgradeChip(int chipID)
	{
		OverloadSFS.Instance.Request<UpgradeChipResponse>(new UpgradeChipRequest(chipID), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{

				}
			}
		}, timeout: 15);
	}

	public void BreakChip(int chipID)
	{
		OverloadSFS.Instance.Request<BreakChipResponse>(new BreakChipRequest(chipID), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{

				}
			}
		}, timeout: 15);
	}

	public void UnlockSkin(int _groupID, List<int> _listCarSkinID, int _skinID, int _valueType, int _valueAmount)
	{
		// On success the new group id, gem total and skin crafting value from the server are
		// logged, not applied to the local player.
		OverloadSFS.Instance.Request<UnlockSKinReponse>(new UnlockSkinRequest(_groupID, _listCarSkinID, _skinID, _valueType, _valueAmount), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					Debug.Log("group id: " + res.groupID);
					Debug.Log("userGem: " + res.userGem);
					Debug.Log("userCraftSkin: " + res.userCraftSkin);
				}
			}

		}, timeout: 15);
	}

	public void BuyBoostItem(BoostItemType _boostItemType, int _boostItemID)
	{
		// The combined purchase reports both the exp and coin boost values; the two methods below
		// cover each boost alone.
		OverloadSFS.Instance.Request<BuyBoostItemResponse>(new BuyBoostItemRequest(_boostItemType, _boostItemID), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					Debug.Log("userGem: " + res.userGem);
					Debug.Log("boostExpItem: " + res.boostExpMatch);
					Debug.Log("boostCoinItem: " + res.boostCoinMatch);
					Debug.Log("boostExpriedExp " + res.boostExpriedExp);
					Debug.Log("boostExpriedCoin " + res.boostExpriedCoin);
				}
			}

		}, timeout: 15);
	}

	public void BuyBoostExpItem(int _boostExpItemID)
	{
		OverloadSFS.Instance.Request<BuyBoostExpItemResponse>(new BuyBoostExpItemRequest(_boostExpItemID), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					Debug.Log("userGem: " + res.userGem);
					Debug.Log("userBoostExpMatch: " + res.userBoostExpMatch);
					Debug.Log("userBoostExpriedExp: " + res.userBoostExpriedExp);
				}
			}

		}, timeout: 15);
	}

	public void BuyBoostCoinItem(int _boostCoinItemID)
	{
		OverloadSFS.Instance.Request<BuyBoostCoinItemResponse>(new BuyBoostCoinItemRequest(_boostCoinItemID), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				Debug.Log(res.ErrorCode);
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					Debug.Log("userGem: " + res.userGem);
					Debug.Log("userBoostCoinMatch: " + res.userBoostCoinMatch);
					Debug.Log("userBoostExpriedCoin: " + res.userBoostExpriedCoin);
				}
			}

		}, timeout: 15);
	}

	public void SaveStepTutorial(int _step)
	{
		// The server echoes the saved step, which is logged on success.
		OverloadSFS.Instance.Request<SaveStepTutorialResponse>(new SaveStepTutorialRequest(_step), (res, status, unit) =>
		 {
			 if (status == SGSFRequestUnit.State.Completed)
			 {
				 Debug.Log(res.ErrorCode);
				 if (res.ErrorCode == SGSFErrorCode.NONE)
				 {
					 Debug.Log("Step tutorial " + res.stepTutorial);
				 }
			 }

		 }, timeout: 15);
	}

	public void SendGiftCode(string _giftCode)
	{
		Debug.Log("send gift code " + _giftCode);
		OverloadSFS.Instance.Request<GiftCodeResponse>(new GiftCodeRequest(_giftCode), (res, status, unit) =>
		 {
			 if (status == SGSFRequestUnit.State.Completed)
			 {
				 Debug.Log(res.ErrorCode);
				 if (res.ErrorCode == SGSFErrorCode.NONE)
				 {
					 Debug.Log("Return Notification " + res.ErrorCode);
					 TypeAccess typeAccess = TypeAccess.Private;
					 // Only typeAccess 1 maps to Global; any other value, including unexpected
					 // ones, is shown as Private.
					 if (res.typeAccess == 1)
					 {
						 typeAccess = TypeAccess.Global;
					 }
					 // The ten reward amounts are copied from the response in the order the
					 // GiftReward constructor takes them.
					 GiftReward giftReward = new GiftReward(res.coinReward, res.gemReward, res.scrapReward,
					 res.craftSkinReward, res.lootCommonReward, res.lootRareReward,
					 res.boostExpMatchReward, res.boostCoinMatchReward, res.expExpiredReward, res.coinExpireReward);
					 // Id 0 is passed because this popup shows a gift-code result rather than a
					 // stored mail.
					 MailContentPopup.Instance.InitContent( _id: 0, _title: res.title, _content: res.message, _typeAccess: typeAccess,
					 _typeBox: TypeBox.Gift, _giftReward: giftReward);
					 // These assignments come after InitContent so that they override any button
					 // or text state it sets: OK is shown, Claim hidden, and the title and content
					 // replaced before ShowUI.
					 MailContentPopup.Instance.buttonOK.SetActive(true);
					 MailContentPopup.Instance.buttonClaim.SetActive(false);
					 MailContentPopup.Instance.lbTitle.text = "You Got";
					 MailContentPopup.Instance.lbContent.text = string.Empty;
					 MailContentPopup.Instance.ShowUI();
				 }
			 }

		 }, timeout: 15);
	}

	public void AddBanUser()
	{
		OverloadSFS.Instance.Request<BanResponse>(new BanRequest(), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{

				}
			}
		}, timeout: 15);
	}

	public void GetUserInfo()
	{
		Debug.Log(uid);
		// Queries the uid field, not the logged-in SmartFox user object.
		OverloadSFS.Instance.Request<GetUserInfoResponse>(new GetUserInfoRequest(uid), (res, status, unit) =>
		 {
			 if (status == SGSFRequestUnit.State.Completed)
			 {
				 if (res.ErrorCode == SGSFErrorCode.NONE)
				 {
				 }
			 }
		 }, timeout: 15);
	}

	public void InstantBoostExp()
	{
		// Requests a boost with the fixed argument 1; failures are logged with their code.
		OverloadSFS.Instance.Request<BoostExpResponse>(new BoostExpRequest(1), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					Debug.Log("Boost exp OK ne");
				}
				else
				{
					Debug.LogErrorFormat("[ErrorCode = {0}]", res.ErrorCode);
				}
			}
		}, timeout: 15);
	}

	public void InstantBoostCoin()
	{
		// Same pattern as InstantBoostExp for the coin boost.
		OverloadSFS.Instance.Request<BoostCoinResponse>(new BoostCoinRequest(1), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					Debug.Log("Boost coin OK ne");
				}
				else
				{
					Debug.LogErrorFormat("[ErrorCode = {0}]", res.ErrorCode);
				}
			}
		}, timeout: 15);
	}

    public void UpdateLimitMatches()
    {
        Debug.Log("Update Limit Matches");
        // Fire-and-forget message for the uid field; no reply is awaited.
        OverloadSFS.Instance.SendMessageToServer(new MessageRequestLimitMatch(uid));
    }

	public void RewardVideo()
	{
		// The request carries no arguments; only success or the error code is logged.
		OverloadSFS.Instance.Request<RewardVideoResponse>(new RewardVideoRequest(), (res, status, unit) =>
		{
			if (status == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					Debug.Log("Reward Video");
				}
				else
				{
					Debug.LogErrorFormat("[ErrorCode = {0}]", res.ErrorCode);
				}
			}
		}, timeout: 15);
	}
}
