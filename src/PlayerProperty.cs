/*
 * Holds one player's account state behind properties, each backed by a private field: currencies,
 * experience and level, boosters, loot box counts, login, membership, rental and limit data. The
 * currency, experience, level, booster, loot, epic-stack and tutorial setters store the new value
 * and then raise a matching Action, but only when the value differs. The flags, timestamps and
 * counters such as MailCount or CurSkillPoint have plain setters that notify no one. The KEY_
 * constants are string names for these values. PlayerStatistics below follows the same pattern for
 * match figures but raises its callbacks before storing.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PlayerProperty
{
    public const string KEY_NICK_NAME = "NICK_NAME";
    public const string KEY_COIN = "COIN";
    public const string KEY_GEM = "GEM";
    public const string KEY_SCRAP = "SCRAP";
    public const string KEY_CRAFTSKIN = "CRAFTSKIN";
    public const string KEY_BOOST_EXP_MATCH = "BOOST_EXP_MATCH";
    public const string KEY_BOOST_COIN_MATCH = "BOOST_COIN_MATCH";
    public const string KEY_EXPIRED_BOOST_EXP = "EXPIRED_BOOST_EXP";
    public const string KEY_EXPIRED_BOOST_COIN = "EXPIRED_BOOST_COIN";
    public const string KEY_EXP = "EXP";
    public const string KEY_LEVEL = "LEVEL";

    public const string KEY_LOOT_LEVEL_UP = "LOOT_LEVEL_UP";
    public const string KEY_LOOT_COMMON = "LOOT_COMMON";
    public const string KEY_LOOT_RARE = "LOOT_RARE";

    public const string KEY_DAILY_LOGIN_INDEX = "DAILY_LOGIN_INDEX";
    public const string KEY_REWARD_DAILY_LOGIN = "REWARD_DAILY_LOGIN";
    /// <summary>
    /// The key text differs from the constant name here, and likewise for KEY_SPECIAL_PURCHASE and
    /// KEY_TIME_RESET_FREE_LOOT_BOX, so search by the constant rather than by the text.
    /// </summary>
    public const string KEY_CURRENT_LOGIN_AT = "LOGIN_AT";
    public const string KEY_CURRENT_LOGIN_AT_FOR_BOOST_ITEM = "LOGIN_AT_FOR_BOOST_ITEM";

    public const string KEY_SAVE_STEP_TUTORIAL = "STEP_TUTORIAL";

    public const string KEY_DAILY_WIN_MATCH = "DAILY_WIN_MATCH";

    public const string KEY_IS_LOCKED_ENTER_GIFTCODE = "LOCK_ENTER_GIFTCODE";
    public const string KEY_TIME_BANNED = "TIME_BANNED";

    public const string KEY_SPECIAL_PURCHASE = "ID_SPECIAL_PURCHASE";

    public const string KEY_TIME_RESET_FREE_LOOT_BOX = "RESET_TIME_FREE_LOOT_BOX";

    public const string KEY_REMAIN_STACK_EPIC = "REMAIN_STACK_EPIC";

    public const string KEY_MEMBERSHIP_DAILY_LOGIN = "MEMBERSHIP_DAILY_LOGIN";
    public const string KEY_MEMBERSHIP_TYPE = "MEMBERSHIP_TYPE";
    public const string KEY_MEMBERSHIP_EXPIRED = "MEMBERSHIP_EXPIRED";
    public const string KEY_IS_MEMBERSHIP = "IS_MEMBERSHIP";

    public const string KEY_CURRENT_SKILL_POINT = "CURRENT_SKILL_POINT";

    public const string KEY_LIMIT_MATCHES = "LIMIT_MATCHES";

    public const string KEY_CAR_RENTAL_TIME = "CAR_RENTAL_TIME";

    public const string KEY_LIMIT_VIDEO = "LIMIT_VIDEO";

    public const string KEY_IS_LIKE_FB = "IS_LIKED_FB";

    /// <summary>
    /// Public multicast delegate fields: += adds a listener, = replaces every listener already
    /// attached, and null means none. Within this class each is raised from its matching setter,
    /// except dailyQuestCountChanged, which InvokeUpdateDailyQuestCount raises.
    /// </summary>
    public Action<int> coinChanged;
    public Action<int> gemChanged;
    public Action<int> expChanged;
    public Action<int> scrapChanged;
    public Action<int> craftSkinChanged;
    public Action<int> levelChanged;
    public Action<int> boostExpMatchChanged;
    public Action<int> boostCoinMatchChanged;
    public Action<long> boostExpiredExpChanged;
    public Action<long> boostExpiredCoinChanged;
    public Action<int> stepTutorialChanged;
    public Action<int> lootLevelUpChanged;
    public Action<int> lootCommonChanged;
    public Action<int> lootRareChanged;
    public Action<int> remainStackEpicChanged;
    /// <summary>
    /// Carries no argument, unlike the others.
    /// </summary>
    public Action dailyQuestCountChanged;

    /// <summary>
    /// Fields start at zero, false or null until assigned. No setter clamps or checks its input, so
    /// negative counts are stored as given.
    /// </summary>
    private int coin;
    private int gem;
    private int exp;
    private int scrap;
    private int craftSkin;
    private int boostExpMatch;
    private int boostCoinMatch;
    private long boostExpiredExp;
    private long boostExpiredCoin;
    private long buyBoostItemAt;
    private int banTime;
    private bool isBanned;
    private int level;
    private int lootLevelUp;
    private int lootCommon;
    private int lootRare;
    private int remainStackEpic;
    private int stepTutorial;
    private long currentLoginAt;
    private long currentLoginAtForBoostItem;
    private bool rewardDailyLogin;
    private bool hasReward;
    private int mailCount;
    private string idSpecialPurchaseWasBought;
    private long timeResetFreeLootBox;
    private long memberShipExpired;
    private bool isMembership;
    private bool isMembershipDailyLogin;
    private int membershipType;
    private int curSkillPoint;
    private int buySkillPointTimes;
    private int limitMatches;
    private bool isRentCar;
    private long carRentalTimeExpired;
    private int limitVideo;
    private bool isLikedFB;

    public int Coin
    {
        get { return coin; }
        set
        {
            // The check drops callbacks for equal values, and the field is written before the
            // callback, so a handler that reads Coin sees the new amount. Example: with coin at
            // 100, setting 100 does nothing; setting 150 stores 150 and then calls
            // coinChanged(150).
            if (coin != value)
            {
                coin = value;
                // The null check is needed because invoking a delegate that has no listeners
                // throws NullReferenceException.
                if (coinChanged != null) coinChanged(value);
            }
        }
    }

    public int Gem
    {
        get { return gem; }
        set
        {
            if (gem != value)
            {
                gem = value;
                if (gemChanged != null) gemChanged(value);
            }
        }
    }

    public int Exp
    {
        get { return exp; }
        set
        {
            if (exp != value)
            {
                exp = value;
                if (expChanged != null) expChanged(value);
            }
        }
    }

    public int Scrap
    {
        get { return scrap; }
        set
        {
            if (scrap != value)
            {
                scrap = value;
                if (scrapChanged != null) scrapChanged(value);
            }
        }
    }

    public int CraftSkin
    {
        get { return craftSkin; }
        set
        {
            if (craftSkin != value)
            {
                craftSkin = value;
                if (craftSkinChanged != null) craftSkinChanged(value);
            }
        }
    }

    public int BoostExpMatch
    {
        get { return boostExpMatch; }
        set
        {
            if (boostExpMatch != value)
            {
                boostExpMatch = value;
                if (boostExpMatchChanged != null) boostExpMatchChanged(value);
            }
        }
    }

    public int BoostCoinMatch
    {
        get { return boostCoinMatch; }
        set
        {
            if (boostCoinMatch != value)
            {
                boostCoinMatch = value;
                if (boostCoinMatchChanged != null) boostCoinMatchChanged(value);
            }
        }
    }

    /// <summary>
    /// The expiry values are long, so they hold numbers beyond the int range, and their callbacks
    /// take long as well.
    /// </summary>
    public long BoostExpiredExp
    {
        get { return boostExpiredExp; }
        set
        {
            if (boostExpiredExp != value)
            {
                boostExpiredExp = value;
                if (boostExpiredExpChanged != null) boostExpiredExpChanged(value);
            }
        }
    }

    public long BoostExpiredCoin
    {
        get { return boostExpiredCoin; }
        set
        {
            if (boostExpiredCoin != value)
            {
                boostExpiredCoin = value;
                if (boostExpiredCoinChanged != null) boostExpiredCoinChanged(value);
            }
        }
    }

    /// <summary>
    /// BuyBoostItemAt and the two ban properties below store values without any callback, unlike
    /// the notifying setters around them.
    /// </summary>
    public long BuyBoostItemAt
    {
        get { return buyBoostItemAt; }
        set { buyBoostItemAt = value; }
    }

    /// <summary>
    /// Held as int, so its range ends near 2.1 billion, unlike the long time fields.
    /// </summary>
    public int TimeBannedUserEnterGiftCode
    {
        get { return banTime; }
        set { banTime = value; }
    }

    public bool IsBanned
    {
        get { return isBanned; }
        set { isBanned = value; }
    }

    public int Level
    {
        get { return level; }
        set
        {
            if (level != value)
            {
                level = value;
                if (levelChanged != null) levelChanged(value);
            }
        }
    }

    /// <summary>
    /// Each loot box count raises its own callback, so a listener on one kind does not hear changes
    /// to the others. PlayerModel.GetAllBoxRemain sums all three.
    /// </summary>
    public int LootLevelUp
    {
        get { return lootLevelUp; }
        set
        {
            if (lootLevelUp != value)
            {
                lootLevelUp = value;
                if (lootLevelUpChanged != null) lootLevelUpChanged(value);
            }
        }
    }

    public int LootCommon
    {
        get { return lootCommon; }
        set
        {
            if (lootCommon != value)
            {
                lootCommon = value;
                if (lootCommonChanged != null) lootCommonChanged(value);
            }
        }
    }

    public int LootRare
    {
        get { return lootRare; }
        set
        {
            if (lootRare != value)
            {
                lootRare = value;
                if (lootRareChanged != null) lootRareChanged(value);
            }
        }
    }

    public int RemainStackEpic
    {
        get { return remainStackEpic; }
        set
        {
            if (remainStackEpic != value)
            {
                remainStackEpic = value;
                if (remainStackEpicChanged != null) remainStackEpicChanged(value);
            }
        }
    }

    public int StepTutorial
    {
        get { return stepTutorial; }
        set
        {
            if (stepTutorial != value)
            {
                stepTutorial = value;
                if (stepTutorialChanged != null) stepTutorialChanged(value);
            }
        }
    }

    /// <summary>
    /// From here to the end, every property setter is plain, with no change callback.
    /// </summary>
    public long CurrentLoginAt
    {
        get { return currentLoginAt; }
        set { currentLoginAt = value; }
    }

    public long CurrentLoginAtForBoostItem
    {
        get { return currentLoginAtForBoostItem; }
        set { currentLoginAtForBoostItem = value; }
    }

    public bool RewardDailyLogin
    {
        get { return rewardDailyLogin; }
        set { rewardDailyLogin = value; }
    }

    public bool HasReward
    {
        get { return hasReward; }
        set { hasReward = value; }
    }

    public int MailCount
    {
        get { return mailCount; }
        set { mailCount = value; }
    }

    /// <summary>
    /// Null until assigned, since the string field has no initializer.
    /// </summary>
    public string IDSpecialPurchaseWasBought
    {
        get { return idSpecialPurchaseWasBought; }
        set { idSpecialPurchaseWasBought = value; }
    }

    public long TimeResetFreeLootBox
    {
        get { return timeResetFreeLootBox; }
        set { timeResetFreeLootBox = value; }
    }

    public long MembershipExpried
    {
        get { return memberShipExpired; }
        set { memberShipExpired = value; }
    }

    /// <summary>
    /// IsMembership is a separate flag; setting MembershipExpried does not change it, and setting
    /// the flag does not change the expiry.
    /// </summary>
    public bool IsMembership
    {
        get { return isMembership; }
        set { isMembership = value; }
    }

    public bool IsMembershipDailyLogin
    {
        get { return isMembershipDailyLogin; }
        set { isMembershipDailyLogin = value; }
    }

    public int MembershipType
    {
        get { return membershipType; }
        set { membershipType = value; }
    }

    /// <summary>
    /// Skill point values raise no callback, unlike the currencies above, so assigning them
    /// notifies no listener.
    /// </summary>
    public int CurSkillPoint
    {
        get { return curSkillPoint; }
        set { curSkillPoint = value; }
    }

    public int BuySkillPointTimes
    {
        get { return buySkillPointTimes; }
        set { buySkillPointTimes = value; }
    }

    public int LimitMatches
    {
        get { return limitMatches; }
        set { limitMatches = value; }
    }

    /// <summary>
    /// IsRentCar is stored apart from CarRentalTimeExpired, and nothing here keeps the flag in step
    /// with the expiry, so callers set each one.
    /// </summary>
    public bool IsRentCar
    {
        get { return isRentCar; }
        set { isRentCar = value; }
    }

    public long CarRentalTimeExpired
    {
        get { return carRentalTimeExpired; }
        set { carRentalTimeExpired = value; }
    }

    public int LimitVideo
    {
        get { return limitVideo; }
        set { limitVideo = value; }
    }

    public bool IsLikedFB
    {
        get { return isLikedFB; }
        set { isLikedFB = value; }
    }

    /// <summary>
    /// Raises dailyQuestCountChanged without a payload or a change check, so every call notifies
    /// listeners even when nothing differs.
    /// </summary>
    public void InvokeUpdateDailyQuestCount()
    {
        if (dailyQuestCountChanged != null) dailyQuestCountChanged();
    }

    /// <summary>
    /// Types not listed, COMMON among them, fall through to the common count. Example: LEVEL_UP
    /// with lootLevelUp at 3 returns 3.
    /// </summary>
    public int GetLootBoxRemain(LootBoxType lootType)
    {
        switch (lootType)
        {
            case LootBoxType.RARE:
                return LootRare;
            case LootBoxType.LEVEL_UP:
                return LootLevelUp;
            default:
                return LootCommon;
        }
    }
}

/// <summary>
/// Match statistics for a player. The counters have plain setters, while Score, Rank and
/// TimeRefreshRanking notify listeners.
/// </summary>
public class PlayerStatistics
{
    public const string KEY_COUNT_KILL = "COUNT_KILL";
    public const string KEY_COUNT_DEAD = "COUNT_DEAD";
    public const string KEY_COUNT_ASSIST = "COUNT_ASSIST";
    public const string KEY_KILL_STREAK = "KILL_STREAK";
    public const string KEY_MATCHES_PLAYED = "MATCHES_PLAYED";
    public const string KEY_MATCHES_WIN = "MATCHES_WIN";
    public const string KEY_SCORE = "SCORE";
    public const string KEY_RANK = "RANK";

    public const string KEY_TIME_REFRESH = "TIME_REFRESH_RANKING";

    private int countKill;
    private int countDead;
    private int countAssist;
    private int killStreak;
    private int matchesPlayed;
    private int matchesWin;
    private int score;
    private int rank;
    private long timeRefreshRanking;

    public Action<int> scoreChanged;
    public Action<int> rankChanged;
    public Action<long> timeRefreshRankingChanged;

    public int CountKill
    {
        get { return countKill; }
        set { countKill = value; }
    }

    public int CountDead
    {
        get { return countDead; }
        set { countDead = value; }
    }

    public int CountAssist
    {
        get { return countAssist; }
        set { countAssist = value; }
    }

    public int KillStreak
    {
        get { return killStreak; }
        set { killStreak = value; }
    }

    public int MatchesPlayed
    {
        get { return matchesPlayed; }
        set { matchesPlayed = value; }
    }

    public int MatchesWin
    {
        get { return matchesWin; }
        set { matchesWin = value; }
    }

    public int Score
    {
        get { return score; }
        set
        {
            // Here the callback runs before the field is stored, the reverse of PlayerProperty.
            // Example: with score at 10, setting 25 calls scoreChanged(25) while Score still
            // returns 10, and only then does score become 25.
            if (score != value)
            {
                if (scoreChanged != null) scoreChanged(value);
            }
            // The store is unconditional, so an equal value is written again without a callback.
            score = value;
        }
    }

    public int Rank
    {
        get { return rank; }
        set
        {
            // Same order as Score: rankChanged gets the new value as its argument, but reading
            // Rank still gives the old one.
            if (rank != value)
            {
                if (rankChanged != null) rankChanged(value);
            }
            rank = value;
        }
    }

    public long TimeRefreshRanking
    {
        get { return timeRefreshRanking; }
        set
        {
            // Same pattern for the refresh time, with a long argument.
            if (timeRefreshRanking != value)
            {
                if (timeRefreshRankingChanged != null) timeRefreshRankingChanged(value);
            }
            timeRefreshRanking = value;
        }
    }
}
