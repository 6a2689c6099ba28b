/*
 * Holds the local player's own data on top of PlayerModel: chip inventory, per-car equipped chips,
 * mail and gift boxes, daily quests, learned skills, car skins, most-played cars and match
 * statistics. SetUserDataFromLogin fills this state from the server's login object by reading each
 * optional table in a fixed order. Many values are written through
 * Singleton<SGPlayersManager>.Instance.PlayerMe, while chips, mail, quests, UnetId and Country go
 * to this instance's own fields. Inventory chips must be read before car chips, because
 * ParseCarChipDetail takes each equipped chip's level from inventoryChip. ClearAllData empties
 * several of these collections and detaches the equipped-chip listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;

public class PlayerMeModel : PlayerModel
{
    /// <summary>
    /// Key into the skills dictionary used by PlayerSkills; starts at 1 and is replaced during
    /// login by the locally saved selection.
    /// </summary>
    public int selectedTableSkill = 1;
    /// <summary>
    /// Left null until the Statistics getter first runs, so read it through that getter rather than
    /// directly.
    /// </summary>
    protected PlayerStatistics statistics;
    protected InventoryChipModel inventoryChip = new InventoryChipModel();
    protected CarChipModel carChip = new CarChipModel();
    protected PlayerMail mailSystem = new PlayerMail();
    protected PlayerDailyQuest dailyQuest = new PlayerDailyQuest();
    /// <summary>
    /// Maps a skill table ID to the LEARNED_SKILL string the server sent for that table.
    /// </summary>
    protected Dictionary<int, string> listPlayerSkills = new Dictionary<int, string>();
    /// <summary>
    /// Maps a skin GROUP_ID to the SKIN_ID_UNLOCK string from the login object.
    /// </summary>
    protected Dictionary<int, string> listCarSkins = new Dictionary<int, string>();
    /// <summary>
    /// CAR_ID taken from the first row of the purchased-car table.
    /// </summary>
    protected string strCarID;
    /// <summary>
    /// Maps a car ID to the NUM_OF_PLAYED count the server reported for it.
    /// </summary>
    protected Dictionary<int, int> listCaIDMostPlayed = new Dictionary<int, int>();

    public UnetDefineData.SyncListWeaponsItem[] syncListWeaponItems;

    /// <summary>
    /// The base constructor receives most arguments, but the fields are also set here, including
    /// googleId, which the base does not take; isPlayerMe marks this model as the local player.
    /// </summary>
    public PlayerMeModel(string userId, string nickname, string fbId, string googleId, uint unetId, byte team, PlayerControllerNetwork _pNet)
        : base(userId, nickname, fbId, unetId, team, _pNet)
    {
        this.userId = userId;
        this.nickName = nickname;
        this.fbId = fbId;
        this.googleId = googleId;
        this.unetId = unetId;
        this.team = team;
        this.pNet = _pNet;
        this.isPlayerMe = true;
    }

    public InventoryChipModel InventoryChip
    {
        get
        {
            return inventoryChip;
        }
    }

    public CarChipModel CarChip
    {
        get
        {
            return carChip;
        }
    }

    public PlayerMail MailSystem
    {
        get
        {
            return mailSystem;
        }
    }

    public PlayerDailyQuest DailyQuest
    {
        get
        {
            return dailyQuest;
        }
    }

    /// <summary>
    /// Creates the statistics object on first access, so callers always get a non-null instance
    /// even before any statistics table has been read.
    /// </summary>
    public PlayerStatistics Statistics
    {
        get
        {
            if (statistics == null)
            {
                statistics = new PlayerStatistics();
            }
            return statistics;
        }
    }

    public Dictionary<int, string> ListPlayerSkills
    {
        get
        {
            return listPlayerSkills;
        }
        set
        {
            listPlayerSkills = value;
        }
    }

    /// <summary>
    /// Returns the learned-skill string for the selected table, or an empty string if the
    /// dictionary is null or lacks that key; for example, selectedTableSkill 2 with only key 1
    /// present gives "".
    /// </summary>
    public string PlayerSkills
    {
        get
        {
            if (ListPlayerSkills == null || !ListPlayerSkills.ContainsKey(selectedTableSkill))
            {
                return string.Empty;
            }
            else
            {
                return ListPlayerSkills[selectedTableSkill];
            }
        }
    }

    public Dictionary<int, string> ListCarSkins
    {
        get
        {
            return listCarSkins;
        }
        set
        {
            listCarSkins = value;
        }
    }

    public string StrCarID
    {
        get
        {
            return strCarID;
        }
        set
        {
            strCarID = value;
        }
    }

    public Dictionary<int, int> ListCarIDMostPlayed
    {
        get
        {
            return listCaIDMostPlayed;
        }
        set
        {
            listCaIDMostPlayed = value;
        }
    }

    /// <summary>
    /// Returns false when the data is missing or broken, or when the server UID differs from the
    /// saved one and a relogin is needed; otherwise true. Every table is optional and is read only
    /// when its key is present, so data from earlier calls stays in place when a table is absent.
    /// </summary>
    public bool SetUserDataFromLogin(ISFSObject userdata, LoginUIController loginUIController = null)
    {
        bool isRequireReLogin = false;
        // With no data nothing is written: the player sees network error 20 and the method returns
        // false.
        if (userdata == null || userdata.Size() <= 0)
        {
            OverloadSFS.Instance.ShowNetworkError("NETWORK ERROR! ErrorCode = " + 20);
            return false;
        }

        // A response without UnetID is rejected with error 21 before any player state is touched.
        if (userdata.ContainsKey("UnetID") == false)
        {
            UnetId = (uint)userdata.GetInt("UnetID");
            OverloadSFS.Instance.ShowNetworkError("NETWORK ERROR! ErrorCode = " + 21);
            return false;
        }

        // UnetId is set on this instance, while most later values go through the singleton's
        // PlayerMe.
        UnetId = (uint)userdata.GetInt("UnetID");

        // LOGIN_AT_FOR_BOOST_ITEM has no key check of its own and is read only under the LOGIN_AT
        // check, so the two are expected to arrive together. The boost-item time is the base for
        // the boost and rental countdowns below.
        if (userdata.ContainsKey("LOGIN_AT"))
        {
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAt = userdata.GetLong("LOGIN_AT");
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem = userdata.GetLong("LOGIN_AT_FOR_BOOST_ITEM");
        }

        if (userdata.ContainsKey(TABLE_PROPERTY))
        {
            // Only the first row of the property table is used; an empty table goes to the error
            // branch and stops the whole login parse.
            ISFSArray arrProperty = userdata.GetSFSArray(TABLE_PROPERTY);
            if (arrProperty.Size() > 0)
            {
                ISFSObject objectProperty = arrProperty.GetSFSObject(0);

                // Facebook and Google IDs are copied from the login screen only when a controller
                // is passed; otherwise the existing IDs stay.
                if (loginUIController != null)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.FbId = loginUIController.fbid;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.GoogleId = loginUIController.googleId;
                }

                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = objectProperty.GetInt("COIN");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = objectProperty.GetInt("GEM");

                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Exp = objectProperty.GetInt("EXP");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level = objectProperty.GetInt("LEVEL");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap = objectProperty.GetInt("SCRAP");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CraftSkin = objectProperty.GetInt("CRAFTSKIN");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpMatch = objectProperty.GetInt("BOOST_EXP_MATCH");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostCoinMatch = objectProperty.GetInt("BOOST_COIN_MATCH");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp = objectProperty.GetLong("EXPIRED_BOOST_EXP");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin = objectProperty.GetLong("EXPIRED_BOOST_COIN");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.StepTutorial = objectProperty.GetInt("STEP_TUTORIAL");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.TimeResetFreeLootBox = objectProperty.GetLong("RESET_TIME_FREE_LOOT_BOX");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MembershipExpried = objectProperty.GetLong("MEMBERSHIP_EXPIRED");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CarRentalTimeExpired = objectProperty.GetLong("CAR_RENTAL_TIME");
                // Renting is true only while the rental expiry is later than the boost-item login
                // time: expiry 5000 with login 4000 gives 1000 > 0, so true; equal values give
                // false.
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsRentCar =
                    (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CarRentalTimeExpired - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem) > 0 ? true : false;

                if (objectProperty.ContainsKey("ID_SPECIAL_PURCHASE"))
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought = objectProperty.GetUtfString("ID_SPECIAL_PURCHASE");
                }

                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootLevelUp = objectProperty.GetInt("LOOT_LEVEL_UP");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootCommon = objectProperty.GetInt("LOOT_COMMON");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootRare = objectProperty.GetInt("LOOT_RARE");

                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.RemainStackEpic = objectProperty.GetInt("REMAIN_STACK_EPIC");

                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LimitMatches = objectProperty.GetInt("LIMIT_MATCHES");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LimitVideo = objectProperty.GetInt("LIMIT_VIDEO");

                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsLikedFB = objectProperty.GetBool("IS_LIKED_FB");

                // Time left is expiry minus login time, e.g. 7200 - 3600 = 3600 in the server's
                // units. An expired boost gives zero or a negative value, which is passed to
                // GlobalTimer unchanged.
                long boostExpTimeLeft = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredExp - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem;
                long boostCoinTimeLeft = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BoostExpiredCoin - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem;

                GlobalTimer.Instance.SetCountDownBoostItemByHour(boostExpTimeLeft, boostCoinTimeLeft);
                // The free loot box countdown receives the login time and the reset time
                // separately rather than a difference.
                GlobalTimer.Instance.SetCountDownForResetFreeLootBox(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAtForBoostItem, Singleton<SGPlayersManager>.Instance.PlayerMe.Property.TimeResetFreeLootBox);

                // This flag comes from the top-level object, not the property row, yet it is read
                // only when a property row was present.
                if (userdata.ContainsKey("REWARD_DAILY_LOGIN"))
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.RewardDailyLogin = userdata.GetBool("REWARD_DAILY_LOGIN");
                }

                /*----------------------------------------<<< CHECK WiFi/3G/4G PLAYER >>>----------------------------------------*/
                string uid = SGLocalDataManager.LoadData<string>(LocalDataType.uid);
                // The UID saved on the device is compared with the server's. On a mismatch the new
                // UID is saved, a relogin starts if a login controller was given, and the method
                // returns false at the end. Every later table is still parsed first.
                if (uid != objectProperty.GetUtfString("UID"))
                {
                    uid = objectProperty.GetUtfString("UID");

                    if (loginUIController != null)
                    {
                        loginUIController.Relogin(uid);
                    }

                    SGLocalDataManager.SaveData<string>(LocalDataType.uid, uid);

                    isRequireReLogin = true;
                }
                /*----------------------------------------END CHECK WiFi/3G/4G PLAYER----------------------------------------*/
            }
            else
            {
                /*----------------<<< BUG CAN NOT GET USER-INFO FOR RELEASE BUILD >>>----------------*/
                Debug.LogError("Can't get user info from tb_user???");

                // An empty property table shows error 20 and returns false at once, so no later
                // table is read; dismissing the message sends the player back to login.
                UIManager.ShowMessage(string.Format("Oops! Something went wrong (Error Code = {0})", 20), delegate
                {
                    OverloadSFS.Instance.ForceBackToLogin();
                    return true;
                });
                return false;
                /*----------------<<< END BUG CAN NOT GET USER-INFO FOR RELEASE BUILD >>>----------------*/
            }
        }

        // Membership flags are top-level keys and are read whether or not a property row was
        // present.
        if (userdata.ContainsKey("IS_MEMBERSHIP"))
        {
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsMembership = userdata.GetBool("IS_MEMBERSHIP");
        }

        if (userdata.ContainsKey("MEMBERSHIP_DAILY_LOGIN"))
        {
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsMembershipDailyLogin = userdata.GetBool("MEMBERSHIP_DAILY_LOGIN");
            // The membership type is read only when the daily-login flag is true; otherwise the
            // previously stored type stays.
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsMembershipDailyLogin == true)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MembershipType = userdata.GetInt("MEMBERSHIP_TYPE");
            }
        }

        if (userdata.ContainsKey(TABLE_SKILL))
        {
            ISFSArray arrSkills = userdata.GetSFSArray(TABLE_SKILL);
            // The skills dictionary is replaced only when the array has rows; an empty array keeps
            // the previous skills.
            if (arrSkills.Size() > 0)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills = new Dictionary<int, string>();

                // A saved selection of 0 is replaced by 1 and saved back, so after this block
                // selectedTableSkill is at least 1.
                int selectId = SGLocalDataManager.LoadData<int>(LocalDataType.SelectedTableSkill);
                if (selectId == 0)
                {
                    selectId = 1;
                    SGLocalDataManager.SaveData<int>(LocalDataType.SelectedTableSkill, selectId);
                }
                Singleton<SGPlayersManager>.Instance.PlayerMe.selectedTableSkill = selectId;

                for (int j = 0; j < arrSkills.Size(); j++)
                {
                    ISFSObject skillObject = arrSkills.GetSFSObject(j);
                    int tableID = skillObject.GetInt("TABLE_ID");
                    string skillIds = skillObject.GetUtfString("LEARNED_SKILL");

                    // add to collection
                    if (!Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills.ContainsKey(tableID))
                    {
                        // A repeated TABLE_ID does not throw; the else branch lets a later row
                        // overwrite the earlier one.
                        Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills.Add(tableID, skillIds);
                    }
                    else
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills[tableID] = skillIds;
                    }
                }
            }
        }

        if (userdata.ContainsKey(TABLE_SKILL_POINT))
        {
            ISFSArray arrSkillPoint = userdata.GetSFSArray(TABLE_SKILL_POINT);
            // Only the first skill-point row is used, for both the purchase count and the current
            // points.
            if (arrSkillPoint.Size() > 0)
            {
                ISFSObject skillPointObject = arrSkillPoint.GetSFSObject(0);
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuySkillPointTimes = skillPointObject.GetInt("BUY_TIMES");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurSkillPoint = skillPointObject.GetInt("CURRENT_SKILL_POINT");
            }
        }

        if (userdata.ContainsKey(TABLE_USER_PURCHASE_CAR))
        {
            ISFSArray arrPurchaseCar = userdata.GetSFSArray(TABLE_USER_PURCHASE_CAR);
            // When the array has rows, the car ID comes from the first one; an empty array leaves
            // StrCarID unchanged.
            if (arrPurchaseCar.Size() > 0)
            {
                ISFSObject obj = arrPurchaseCar.GetSFSObject(0);
                Singleton<SGPlayersManager>.Instance.PlayerMe.StrCarID = obj.GetUtfString("CAR_ID");
            }
        }

        if (userdata.ContainsKey(TABLE_SKIN))
        {
            ISFSArray arrSkins = userdata.GetSFSArray(TABLE_SKIN);
            if (arrSkins.Size() > 0)
            {
                // Like skills, the skin dictionary is rebuilt only when rows exist, and a later
                // row for the same group wins.
                Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins = new Dictionary<int, string>();

                for (int j = 0; j < arrSkins.Size(); j++)
                {
                    ISFSObject skinObject = arrSkins.GetSFSObject(j);
                    int groupID = skinObject.GetInt("GROUP_ID");
                    string skinIds = skinObject.GetUtfString("SKIN_ID_UNLOCK");

                    // add to collection
                    if (!Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins.ContainsKey(groupID))
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins.Add(groupID, skinIds);
                    }
                    else
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins[groupID] = skinIds;
                    }
                }
            }
        }

        if (userdata.ContainsKey(TABLE_MOST_CHARACTER_PLAYED))
        {
            ISFSArray arrCaIDMostPlayed = userdata.GetSFSArray(TABLE_MOST_CHARACTER_PLAYED);
            if (arrCaIDMostPlayed.Size() > 0)
            {
                // Rebuilt from scratch when rows exist; a repeated car ID keeps the last count
                // seen.
                Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarIDMostPlayed = new Dictionary<int, int>();

                for (int j = 0; j < arrCaIDMostPlayed.Size(); j++)
                {
                    ISFSObject mpobj = arrCaIDMostPlayed.GetSFSObject(j);
                    int carID = mpobj.GetInt("CAR_ID");
                    int numMatch = mpobj.GetInt("NUM_OF_PLAYED");

                    // add to collection
                    if (!Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarIDMostPlayed.ContainsKey(carID))
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarIDMostPlayed.Add(carID, numMatch);
                    }
                    else
                    {
                        Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarIDMostPlayed[carID] = numMatch;
                    }
                }
            }
        }

        // Chips are merged into the existing inventory without clearing it, so chips missing from
        // this response stay. This block must run before the car-chip block, whose level lookups
        // read this dictionary.
        if (userdata.ContainsKey(TABLE_INVENTORY_CHIP))
        {
            ISFSArray arrChips = userdata.GetSFSArray(TABLE_INVENTORY_CHIP);
            if (arrChips.Size() > 0)
            {
                for (int i = 0; i < arrChips.Size(); i++)
                {
                    ISFSObject chipObject = arrChips.GetSFSObject(i);
                    int chipID = chipObject.GetInt("ID_CHIP");
                    int chipLevel = chipObject.GetInt("LEVEL");
                    // add to collection
                    if (!InventoryChip.listChips.ContainsKey(chipID))
                    {
                        InventoryChip.listChips.Add(chipID, chipLevel);
                    }
                    else
                    {
                        InventoryChip.listChips[chipID] = chipLevel;
                    }
                }
            }
        }

        if (userdata.ContainsKey(TABLE_CAR_CHIP))
        {
            ISFSArray arrCarChips = userdata.GetSFSArray(TABLE_CAR_CHIP);
            if (arrCarChips.Size() > 0)
            {
                for (int i = 0; i < arrCarChips.Size(); i++)
                {
                    ISFSObject carChipObject = arrCarChips.GetSFSObject(i);
                    int carID = carChipObject.GetInt("CAR_ID");

                    // Each row builds a new detail that fully replaces any earlier detail stored
                    // for that car ID.
                    CarChipDetail cDetail = new CarChipDetail();

                    string strChips = carChipObject.GetUtfString("BODY_CHIP");
                    // Empty chip strings are skipped here; ParseCarChipDetail also ignores blank
                    // entries inside a string such as "3;;5".
                    if (strChips != string.Empty)
                    {
                        ParseCarChipDetail(strChips, cDetail.dictBodyChip);
                    }

                    strChips = carChipObject.GetUtfString("WEAPON_CHIP");
                    if (strChips != string.Empty)
                    {
                        ParseCarChipDetail(strChips, cDetail.dictWeaponChip);
                    }

                    strChips = carChipObject.GetUtfString("SPECIFIC_CHIP");
                    if (strChips != string.Empty)
                    {
                        ParseCarChipDetail(strChips, cDetail.dictSpecificChip);
                    }

                    // add to collection
                    if (!carChip.listCarChip.ContainsKey(carID))
                    {
                        carChip.listCarChip.Add(carID, cDetail);
                    }
                    else
                    {
                        carChip.listCarChip[carID] = cDetail;
                    }

                    // Listeners are called after the new detail is stored, so they see the updated
                    // chips for that car.
                    if (CarChipDetail.OnEquippedChipChanged != null)
                    {
                        CarChipDetail.OnEquippedChipChanged(carID);
                    }

                    // The indexer adds or overwrites, so a repeated car ID keeps the last stamina
                    // timestamp.
                    carChip.listCarTimeStamina[carID] = carChipObject.GetLong("TIME_FULL_STAMINA");
                }
            }
        }

        if (userdata.ContainsKey(TABLE_STATISTICS))
        {
            ISFSArray arrStatistics = userdata.GetSFSArray(TABLE_STATISTICS);
            if (arrStatistics.Size() > 0)
            {
                // Only the first statistics row is used; writing through Statistics creates the
                // object if needed.
                ISFSObject statisticsObject = arrStatistics.GetSFSObject(0);
                Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.CountKill = statisticsObject.GetInt("COUNT_KILL");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.CountDead = statisticsObject.GetInt("COUNT_DEAD");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.CountAssist = statisticsObject.GetInt("COUNT_ASSIST");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.KillStreak = statisticsObject.GetInt("KILL_STREAK");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.MatchesPlayed = statisticsObject.GetInt("MATCHES_PLAYED");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.MatchesWin = statisticsObject.GetInt("MATCHES_WIN");
                Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.Score = statisticsObject.GetInt("SCORE");
            }
        }

        if (userdata.ContainsKey("RANK"))
        {
            // TIME_REFRESH_RANKING is read without its own key check under RANK. The ranking
            // countdown uses CurrentLoginAt, not the boost-item login time used by the other
            // timers.
            int rankValue = userdata.GetInt("RANK");
            long timeRefreshTimeStamp = userdata.GetLong("TIME_REFRESH_RANKING");
            Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.Rank = rankValue;
            Singleton<SGPlayersManager>.Instance.PlayerMe.Statistics.TimeRefreshRanking = timeRefreshTimeStamp;
            GlobalTimer.Instance.SetCountdownRewardRanking(Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurrentLoginAt, timeRefreshTimeStamp);

            if (userdata.ContainsKey(KEY_COUNTRY))
            {
                // The country is read only when a rank is present; without RANK the previous
                // Country stays.
                Country = userdata.GetUtfString(KEY_COUNTRY);
            }
        }

        if (userdata.ContainsKey(TABLE_MAIL_GLOBAL))
        {
            ISFSArray arrMsg = userdata.GetSFSArray(TABLE_MAIL_GLOBAL);
            if (arrMsg.Size() > 0)
            {
                // MailCount grows by the row count, including IDs already in the mailbox, and adds
                // to the old value rather than replacing it.
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount += arrMsg.Size();
                for (int i = 0; i < arrMsg.Size(); i++)
                {
                    ISFSObject msgObject = arrMsg.GetSFSObject(i);
                    int ID = msgObject.GetInt(MailBox.KEY_ID);
                    // An ID already in the mailbox keeps its first entry; later rows with the same
                    // ID are ignored, unlike the skill and skin tables.
                    if (mailSystem.dictGlobalMailBox.ContainsKey(ID) == false)
                    {
                        mailSystem.dictGlobalMailBox.Add(ID, new MailBox(
                            ID,
                            msgObject.GetUtfString(MailBox.KEY_SENDER),
                            msgObject.GetUtfString(MailBox.KEY_TITLE),
                            msgObject.GetUtfString(MailBox.KEY_MESSAGE),
                            msgObject.GetUtfString(MailBox.KEY_UNREAD)));
                    }
                }
            }
        }

        if (userdata.ContainsKey(TABLE_USER_MAIL))
        {
            ISFSArray arrMsg = userdata.GetSFSArray(TABLE_USER_MAIL);
            if (arrMsg.Size() > 0)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount += arrMsg.Size();

                for (int i = 0; i < arrMsg.Size(); i++)
                {
                    ISFSObject msgObject = arrMsg.GetSFSObject(i);
                    int ID = msgObject.GetInt(MailBox.KEY_ID);
                    if (mailSystem.dictPrivateMailBox.ContainsKey(ID) == false)
                    {
                        // Private mail passes a fixed "1" where global mail passes the server's
                        // KEY_UNREAD value.
                        mailSystem.dictPrivateMailBox.Add(ID, new MailBox(
                            ID,
                            msgObject.GetUtfString(MailBox.KEY_SENDER),
                            msgObject.GetUtfString(MailBox.KEY_TITLE),
                            msgObject.GetUtfString(MailBox.KEY_MESSAGE),
                            "1"));
                    }
                }
            }
        }

        if (userdata.ContainsKey(TABLE_GIFTBOX_GLOBAL))
        {
            ISFSArray arrGlbGiftBox = userdata.GetSFSArray(TABLE_GIFTBOX_GLOBAL);
            if (arrGlbGiftBox.Size() > 0)
            {
                // Gift boxes follow the mail pattern: the count adds every row, and only IDs not
                // already stored are added.
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount += arrGlbGiftBox.Size();
                for (int i = 0; i < arrGlbGiftBox.Size(); i++)
                {
                    ISFSObject giftBoxObj = arrGlbGiftBox.GetSFSObject(i);
                    int ID = giftBoxObj.GetInt(GiftBoxContent.KEY_ID);
                    if (mailSystem.dictGlobalGiftBox.ContainsKey(ID) == false)
                    {
                        // Reward fields are read in a fixed order matching the GiftReward
                        // constructor parameters, from coin through coin-by-hour boost.
                        mailSystem.dictGlobalGiftBox.Add(ID, new GiftBoxContent(
                            ID,
                            giftBoxObj.GetUtfString(GiftBoxContent.KEY_TITLE),
                            giftBoxObj.GetUtfString(GiftBoxContent.KEY_MESSAGE),
                            new GiftReward(
                            giftBoxObj.GetInt(GiftBoxContent.KEY_COIN_REWARD),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_GEM_REWARD),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_SCRAP_REWARD),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_CRAFT_SKIN),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_LOOT_COMMON),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_LOOT_RARE),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_BOOST_EXP_BY_MATCH),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_BOOST_COIN_BY_MATCH),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_BOOST_EXP_BY_HOUR),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_BOOST_COIN_BY_HOUR))));
                    }
                }
            }
        }

        if (userdata.ContainsKey(TABLE_GIFTBOX_PRIVATE))
        {
            ISFSArray arrPtrGiftBox = userdata.GetSFSArray(TABLE_GIFTBOX_PRIVATE);
            if (arrPtrGiftBox.Size() > 0)
            {
                // Private gift boxes also add to the same MailCount as mail and global gift boxes.
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount += arrPtrGiftBox.Size();
                for (int i = 0; i < arrPtrGiftBox.Size(); i++)
                {
                    ISFSObject giftBoxObj = arrPtrGiftBox.GetSFSObject(i);
                    int ID = giftBoxObj.GetInt(GiftBoxContent.KEY_ID);
                    if (mailSystem.dictPrivateGiftBox.ContainsKey(ID) == false)
                    {
                        mailSystem.dictPrivateGiftBox.Add(ID, new GiftBoxContent(
                            ID,
                            giftBoxObj.GetUtfString(GiftBoxContent.KEY_TITLE),
                            giftBoxObj.GetUtfString(GiftBoxContent.KEY_MESSAGE),
                            new GiftReward(
                            giftBoxObj.GetInt(GiftBoxContent.KEY_COIN_REWARD),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_GEM_REWARD),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_SCRAP_REWARD),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_CRAFT_SKIN),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_LOOT_COMMON),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_LOOT_RARE),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_BOOST_EXP_BY_MATCH),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_BOOST_COIN_BY_MATCH),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_BOOST_EXP_BY_HOUR),
                            giftBoxObj.GetInt(GiftBoxContent.KEY_BOOST_COIN_BY_HOUR))));
                    }
                }
            }
        }

        if (userdata.ContainsKey("top_ranking"))
        {
            ISFSArray arrTopRanking = userdata.GetSFSArray("top_ranking");
            // The ranking arrays are stored on RankingSystemComp as received, and requireUpdate is
            // cleared so the current list is used as is.
            RankingSystemComp.arrTopRanking = arrTopRanking;
            RankingSystemComp.requireUpdate = false;
        }

        if (userdata.ContainsKey("top_ranking_mcp"))
        {
            ISFSArray arrTopRanking = userdata.GetSFSArray("top_ranking_mcp");
            RankingSystemComp.arrTopRankingMCP = arrTopRanking;
            RankingSystemComp.requireUpdate = false;
        }

        // There is no size check here; an empty array simply skips the loop.
        if (userdata.ContainsKey("daily_quest"))
        {
            ISFSArray arrDailyQuest = userdata.GetSFSArray("daily_quest");

            for (int i = 0; i < arrDailyQuest.Size(); i++)
            {
                ISFSObject obj = arrDailyQuest.GetSFSObject(i);
                int questID = obj.GetInt("questID");
                // add to collection
                if (!dailyQuest.dictQuest.ContainsKey(questID))
                {
                    int questCount = obj.GetInt("questCount");
                    dailyQuest.dictQuest.Add(questID, questCount);
                }
            }
        }

        // Reaching here means all present tables were read, so the result is false only when the
        // UID check asked for a relogin.
        return !isRequireReLogin;
    }

    /// <summary>
    /// Clears inventory chips, car chip details, global mail and gift boxes, quests and skills.
    /// </summary>
    public void ClearAllData()
    {
        inventoryChip.listChips.Clear();
        carChip.listCarChip.Clear();
        mailSystem.dictGlobalGiftBox.Clear();
        mailSystem.dictGlobalMailBox.Clear();
        dailyQuest.dictQuest.Clear();
        listPlayerSkills.Clear();
        // Setting the static event to null drops every subscriber, including handlers added by
        // other objects.
        CarChipDetail.OnEquippedChipChanged = null;
    }

    /// <summary>
    /// Splits strChip on ';' and adds each valid chip ID to dictChip with its inventory level, or 1
    /// if the chip is not in the inventory. For example, "12;;7;x" with inventory {12:3} gives
    /// {12:3, 7:1}.
    /// </summary>
    private void ParseCarChipDetail(string strChip, Dictionary<int, int> dictChip)
    {
        string[] arrChips = strChip.Split(new char[] { ';' });
        for (int j = 0; j < arrChips.Length; j++)
        {
            // Blank pieces from doubled or trailing separators, like the empty piece in "12;;7",
            // are skipped.
            if (arrChips[j].Trim() == string.Empty)
            {
                continue;
            }
            int chipID = 0;
            // A failed parse leaves chipID 0, so non-numeric pieces and an explicit 0 are both
            // dropped by the check below.
            int.TryParse(arrChips[j], out chipID);
            if (chipID != 0)
            {
                int chipLevel = 1;
                if (inventoryChip.listChips.ContainsKey(chipID))
                {
                    chipLevel = inventoryChip.listChips[chipID];             
                }

                // A chip listed twice in one string keeps its first entry instead of throwing on a
                // duplicate key.
                if (!dictChip.ContainsKey(chipID))
                {
                    dictChip.Add(chipID, chipLevel);
                }
            }
        }//END FOR
    }
}
