/// <summary>
/// OnTakeDamage is 1 and OnKilledEnemy is 2.
/// </summary>
public enum SkillCondition
{
    None,

    // Only possible to get condition by server
    OnTakeDamage = 1,

    OnKilledEnemy,
}
