using UnityEngine;

/// <summary>
/// Chip stat kinds. Numeric values identify attributes, so existing numbers must not be reused or
/// shifted.
/// </summary>
public enum ChipAttribute
{
    None = 0,

    /// <summary>
    /// Values 1 to 9 are defensive bonuses: max HP, damage reductions, and repair or shield boosts.
    /// </summary>
    MaxHP = 1, // Increase max HP.
    ReduceMachineDmg = 2, // Reduce machine dmg receive.
    ReducePowerDmg = 3, // Reduce power dmg receive.
    ReduceHomingDmg = 4, // Reduce homing dmg receive.
    ReduceNapalmDmg = 5, // Reduce napalm dmg receive.
    ReduceMortarDmg = 6, // Reduce mortar dmg receive.
    ReduceBadEffect = 7, // Reduce the duration of bad effect. (Ice, virut, stun, )
    RepairAmount = 8, // Increase repair amount + duration.
    ShieldAmount = 9, // Increase shield amount + duration.

    /// <summary>
    /// Values 10 to 16 add damage per weapon type.
    /// </summary>
    AddHomingDmg = 10, // Increase dmg homing.
    AddPowerDmg = 11, // Increase dmg power.
    AddNapalmDmg = 12, // Increase dmg napalm.
    AddMortarDmg = 13, // Increase dmg mortar.
    AddBouncerDmg = 14, // Increase dmg bouncer.
    AddMachineDmg = 15, // Increase dmg machine.
    AddGrenadeDmg = 16, // Increase dmg grenade.

    /// <summary>
    /// Values 17 and 18 raise missile speed for the power and homing weapons.
    /// </summary>
    AddPowerSpeed = 17, // Increase power speed missile
    AddHomingSpeed = 18, // Increase homing speed missile

    /// <summary>
    /// Values 19 to 22 tune the special skill's stacks, damage and timers.
    /// </summary>
    AddStackSpecialSkill = 19, // Increase number skill special stack
    AddDamageSpecialSkill = 20, // Increase damage special skill
    AddCooldownTimeSpecialSkill = 21, // Increase cooldown time skill special 
    AddRechargeTimeSpecialSkill = 22, // Increase recharge time skill special 

    /// <summary>
    /// Values from 23 on belong to individual car skills. New entries should take the next free
    /// number.
    /// </summary>
    AddAOEShockWave = 23, // Increase AOE shockwave skill
    AddDmgShockWave = 24, // Increase DMG shockwave skill,
    AddFlamethrowerDuration = 25, // Increase Flamethrower Duration
    AddFlamethrowerBurningDmg = 26, // Increase Flamethrower Burning Dmg
    AddSpeedSpiderMine = 27, // Increase Speed spiderMine skill
    AddDurationSpiderMine = 28, // Increase Duration spiderMine skill
    /// <summary>
    /// Values 29 and 30 add damage to the bus missile and last breath skills.
    /// </summary>
    AddBusMissileDmg = 29,
    AddLastBreathDmg = 30,
    AddTeslaStunDuration = 31, // Increase StunDuration Tesla skill
    AddTeslaDmg = 32, // Increase Dmg Tesla skill
    AddInvisibleDuration = 33, // Increase invisible duration
    AddDmgFirstShot = 34, // Increase damage first attack after invisible
    AddGuiltyDuration = 35, // Increase guilty duration
    AddGuiltyDmg = 36, // Increase guilty additional damage
    AddFreezeIceSphereDuration = 37, // Increase freeze duration ice sphere skill
    AddDmgIceSphere = 38, // Increase additional damage ice sphere skill
    AddHPAbsorb = 39, // Increase HP absorb 
    AddVirusDmg = 40, // Increase virus dmg 
    AddDeathRayDuration = 41, // Increase duration laser skill
    AddDeathRayDmg=42, // Increase DMG laser skill 
};
