/*
 * A per-player model combining identity (ids, nickname, team, slot, country), match tallies and a
 * lazily created PlayerProperty of account values. It is built either from an OtherPlayerData for
 * a remote player or from explicit fields. It reports loot box counts by reading through Property.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


public class PlayerModel
{

    public const string TABLE_PROPERTY = "tb_property";
    public const string TABLE_SKILL = "tb_skill";
    public const string TABLE_SKILL_POINT = "tb_skill_point";
    public const string TABLE_CAR_CHIP = "tb_car_chip";
    public const string TABLE_INVENTORY_CHIP = "tb_inventory_chip";
    public const string TABLE_SKIN = "tb_skin";
    public const string TABLE_STATISTICS = "tb_statistics";
    public const string TABLE_MAIL_GLOBAL = "tb_mail_global";
    public const string TABLE_USER_MAIL = "tb_user_mail";
    public const string TABLE_GIFTBOX_GLOBAL = "tb_giftbox_global";
    public const string TABLE_GIFTBOX_PRIVATE = "tb_giftbox_private";
    public const string TABLE_MOST_CHARACTER_PLAYED = "tb_most_character_played";
    public const string TABLE_USER_PURCHASE_CAR = "tb_user_purchase_car";
    public const string KEY_COUNTRY = "COUNTRY";

    protected uint unetId;
    protected bool isPlayerMe;


    protected string userId = string.Empty;
    protected string nickName = string.Empty;

    protected string fbId;

    protected string googleId;

    protected byte team;
    protected byte slotId;

    protected string country = string.Empty;

    /// <summary>
    /// Public counters changed directly, with no change callbacks; each new model starts them at
    /// zero.
    /// </summary>
    public int totalDamageInMatch = 0;
    public int numDestroyCar = 0;


    protected PlayerProperty property;
    /// <summary>
    /// store player current controller
    /// </summary>
    public PlayerControllerNetwork pNet;

    /// <summary>
    /// Copies only userId, nickname, fbId and the controller, so unetId, team, slot and googleId
    /// keep their defaults. A null argument logs an error and leaves every field at its default,
    /// with userId and nickname as empty strings.
    /// </summary>
    public PlayerModel(OtherPlayerData data)
    {
        if (data != null)
        {
            Debug.Log("Constructor player from network " + data.userId);
            userId = data.userId;
            nickName = data.nickName;
            fbId = data.fbId;
            pNet = data.player;
        }
        else
        {
            Debug.LogError("Data null lay gi new");
        }
    }

    public PlayerModel(string _userID, string _nickname, string _fbid, uint _unetId, byte _team, PlayerControllerNetwork _pNet)
    {
        userId = _userID;
        nickName = _nickname;
        fbId = _fbid;
        unetId = _unetId;
        team = _team;
        pNet = _pNet;
    }

    #region PROPERTIES GETTERS SETTERS

    public string UserId
    {
        get { return userId; }
        set { userId = value; }
    }

    public string Nickname
    {
        get { return nickName; }
        set { nickName = value; }
    }

    public uint UnetId
    {
        get { return unetId; }
        set { unetId = value; }
    }

    public bool IsPlayerMe
    {
        get { return isPlayerMe; }
    }

    public string FbId
    {
        get { return fbId; }
        set { fbId = value; }
    }

    public string GoogleId
    {
        get { return googleId; }
        set { googleId = value; }
    }

    public byte Team
    {
        get { return team; }
        set { team = value; }
    }

    public byte SlotId
    {
        get { return slotId; }
        set { slotId = value; }
    }

    public string Country
    {
        get { return country; }
        set { country = value; }
    }

    /// <summary>
    /// Created on first read, so callers never get null and every later read returns the same
    /// object.
    /// </summary>
    public PlayerProperty Property
    {
        get
        {
            if (property == null)
            {
                property = new PlayerProperty();
            }
            return property;
        }
    }

    /// <summary>
    /// Types not listed fall to the level-up count, while PlayerProperty.GetLootBoxRemain falls to
    /// the common count instead, so the two differ only for values outside the three named cases.
    /// </summary>
    public int GetBoxRemainByType(LootBoxType type)
    {
        switch (type)
        {
            case LootBoxType.COMMON:
                return Property.LootCommon;
            case LootBoxType.RARE:
                return Property.LootRare;
            default:
                return Property.LootLevelUp;
        }
    }

    public int GetAllBoxRemain()
    {
        // Example: 2 common, 1 rare and 3 level-up boxes give 6. Reading Property here creates it
        // first if needed.
        int total = Property.LootCommon + Property.LootRare + Property.LootLevelUp;
        return total;
    }

    #endregion
}
