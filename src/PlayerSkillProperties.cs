using UnityEngine;

/// <summary>
/// Skill definition. value is held as a string.
/// </summary>
public struct PlayerSkillProperties
{
    public string name;

    public int id;                // Unique identifier

    public string describe;        // Text describe skill

    public int maxPoint;           // Maximum level

    public string value;

    public int requireUpgradedPoint;   // Required point to upgrade skill

    public int skillType;   // Type Skill
};
