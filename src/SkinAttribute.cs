using UnityEngine;

/// <summary>
/// Skin bonus kinds. 0 means no bonus.
/// </summary>
public enum SkinAttribute
{
    None = 0,

    MaxHP =1, // Increase Max hp

    SupportSkillCoolDown = 2, // Reduce Support Skill cool down

    BadEffectDuration = 3, // Reduce bad effect duration
}
