/// <summary>
/// Skill tree branches are numbered 0 to 2, starting with Offense.
/// </summary>
public enum SkillTreeType
{
    Offense = 0,

    Defense,

    Ability,
};
