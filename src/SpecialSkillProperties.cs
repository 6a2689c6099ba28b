using UnityEngine;

/// <summary>
/// Used to save the specifics from all the skills.
/// </summary>
public struct SpecialSkillProperties
{
    /// <summary>
    /// Name of the skill.
    /// </summary>
    public string name;

    /// <summary>
    /// The Speed of the skill. i.e the machine gun skill, each bullet's speed.
    /// </summary>
    public float speed; // Km/h

    /// <summary>
    /// The cooldown of the skill.
    /// </summary>
    public float cooldown;

    /// <summary>
    /// Time stamp to determine if the skill is on cooldown.
    /// </summary>
    public float timeUseCoolDown;

    /// <summary>
    /// Time stamp to determine when to add a new skill stack.  in second
    /// </summary>
    public float timeStackCoolDown;

    /// <summary>
    /// Max number of stack hold by the skill. i.e. machine gun can has 20 stacks
    /// </summary>
    public byte maxStack;

    /// <summary>
    /// Kinetic dmg of the skill
    /// </summary>
    public short kineticDamage;

    /// <summary>
    /// Burning dmg of the skill
    /// </summary>
    public short burningDamage;

    /// <summary>
    /// Explosive dmg of the skill
    /// </summary>
    public short explosiveDamage;

    /// <summary>
    /// Power Impact of the skill.
    /// </summary>
    public int powerImpact;

    /// <summary>
    /// Radius Impact of the skill.
    /// </summary>
    public float radiusImpact;

    /// <summary>
    /// UpwardsModifier of the skill. 
    /// </summary>
    public float upwardsModifier;

    /// <summary>
    /// Effect Duration of the skill
    /// </summary>
    public float durationEffect;

    /// <summary>
    /// Extra Effect 1, can be anything run in skill
    /// </summary>    
    public float extraEffect1; // Note: duration bus full stack

    /// <summary>
    /// Extra Effect 2, can be anything run in skill
    /// </summary>    
    public float extraEffect2;

    /// <summary>
    /// Time destroy skill effect
    /// </summary>
    public float timeDestroy;
}
