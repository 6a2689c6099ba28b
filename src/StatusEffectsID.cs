/// <summary>
/// Status Effects ID are Statuses Effects that applies to a skill.
/// </summary>
public enum StatusEffectsID
{
    /// <summary>
    /// Slows a target down, reducing the target's movement speed.
    /// The amount of speed reduced is determined in the DataManager because it does not apply
    /// any effects to a target, by itself.
    /// </summary>
    Slow = 1,

    /// <summary>
    /// Stops the target completely. The target is left in an idle state until the effect has stopped.
    /// </summary>
    Stun,

    /// <summary>
    /// Sets the target on fire
    /// </summary>
    Burning,

    /// <summary>
    /// Increases damage received by the target.
    /// </summary>
    Guilty,

    /// <summary>
    /// Disables the target and does not allow it to perform any actions.
    /// Although, the target is still active and will allow you to interact with it.
    /// </summary>
    Disable,

    /// <summary>
    /// Freeze the target 
    /// </summary>
    Frost,

    /// <summary>
    /// Virus the target 
    /// </summary>
    Virus
};
