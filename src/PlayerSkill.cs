/*
 * Applies passive player skills, each given by an id and a point level, to one car driven by
 * either an offline or a networked controller. Apply looks up the skill's config string and max
 * point, then calls a per-skill method that parses the string and usually scales it by point /
 * maxPoint. Some skills change stats once, such as max HP, crit rate, cooldowns or radar size.
 * Others store values in fields and subscribe to car or gunner events, so the bonus follows HP
 * changes, missile hits and misses, kills and newly added weapons. Most branches check the offline
 * controller first.
 */
using UnityEngine;
using System;

public class PlayerSkill
{
    /// <summary>
    /// Only the controller passed to the constructor is set; the other stays null, and carProps and
    /// carEvent come from the one that is set.
    /// </summary>
    PlayerController pOffline;
    PlayerControllerNetwork pOnline;

    CarProperties carProps;
    CarEventHandler carEvent;

    //Skill 1: Merciless
    float valueMercilessSkill;
    /// <summary>
    /// Stored as fractions after ApplyMercilessSkill: the point-scaled bonus, and the HP threshold
    /// divided by 100.
    /// </summary>
    float mercilessSkillHPCondition;

    //Skill 2: Precision
    //See in void ApplyPrecisionSkill() function

    //Skill 3: Last Shot
    float valueIncreaseDamage;
    float lastShotHPCondition;
    /// <summary>
    /// True while the Last Shot bonus is on the weapons; it keeps CheckLastShot from reapplying or
    /// re-clearing the bonus on every HP update.
    /// </summary>
    bool isLastShot = false;

    //Skill 4: Opportunist
    float valueOpportunistDamage;

    //Skill 5: Piercing
    float valuePiercingDamage;
    /// <summary>
    /// Piercing stack: grows by valuePiercingDamage on each missile hit, is capped at
    /// maxPiercingDamage and resets to 0 on a miss.
    /// </summary>
    float currentPiercingDamage;
    float maxPiercingDamage;

    //Skill 6: Armor Plating
    //See in void ApplyArmorPlatingSkill() function

    //Skill 7: More Support
    //See in void ApplyMoreSupportSkill() function

    //Skill 8: Swiftness
    //See in void ApplySwiftnessSkill() function

    //Skill 9: Auto Repair
    //See in void ApplyAutoRepairSkill() function

    //Skill 10: Bounty Hunter
    int valueBountyHunter;
    /// <summary>
    /// Running total of HP granted by Bounty Hunter kills, compared with maxValueBountyHunter to
    /// stop further gains.
    /// </summary>
    int currentValueBountyHunter;
    int maxValueBountyHunter;

    //Skill 11: Rush Hour
    //See in void ApplyRushHourSkill() function

    //Skill 12: Sentinel
    //See in void ApplySentinelSkill() function

    //Skill 13: Cold Blooded
    //See in void ApplyColdBloodedSkill() function

    //Skill 14: Surge
    //See in void ApplySurgeSkill() function

    //Skill 15: Haste
    //See in void ApplyHasteSkill() function

    public PlayerSkill(PlayerController _pOffline)
    {
        pOffline = _pOffline;
        carProps = pOffline.carProps;
        carEvent = pOffline.carEvent;
    }

    public PlayerSkill(PlayerControllerNetwork _pOnline)
    {
        pOnline = _pOnline;
        carProps = pOnline.carProps;
        carEvent = pOnline.carEvent;
    }

    /// <summary>
    /// If the id has no config, an error is logged and nothing is applied; an id that has a config
    /// but no matching case below is ignored. The config value is a string whose layout depends on
    /// the skill, and some skills expect two parts separated by ';'.
    /// </summary>
    public void Apply(int idSkill, int point)
    {
        int skillMaxPoint = 1;
        string skillValue = string.Empty;

        var skillConfig = SGConfigManager.configPlayerSkill.GetSkillByID(idSkill);
        if (skillConfig != null)
        {
            skillMaxPoint = skillConfig.maxPoint;
            skillValue = skillConfig.value;
        }
        else
        {
            Debug.LogError("Cannot find player skill id = " + idSkill);
            return;
        }

        switch (idSkill)
        {
            case (int)AppConst.PlayerSkillID.SKILL_MERCILESS: ApplyMercilessSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_PRECISION: ApplyPrecisionSkill(skillValue, point, skillMaxPoint); break;

            case (int)AppConst.PlayerSkillID.SKILL_LAST_SHOT: ApplyLastShotSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_OPPORTUNIST: ApplyOpportunistSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_PIERCING: ApplyPiercingSkill(skillValue, point, skillMaxPoint); break;

            case (int)AppConst.PlayerSkillID.SKILL_ARMOR_PLATING: ApplyArmorPlatingSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_MORE_SUPPORT: ApplyMoreSupportSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_SWIFTNESS: ApplySwiftnessSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_AUTO_REPAIR: ApplyAutoRepairSkill(skillValue, point, skillMaxPoint); break;

            case (int)AppConst.PlayerSkillID.SKILL_BOUNTY_HUNTER: ApplyBountyHunterSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_RUSH_HOUR: ApplyRushHourSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_SENTINEL: ApplySentinelSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_COLD_BLOODED: ApplyColdBloodedSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_SURGE: ApplySurgeSkill(skillValue, point, skillMaxPoint); break;
            case (int)AppConst.PlayerSkillID.SKILL_HASTE: ApplyHasteSkill(skillValue, point, skillMaxPoint); break;
        }
    }

    #region Merciless
    void ApplyMercilessSkill(string value, int _pointSkill, int maxPoint)
    {
        // value holds bonus;HP threshold, both as percents. For example '30;50' at 2 of 3 points
        // gives 30*2/3/100 = 0.2 bonus and a 0.5 threshold. Fewer than two parts applies nothing,
        // and a part TryParse cannot read becomes 0.
        var skillValue = value.Split(';');
        if (skillValue.Length >= 2)
        {
            float.TryParse(skillValue[0], out valueMercilessSkill);
            float.TryParse(skillValue[1], out mercilessSkillHPCondition);

            valueMercilessSkill = valueMercilessSkill * _pointSkill / maxPoint / 100;
            mercilessSkillHPCondition = mercilessSkillHPCondition / 100;

            // Subscribing gives weapons added later the same prop; the loops below update the
            // existing main guns, guns and grenade items directly.
            carProps.gunner.OnAddedWeaponItem += AddMercilessSkillOnNewWeapon;

            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                carProps.gunner.mainGuns[i].bullet.mercilessSkill = new MercilessSkillProp(valueMercilessSkill, mercilessSkillHPCondition);
            }

            foreach (var item in carProps.gunner.ListGuns)
            {
                item.Value.bullet.mercilessSkill = new MercilessSkillProp(valueMercilessSkill, mercilessSkillHPCondition);
            }

            foreach (var item in carProps.gunner.ListGrenadeItem)
            {
                item.Value.bullet.mercilessSkill = new MercilessSkillProp(valueMercilessSkill, mercilessSkillHPCondition);
            }
        }
    }

    /// <summary>
    /// Handler for OnAddedWeaponItem that gives a new weapon's bullet the stored Merciless values.
    /// </summary>
    void AddMercilessSkillOnNewWeapon(BaseGun gun)
    {
        gun.bullet.mercilessSkill = new MercilessSkillProp(valueMercilessSkill, mercilessSkillHPCondition);
    }
    #endregion

    #region Precision
    void ApplyPrecisionSkill(string value, int _pointSkill, int maxPoint)
    {
        // A single percent; float.Parse throws on text it cannot read. For example '10' at 1 of 2
        // points adds 0.05 to the missile critical rate.
        float skillValue = float.Parse(value);
        skillValue = skillValue * _pointSkill / maxPoint / 100;

        carProps.criticalRateMissile += skillValue;
    }
    #endregion

    #region Last Shot
    void ApplyLastShotSkill(string value, int _pointSkill, int maxPoint)
    {
        var skillValue = value.Split(';');
        if (skillValue.Length >= 2)
        {
            float.TryParse(skillValue[0], out valueIncreaseDamage);
            float.TryParse(skillValue[1], out lastShotHPCondition);

            valueIncreaseDamage = valueIncreaseDamage * _pointSkill / maxPoint / 100;
            lastShotHPCondition = lastShotHPCondition / 100;

            // The bonus is not applied here; CheckLastShot turns it on or off as HP changes.
            carEvent.OnUpdateHPEvent += CheckLastShot;

            carProps.gunner.OnAddedWeaponItem += IncreaseLastShotDamageOnNewWeapon;
        }
    }

    /// <summary>
    /// A weapon added while the bonus is active gets it at once; a weapon added outside the bonus
    /// keeps its own rate.
    /// </summary>
    void IncreaseLastShotDamageOnNewWeapon(BaseGun gun)
    {
        if (isLastShot)
        {
            gun.rateLastShotDamage = valueIncreaseDamage;
        }
    }

    /// <summary>
    /// With a 30 percent threshold (0.3), HP 250/1000 = 0.25 turns the bonus on for all current
    /// weapons, and rising above 0.3 sets every rate back to 0. The isLastShot checks make each
    /// switch happen once per crossing.
    /// </summary>
    void CheckLastShot(short currentHP, short maxHP)
    {
        float hpPercent = (float)currentHP / maxHP;
        if (hpPercent <= lastShotHPCondition && !isLastShot)
        {
            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                carProps.gunner.mainGuns[i].rateLastShotDamage = valueIncreaseDamage;
            }

            foreach (var item in carProps.gunner.ListGuns)
            {
                item.Value.rateLastShotDamage = valueIncreaseDamage;
            }

            foreach (var item in carProps.gunner.ListGrenadeItem)
            {
                item.Value.rateLastShotDamage = valueIncreaseDamage;
            }

            isLastShot = true;
        }
        else if (hpPercent > lastShotHPCondition && isLastShot)
        {
            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                carProps.gunner.mainGuns[i].rateLastShotDamage = 0;
            }

            foreach (var item in carProps.gunner.ListGuns)
            {
                item.Value.rateLastShotDamage = 0;
            }

            foreach (var item in carProps.gunner.ListGrenadeItem)
            {
                item.Value.rateLastShotDamage = 0;
            }

            isLastShot = false;
        }
    }
    #endregion

    #region Opportunist
    void ApplyOpportunistSkill(string value, int _pointSkill, int maxPoint)
    {
        // Sets the bonus on every current weapon's bullet and hooks OnAddedWeaponItem for new
        // weapons, through whichever controller is set.
        valueOpportunistDamage = float.Parse(value);
        valueOpportunistDamage = valueOpportunistDamage * _pointSkill / maxPoint / 100;

        if (pOffline != null)
        {
            pOffline.carProps.gunner.OnAddedWeaponItem += AddOpportunistOnNewWeapon;

            for (int i = 0; i < pOffline.carProps.gunner.mainGuns.Count; i++)
            {
                pOffline.carProps.gunner.mainGuns[i].bullet.opportunistDamage = valueOpportunistDamage;
            }

            foreach (var item in pOffline.carProps.gunner.ListGuns)
            {
                item.Value.bullet.opportunistDamage = valueOpportunistDamage;
            }

            foreach (var item in pOffline.carProps.gunner.ListGrenadeItem)
            {
                item.Value.bullet.opportunistDamage = valueOpportunistDamage;
            }
        }
        else if (pOnline != null)
        {
            pOnline.carProps.gunner.OnAddedWeaponItem += AddOpportunistOnNewWeapon;

            for (int i = 0; i < pOnline.carProps.gunner.mainGuns.Count; i++)
            {
                pOnline.carProps.gunner.mainGuns[i].bullet.opportunistDamage = valueOpportunistDamage;
            }

            foreach (var item in pOnline.carProps.gunner.ListGuns)
            {
                item.Value.bullet.opportunistDamage = valueOpportunistDamage;
            }

            foreach (var item in pOnline.carProps.gunner.ListGrenadeItem)
            {
                item.Value.bullet.opportunistDamage = valueOpportunistDamage;
            }
        }
    }

    void AddOpportunistOnNewWeapon(BaseGun gun)
    {
        gun.bullet.opportunistDamage = valueOpportunistDamage;
    }
    #endregion

    #region Piercing
    void ApplyPiercingSkill(string value, int _pointSkill, int maxPoint)
    {
        var skillValue = value.Split(';');
        if (skillValue.Length >= 2)
        {
            // value holds per-hit step;cap, both as percents. For example '5;25' at 1 of 1 point
            // gives a step of 0.05 and a cap of 0.25.
            float.TryParse(skillValue[0], out valuePiercingDamage);
            float.TryParse(skillValue[1], out maxPiercingDamage);

            valuePiercingDamage = valuePiercingDamage * _pointSkill / maxPoint / 100;
            maxPiercingDamage = maxPiercingDamage / 100;

            // The stack starts at 0, and the gunner rate is synced to it before the hit and miss
            // events are hooked.
            currentPiercingDamage = 0;

            if (pOffline != null)
            {
                pOffline.carProps.gunner.RatePiercingDamage = currentPiercingDamage;

                pOffline.carProps.gunner.OnAddedWeaponItem += AddPiercingDamageOnNewWeapon;

                //Active Piercing
                pOffline.carEvent.OnMissileHitCarEvent += IncreasingDamagePiercing;
                pOffline.carEvent.OnMissileMissedEvent += ResetDamagePiercing;
            }
            else if (pOnline != null)
            {
                pOnline.carProps.gunner.RatePiercingDamage = currentPiercingDamage;

                pOnline.carProps.gunner.OnAddedWeaponItem += AddPiercingDamageOnNewWeapon;

                pOnline.carEvent.OnMissileHitCarEvent += IncreasingDamagePiercing;
                pOnline.carEvent.OnMissileMissedEvent += ResetDamagePiercing;
            }
        }
    }

    /// <summary>
    /// A new weapon takes the current stack value, so a weapon added mid-streak starts at that
    /// rate.
    /// </summary>
    void AddPiercingDamageOnNewWeapon(BaseGun gun)
    {
        gun.ratePiercingDamage = currentPiercingDamage;
    }

    /// <summary>
    /// Hit handler: with step 0.05 and cap 0.25, five hits reach 0.25 and later hits stay there.
    /// </summary>
    void IncreasingDamagePiercing()
    {
        currentPiercingDamage += valuePiercingDamage;
        if (currentPiercingDamage > maxPiercingDamage)
            currentPiercingDamage = maxPiercingDamage;

        carProps.gunner.RatePiercingDamage = currentPiercingDamage;
    }

    /// <summary>
    /// Miss handler: the whole stack is dropped at once rather than lowered by one step.
    /// </summary>
    void ResetDamagePiercing()
    {
        currentPiercingDamage = 0;

        if (pOffline != null)
        {
            pOffline.carProps.gunner.RatePiercingDamage = 0;
        }
        else if (pOnline != null)
        {
            pOnline.carProps.gunner.RatePiercingDamage = 0;
        }
    }
    #endregion

    #region Armor Plating
    void ApplyArmorPlatingSkill(string value, int _pointSkill, int maxPoint)
    {
        // Integer math truncates, so '25' at 2 of 3 points gives 50/3 = 16 extra max HP.
        int skillValue = int.Parse(value);
        skillValue = skillValue * _pointSkill / maxPoint;

        if (pOffline != null)
        {
            pOffline.maxHP += (short)skillValue;
        }
        else if (pOnline != null)
        {
            // Online, the new total is written through NetworkmaxHP instead of being added to
            // maxHP.
            pOnline.NetworkmaxHP = (short)(pOnline.maxHP + (short)skillValue);
        }
    }
    #endregion

    #region More Support
    void ApplyMoreSupportSkill(string value, int _pointSkill, int maxPoint)
    {
        int skillValue = int.Parse(value);
        skillValue = skillValue * _pointSkill / maxPoint;

        carProps.moreSupport += (short)skillValue;
    }
    #endregion

    #region Swiftness
    void ApplySwiftnessSkill(string value, int _pointSkill, int maxPoint)
    {
        // Lowers statusDuration by a fraction. For example '20' at 1 of 2 points gives 10, so
        // statusDuration drops by 0.1.
        float skillValue = float.Parse(value);
        skillValue = skillValue * _pointSkill / maxPoint;

        carProps.statusDuration += (-skillValue / 100);
    }
    #endregion

    #region Auto Repair
    void ApplyAutoRepairSkill(string value, int _pointSkill, int maxPoint)
    {
        // value holds regen amount;argument for AutoRegenHP. Unlike most skills, neither part is
        // scaled by points.
        var skillValue = value.Split(';');
        if (skillValue.Length >= 2)
        {
            int skillValue1 = 0;
            float skillValue2 = 0;

            int.TryParse(skillValue[0], out skillValue1);
            float.TryParse(skillValue[1], out skillValue2);

            if (pOffline != null)
            {
                pOffline.carProps.autoRegenHP = (short)skillValue1;
                pOffline.AutoRegenHP(skillValue2);
            }
            else if (pOnline != null)
            {
                pOnline.carProps.autoRegenHP = (short)skillValue1;
                // Online, only the server starts the regen; other instances just store
                // autoRegenHP.
                if (pOnline.isServer)
                {
                    pOnline.AutoRegenHP(skillValue2);
                }
            }
        }
    }
    #endregion

    #region Bounty Hunter
    void ApplyBountyHunterSkill(string value, int _pointSkill, int maxPoint)
    {
        var skillValue = value.Split(';');
        if (skillValue.Length >= 2)
        {
            // The first part is the cap and the second the per-kill HP gain, which is scaled by
            // points. Offline always subscribes, while online only the server does.
            int.TryParse(skillValue[0], out maxValueBountyHunter);
            int.TryParse(skillValue[1], out valueBountyHunter);

            valueBountyHunter = valueBountyHunter * _pointSkill / maxPoint;

            currentValueBountyHunter = 0;

            if (pOffline != null)
            {
                pOffline.carEvent.OnKillEvent += ActiveBountyHunter;
            }
            else if (pOnline != null)
            {
                if (pOnline.isServer)
                {
                    pOnline.carEvent.OnKillEvent += ActiveBountyHunter;
                }
            }
        }
    }

    /// <summary>
    /// The total grows before the cap check, so once a kill would pass the cap no HP is added, and
    /// later kills add none either. For example, with cap 50 and gain 20, the first two kills add
    /// 20 each; on the third the total is 60, which exceeds 50, so nothing is added.
    /// </summary>
    void ActiveBountyHunter(int countKill)
    {
        currentValueBountyHunter += valueBountyHunter;
        if (currentValueBountyHunter > maxValueBountyHunter)
            return;

        if (pOffline != null)
        {
            pOffline.maxHP += (short)valueBountyHunter;
            ManualSingletonMono<PlayerInfoUI>.Instance.SetHP(pOffline.CurrentHP, pOffline.maxHP);
        }
        else if (pOnline != null)
        {
            pOnline.NetworkmaxHP = (short)(pOnline.maxHP + (short)valueBountyHunter);
            // Only the local player's own HP display is refreshed.
            if (pOnline.isLocalPlayer)
            {
                ManualSingletonMono<PlayerInfoUI>.Instance.SetHP(pOnline.CurrentHP, pOnline.maxHP);
            }
        }
    }
    #endregion

    #region Rush Hour
    void ApplyRushHourSkill(string value, int _pointSkill, int maxPoint)
    {
        // The value is rounded up before the integer scaling, so '2.5' at 1 of 2 points gives
        // 3*1/2 = 1. Only an online controller gets the respawn reduction, which is stored as a
        // byte.
        int skillValue = Mathf.CeilToInt(float.Parse(value));
        skillValue = skillValue * _pointSkill / maxPoint;

        if (pOnline != null)
        {
            pOnline.carProps.decreaseRespawnTime = (byte)skillValue;
        }
    }
    #endregion

    #region Sentinel
    void ApplySentinelSkill(string value, int _pointSkill, int maxPoint)
    {
        int skillValue = int.Parse(value);
        skillValue = skillValue * _pointSkill / maxPoint;

        // Widens the radar collider on x and z only and leaves y unchanged. For example, z scale
        // 10 with 20 gives 10 + 10*20/100 = 12.
        Vector3 curScaleRadarCol = carProps.radarCol.transform.localScale;
        curScaleRadarCol.z += curScaleRadarCol.z * skillValue / 100;
        curScaleRadarCol.x += curScaleRadarCol.x * skillValue / 100;

        carProps.radarCol.transform.localScale = curScaleRadarCol;
    }
    #endregion

    #region Cold Blooded
    void ApplyColdBloodedSkill(string value, int _pointSkill, int maxPoint)
    {
        float skillValue = float.Parse(value);
        skillValue = skillValue * _pointSkill / maxPoint;

        for (int i = 0; i < carProps.skillManager.supportSkills.Count; i++)
        {
            var skill = carProps.skillManager.supportSkills[i];

            // Shortens each support skill's cooldown by a percent, so 10 s with 25 becomes 7.5 s.
            // A result of 0 or less, as at 100, is replaced by 1.
            float cooldownTime = skill.timeCooldown;
            cooldownTime *= (1 - skillValue / 100);
            if (cooldownTime <= 0)
            {
                cooldownTime = 1;
            }

            skill.timeCooldown = cooldownTime;
            // A running cooldown is clamped so it is not longer than the new cooldown.
            if (skill.m_currentTimeCooldown > skill.timeCooldown)
                skill.m_currentTimeCooldown = skill.timeCooldown;
        }
    }
    #endregion

    #region Surge
    void ApplySurgeSkill(string value, int _pointSkill, int maxPoint)
    {
        float skillValue = float.Parse(value);
        skillValue = skillValue * _pointSkill / maxPoint;

        for (int i = 0; i < carProps.skillManager.supportSkills.Count; i++)
        {
            var skill = carProps.skillManager.supportSkills[i];

            // Lengthens each support skill's duration by the percent, so 8 s with 25 becomes 10 s.
            float duration = skill.duration;
            duration += duration * skillValue / 100;

            skill.duration = duration;

            if (skill is RepairSkill)
            {
                var repairSkill = skill as RepairSkill;
                // RepairSkill also heals more by the same percent, truncated to int: 200 with 50
                // gives 300.
                repairSkill.HpRestore = (int)(repairSkill.HpRestore * (1 + skillValue / 100));
            }
        }
    }
    #endregion

    #region Haste
    void ApplyHasteSkill(string value, int _pointSkill, int maxPoint)
    {
        float skillValue = float.Parse(value);
        skillValue = skillValue * _pointSkill / maxPoint;

        // Adds the percent as a fraction to both cooldown extras of the car's special skill; for
        // example 20 at 1 of 2 points adds 0.1 to each.
        var specialSkill = carProps.gunner.specialSkill;

        specialSkill.extraTimeStackCooldown += skillValue / 100;
        // A running countdown longer than what TimeStackCoolDown now returns is clamped to it; the
        // use cooldown below gets the same treatment.
        if (specialSkill.currentTimeStackCoolDown > specialSkill.TimeStackCoolDown)
            specialSkill.currentTimeStackCoolDown = specialSkill.TimeStackCoolDown;

        specialSkill.extraTimeUseCooldown += skillValue / 100;
        if (specialSkill.currentTimeUseCoolDown > specialSkill.TimeUseCoolDown)
            specialSkill.currentTimeUseCoolDown = specialSkill.TimeUseCoolDown;
    }
    #endregion
}
