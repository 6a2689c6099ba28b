/// <summary>
/// Ids shared with the server and the config tables.
/// </summary>
public class AppConst
{
    /// <summary>
    /// Player skill ids, the id column of ConfigPlayerSkill: 1 to 15 in table order.
    /// </summary>
    public enum PlayerSkillID
    {
        SKILL_MERCILESS = 1,
        SKILL_PRECISION = 2,
        SKILL_LAST_SHOT = 3,
        SKILL_OPPORTUNIST = 4,
        SKILL_PIERCING = 5,
        SKILL_ARMOR_PLATING = 6,
        SKILL_MORE_SUPPORT = 7,
        SKILL_SWIFTNESS = 8,
        SKILL_AUTO_REPAIR = 9,
        SKILL_BOUNTY_HUNTER = 10,
        SKILL_RUSH_HOUR = 11,
        SKILL_SENTINEL = 12,
        SKILL_COLD_BLOODED = 13,
        SKILL_SURGE = 14,
        SKILL_HASTE = 15
    }
}
