/*
 * Shared constants: icon asset names for currencies, loot cubes and boosters, the names of object
 * pools, and a small value pair used by a skill.
 */
using UnityEngine;

public class IconName
{
    public const string COIN = "coin_icon";
    public const string GEM = "diamond_icon";
    public const string SCRAP = "scrap_icon";
    public const string CRAFT_SKIN = "sapphire_icon";
    public const string LOOT_LEVELUP = "cube_sliver";
    public const string LOOT_COMMON = "cube_blue";
    public const string LOOT_RARE = "cube_yellow";
    public const string DAILY_BOOSTER = "daily_booster_icon";
    public const string BOOST_EXP = "exp_booster_icon";
    public const string BOOST_COIN = "coin_booster_icon";
}


//define pool name 
public class DefinedPoolName
{
    /// <summary>
    /// These are static fields, not const, so any code can reassign them at run time, and lookups
    /// made after such a change see the new name.
    /// </summary>
    public static string PROJECTILES = "Projectiles";
    public static string MUZZLES = "Muzzles";
    public static string COLLIDE_HIT = "CollideHit";
    public static string ITEM = "Item";
    public static string GET_ITEM_FX = "GetItemFx";
    public static string EFFECTS = "Effects";
    public static string HUD_TEXT = "HUDTextManager";
}

/// <summary>
/// A value type pairing an amount with a health threshold, so assigning it copies both floats and
/// changing the copy leaves the original untouched.
/// </summary>
public struct MercilessSkillProp{
    public float value;
    public float belowHPCondition;

    public MercilessSkillProp(float _value, float _belowHPCondition)
    {
        value = _value;
        belowHPCondition = _belowHPCondition;
    }
}
