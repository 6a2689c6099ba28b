namespace RALNEREX.SFS2X.Network
{
    /// <summary>
    /// The request types, sent as their int value at index 1 of the request header. The server
    /// knows them by the same numbers.
    /// </summary>
    public enum SGSFRequestType
    {
        #region Login and user
        LOGIN_VIA_GUESS = 1,
        LOGIN_VIA_FB = 2,
        LOGIN_VIA_GOOGLE = 3,
        LOGIN_VIA_USERNAME = 4,
        REGISTER_NEW_USER = 5,
        GET_USER_DATA = 6,
        GET_USER_INFO = 7,
        CHANGE_NAME = 8,
        SAVE_STEP_TUTORIAL = 9,
        #endregion

        #region Shop and purchases
        BUY_COIN = 10,
        BUY_GEM = 11,
        BUY_BOOST_ITEM = 12,
        BUY_BOOST_EXP_ITEM = 13,
        BUY_BOOST_COIN_ITEM = 14,
        BUY_LOOTBOX = 15,
        OPEN_LOOTBOX = 16,
        PURCHASE_CAR = 17,
        PURCHASE_DIRECTLY = 18,
        RENT_CAR = 19,
        MEMBER_SHIP = 20,
        SPECIAL_PURCHASE = 21,
        SKIN_PACKAGE = 22,
        UNLOCK_SKIN = 23,
        REFILL_CAR_STAMINA = 24,
        RESPAWN = 25,
        #endregion

        #region Skills and chips
        BUY_SKILL_PAGE = 26,
        BUY_SKILL_POINT = 27,
        LEARN_SKILL = 28,
        RESET_SKILL = 29,
        EQUIP_CHIP = 30,
        UPGRADE_CHIP = 31,
        BREAK_CHIP = 32,
        BREAK_MULTI_CHIP = 33,
        #endregion

        #region Mail, rewards and ranking
        READ_MAIL = 34,
        REWARD_GIFTBOX = 35,
        GIFT_CODE = 36,
        BAN_GIFT_CODE = 37,
        LIKE_FACEBOOK = 38,
        VIDEO_REWARD = 39,
        INSTANT_BOOST_EXP = 40,
        INSTANT_BOOST_COIN = 41,
        UPDATE_RANKING = 42,
        #endregion
    }

    /// <summary>
    /// The type a reply carries at index 3 of its header: the type of the request it answers.
    /// </summary>
    public enum SGSFResponseType
    {
        LOGIN_VIA_GUESS = SGSFRequestType.LOGIN_VIA_GUESS,
        LOGIN_VIA_FB = SGSFRequestType.LOGIN_VIA_FB,
        LOGIN_VIA_GOOGLE = SGSFRequestType.LOGIN_VIA_GOOGLE,
        LOGIN_VIA_USERNAME = SGSFRequestType.LOGIN_VIA_USERNAME,
        REGISTER_NEW_USER = SGSFRequestType.REGISTER_NEW_USER,
        GET_USER_DATA = SGSFRequestType.GET_USER_DATA,
        GET_USER_INFO = SGSFRequestType.GET_USER_INFO,
        CHANGE_NAME = SGSFRequestType.CHANGE_NAME,
        SAVE_STEP_TUTORIAL = SGSFRequestType.SAVE_STEP_TUTORIAL,
        BUY_COIN = SGSFRequestType.BUY_COIN,
        BUY_GEM = SGSFRequestType.BUY_GEM,
        BUY_BOOST_ITEM = SGSFRequestType.BUY_BOOST_ITEM,
        BUY_BOOST_EXP_ITEM = SGSFRequestType.BUY_BOOST_EXP_ITEM,
        BUY_BOOST_COIN_ITEM = SGSFRequestType.BUY_BOOST_COIN_ITEM,
        BUY_LOOTBOX = SGSFRequestType.BUY_LOOTBOX,
        OPEN_LOOTBOX = SGSFRequestType.OPEN_LOOTBOX,
        PURCHASE_CAR = SGSFRequestType.PURCHASE_CAR,
        PURCHASE_DIRECTLY = SGSFRequestType.PURCHASE_DIRECTLY,
        RENT_CAR = SGSFRequestType.RENT_CAR,
        MEMBER_SHIP = SGSFRequestType.MEMBER_SHIP,
        SPECIAL_PURCHASE = SGSFRequestType.SPECIAL_PURCHASE,
        SKIN_PACKAGE = SGSFRequestType.SKIN_PACKAGE,
        UNLOCK_SKIN = SGSFRequestType.UNLOCK_SKIN,
        REFILL_CAR_STAMINA = SGSFRequestType.REFILL_CAR_STAMINA,
        RESPAWN = SGSFRequestType.RESPAWN,
        BUY_SKILL_PAGE = SGSFRequestType.BUY_SKILL_PAGE,
        BUY_SKILL_POINT = SGSFRequestType.BUY_SKILL_POINT,
        LEARN_SKILL = SGSFRequestType.LEARN_SKILL,
        RESET_SKILL = SGSFRequestType.RESET_SKILL,
        EQUIP_CHIP = SGSFRequestType.EQUIP_CHIP,
        UPGRADE_CHIP = SGSFRequestType.UPGRADE_CHIP,
        BREAK_CHIP = SGSFRequestType.BREAK_CHIP,
        BREAK_MULTI_CHIP = SGSFRequestType.BREAK_MULTI_CHIP,
        READ_MAIL = SGSFRequestType.READ_MAIL,
        REWARD_GIFTBOX = SGSFRequestType.REWARD_GIFTBOX,
        GIFT_CODE = SGSFRequestType.GIFT_CODE,
        BAN_GIFT_CODE = SGSFRequestType.BAN_GIFT_CODE,
        LIKE_FACEBOOK = SGSFRequestType.LIKE_FACEBOOK,
        VIDEO_REWARD = SGSFRequestType.VIDEO_REWARD,
        INSTANT_BOOST_EXP = SGSFRequestType.INSTANT_BOOST_EXP,
        INSTANT_BOOST_COIN = SGSFRequestType.INSTANT_BOOST_COIN,
        UPDATE_RANKING = SGSFRequestType.UPDATE_RANKING,
    }

    /// <summary>
    /// The messages the server pushes, at index 2 of a message header. OverloadSFS registers a
    /// handler for each one.
    /// </summary>
    public enum SGSFMessageFromServerType
    {
        REWARD_MATCH = 1,       // the result of a finished match, for each player in it
        DAILY_QUEST = 2,        // daily quest counts that changed
    }

    /// <summary>
    /// The one-way messages to the server, at index 1 of the message header.
    /// </summary>
    public enum SGSFMessageToServerType
    {
        REWARD_MATCH = 1,       // sent by the battle server when a match ends
        LIMIT_MATCH = 2,        // counts a match against the player's daily limit
        CONSUME_STAMINA = 3,    // a player's car has entered a match
    }

    /// <summary>
    /// The error code at index 1 of every reply header. Zero is success under each of its names.
    /// </summary>
    public enum SGSFErrorCode
    {
        NONE = 0,
        SUCCESS = NONE,
        OK = NONE,
        NO_ERROR = NONE,
        NO_ERR = NONE,

        NOT_ENOUGH_COIN = 1,
        NOT_ENOUGH_GEM = 2,
        NOT_ENOUGH_SCRAP = 3,
        NOT_ENOUGH_CRAFT = 4,
        FULL_STAMINA = 5,
        CHANGE_UID = 6,                         // the account is bound to another uid
        BUY_PURCHASE_TRANSACTION_EXISTS = 7,    // the store transaction was already credited
        GIFTCODE_WAS_USED = 8,
    }

    /// <summary>
    /// The error code as the response classes compare it: ErrorCode == (int)CODE_ERROR.SUCCESS.
    /// </summary>
    public class SGResponseError
    {
        public enum CODE_ERROR
        {
            SUCCESS = SGSFErrorCode.SUCCESS,
        }
    }
}
