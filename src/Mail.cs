using System.Collections.Generic;

/// <summary>
/// One message read from the login data. Constructing it changes the player's shared MailCount, so
/// build one only where the count has already been raised for it.
/// </summary>
public class MailBox
{
    public const string KEY_ID = "ID";
    public const string KEY_SENDER = "SENDER";
    public const string KEY_TITLE = "TITLE";
    public const string KEY_MESSAGE = "MESSAGE";
    public const string KEY_UNREAD = "UNREAD";
    public int id;
    public string sender;
    public string title;
    public string message;
    public bool unread;

    public MailBox(int _id, string _sender, string _title, string _message, string _unread)
    {
        id = _id;
        sender = _sender;
        title = _title;
        message = _message;
        // Only the exact string "1" counts as unread. Any other value, including null or an empty
        // string, means read.
        unread = _unread == "1" ? true : false;
        if (unread == false)
        {
            // Callers add the whole array size to MailCount before building entries. Removing one
            // here for each read message leaves only unread ones counted. For example, 5 messages
            // with 2 read give 5 - 2 = 3.
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.MailCount -= 1;
        }
    }
}

/// <summary>
/// Reward amounts carried by one gift box, one field per reward kind.
/// </summary>
public struct GiftReward
{
    public int coin;
    public int gem;
    public int scrap;
    public int craftSkin;
    public int numLootCommon;
    public int numLootRare;
    public int hourBoostExp;
    public int hourBoostCoin;
    public int numMatchBoostExp;
    public int numMatchBoostCoin;
    /// <summary>
    /// Parameter order differs from field order: the per-match boosts come before the per-hour
    /// boosts. Pass arguments by position accordingly.
    /// </summary>
    public GiftReward(int _coin, int _gem, int _scrap, int _craftSkin, int _numLootCommon, int _numLootRare,
        int _numMatchBoostExp, int _numMatchBoostCoin, int _hourBoostExp, int _hourBoostCoin)
    {
        coin = _coin;
        gem = _gem;
        scrap = _scrap;
        craftSkin = _craftSkin;
        numLootCommon = _numLootCommon;
        numLootRare = _numLootRare;
        numMatchBoostExp = _numMatchBoostExp;
        numMatchBoostCoin = _numMatchBoostCoin;
        hourBoostExp = _hourBoostExp;
        hourBoostCoin = _hourBoostCoin;
    }
}

/// <summary>
/// One gift box. The KEY_ constants are the field names read from each gift box object in the login
/// data.
/// </summary>
public class GiftBoxContent
{
    public const string KEY_ID = "ID";
    public const string KEY_TITLE = "TITLE";
    public const string KEY_MESSAGE = "MESSAGE";
    public const string KEY_COIN_REWARD = "COIN_REWARD";
    public const string KEY_GEM_REWARD = "GEM_REWARD";
    public const string KEY_SCRAP_REWARD = "SCRAP_REWARD";
    public const string KEY_CRAFT_SKIN = "CRAFT_SKIN";
    public const string KEY_LOOT_LEVELUP = "LOOT_LEVELUP";
    public const string KEY_LOOT_COMMON = "LOOT_COMMON";
    public const string KEY_LOOT_RARE = "LOOT_RARE";
    public const string KEY_BOOST_EXP_BY_HOUR = "BOOST_EXP_BY_HOUR";
    public const string KEY_BOOST_COIN_BY_HOUR = "BOOST_COIN_BY_HOUR";
    public const string KEY_BOOST_EXP_BY_MATCH = "BOOST_EXP_BY_MATCH";
    public const string KEY_BOOST_COIN_BY_MATCH = "BOOST_COIN_BY_MATCH";
    public const string KEY_EXPIRATION_DATE = "BOOST_EXPIRATION_DATE";

    public int id;
    public string title;
    public string message;
    public GiftReward giftReward;
    public GiftBoxContent(int _id, string _title, string _message, GiftReward _giftReward)
    {
        id = _id;
        title = _title;
        message = _message;
        giftReward = _giftReward;
    }
}

/// <summary>
/// Mail and gift boxes keyed by server ID. The global and private sets are kept apart, so an ID may
/// appear in both.
/// </summary>
public class PlayerMail
{
    public Dictionary<int, MailBox> dictGlobalMailBox = new Dictionary<int, MailBox>();
    public Dictionary<int, MailBox> dictPrivateMailBox = new Dictionary<int, MailBox>();
    public Dictionary<int, GiftBoxContent> dictGlobalGiftBox = new Dictionary<int, GiftBoxContent>();
    public Dictionary<int, GiftBoxContent> dictPrivateGiftBox = new Dictionary<int, GiftBoxContent>();
}
