/// <summary>
/// Skill target choice: Self, the default 0, or CurrentTarget.
/// </summary>
public enum SkillTargeting
{
    Self,

    CurrentTarget,
}
