/*
 * Applies upgrade chips to a player's car. PlayerChipManager picks one of three chip config tables
 * from the range a chip ID falls in, then passes the record and level to a ChipHandler bound to
 * the same offline or networked player. ChipHandler splits the record's attribute-id list and its
 * per-level value list on ';', pairs them by index, and looks up each attribute id in the chip
 * attribute config. It turns the attribute's name into a ChipAttribute and dispatches to a private
 * adder. Each adder parses its value and adds it to a stat on the player, on CarProperties, or on
 * the gunner's special skill or passive skill. Every call adds to what is already there, so
 * applying the same chip twice doubles its effect, and nothing here removes or resets a bonus.
 */
using System;
using UnityEngine;

/// <summary>
/// Writes chip bonuses into one player's stats; it holds no chip state of its own beyond the player
/// and its CarProperties.
/// </summary>
public class ChipHandler
{
    /// <summary>
    /// Only the constructor that was called sets its player field; the other stays null, and
    /// AddMaxHP and AddHPAbsorb test which one is set.
    /// </summary>
    private PlayerController pOffline;
    private PlayerControllerNetwork pOnline;
    /// <summary>
    /// Every adder except AddMaxHP writes through this reference, so it must point at the
    /// CarProperties on the same GameObject as the player.
    /// </summary>
    private CarProperties carProps;
    /// <summary>
    /// Caches CarProperties once here, so a CarProperties component added or replaced on the player
    /// later is not seen by this handler.
    /// </summary>
    public ChipHandler(PlayerController _pOffline) {
        this.pOffline = _pOffline;
        this.carProps = this.pOffline.GetComponent<CarProperties>();
    }
    public ChipHandler(PlayerControllerNetwork _pOnline) {
        this.pOnline = _pOnline;
        this.carProps = this.pOnline.GetComponent<CarProperties>();
    }
    //Public handle
    public void Apply(ConfigChipRecord data, int level)
    {
        // The value list for the given level and the id list must line up slot by slot, for
        // example ids "3;7" with values "10;5" give attribute 3 the value 10 and attribute 7 the
        // value 5. These two splits run before the try block, so an exception thrown while reading
        // them is not caught by the handler below.
        string[] valueApply = data.GetChipValueByLevel(level).Split(';');
        string[] idAttributeApply = data.idAttribute.Split(';');
        try
        {
            // When the two lists have different lengths the whole chip is skipped, and nothing is
            // logged.
            if(idAttributeApply.Length == valueApply.Length)
            {
                for(int i = 0; i < idAttributeApply.Length; i++)
                {
                    int idAttribute = 0;
                    // An id that does not parse leaves idAttribute at 0, so the check below skips
                    // that slot instead of failing.
                    int.TryParse(idAttributeApply[i], out idAttribute);
                    string valueAttribute = valueApply[i];
                    // Empty slots, as in the middle of "10;;5", are skipped while the other pairs
                    // still apply.
                    if(idAttribute != 0 && valueAttribute != string.Empty ){
                        ApplyAttribute(idAttribute, valueAttribute);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Pairs applied before the failing one keep their effect and later pairs are not
            // applied, so a partial chip can remain on the car.
            Debug.LogError("Something wrong in ConfigChip id = " + data.id);
            Debug.LogErrorFormat("Error: {0}", ex.StackTrace);
        }
    }
    //Public handle
    public void ApplyAttribute(int _idAttribute, string value)
    {
        if(!String.IsNullOrEmpty(value)){
            // An attribute id that has no config entry returns null and the value is dropped.
            ConfigChipAttributeRecord conf = SGConfigManager.configChipAttribute.GetChipByID(_idAttribute);
            if(conf != null){
                // None is the fallback passed to ToEnum, and its case does nothing, as does any
                // enum member that has no case below.
                switch(Utils.ToEnum<ChipAttribute>(conf.name, ChipAttribute.None)){
                    case ChipAttribute.None:
                        break;
                    case ChipAttribute.MaxHP:
                        AddMaxHP(value);
                        break;
                    case ChipAttribute.ReduceMachineDmg:
                        AddMachineDamageReduction(value);
                        break;
                    case ChipAttribute.ReducePowerDmg:
                        AddPowerDamageReduction(value);
                        break;
                    case ChipAttribute.ReduceHomingDmg:
                        AddHomingDamageReduction(value);
                        break;
                    case ChipAttribute.ReduceNapalmDmg:
                        AddNapalmDamageReduction(value);
                        break;
                    case ChipAttribute.ReduceMortarDmg:
                        AddMortarDamageReduction(value);
                        break;
                    case ChipAttribute.ReduceBadEffect:
                        AddDurationBadEffect(value);
                        break;
                    case ChipAttribute.RepairAmount:
                        AddRepairAmount(value);
                        break;
                    case ChipAttribute.ShieldAmount:
                        AddShieldAmount(value);
                        break;
                    case ChipAttribute.AddHomingDmg:
                        AddHomingDamage(value);
                        break;
                    case ChipAttribute.AddPowerDmg:
                        AddPowerDamage(value);
                        break;
                    case ChipAttribute.AddNapalmDmg:
                        AddNapalmDamage(value);
                        break;
                    case ChipAttribute.AddMortarDmg:
                        AddMortarDamage(value);
                        break;
                    case ChipAttribute.AddBouncerDmg:
                        AddBouncerDamage(value);
                        break;
                    case ChipAttribute.AddMachineDmg:
                        AddMachineDamage(value);
                        break;
                    case ChipAttribute.AddGrenadeDmg:
                        AddGrenadeDamage(value);
                        break;
                    case ChipAttribute.AddPowerSpeed:
                        AddPowerMissileSpeed(value);
                        break;
                    case ChipAttribute.AddHomingSpeed:
                        AddHomingMissileSpeed(value);
                        break;
                    // Add stack special skill
                    case ChipAttribute.AddStackSpecialSkill:
                        AddStackSpecialSkill(value);
                        break;
                    // Add damage special skill
                    case ChipAttribute.AddDamageSpecialSkill:
                        AddDamageSpecialSkill(value);
                        break;
                    // Add cooldown time special skill
                    case ChipAttribute.AddCooldownTimeSpecialSkill:
                        AddCooldownTimeSpecialSkill(value);
                        break;
                    // Add recharge time special skill
                    case ChipAttribute.AddRechargeTimeSpecialSkill:
                        AddRechargeTimeSpecialSkill(value);
                        break;
                    // Add bigfoot ground splitter aoe area
                    case ChipAttribute.AddAOEShockWave:
                        AddAOEShockWave(value);
                        break;
                    // Add bigfoot ground splitter damage
                    case ChipAttribute.AddDmgShockWave:
                        AddDmgShockWave(value);
                        break;
                    // Add ferrari flamethrower duration
                    case ChipAttribute.AddFlamethrowerDuration:
                        AddFlamethrowerDuration(value);
                        break;
                    // Add ferrari flamethrower burning damage
                    case ChipAttribute.AddFlamethrowerBurningDmg:
                        AddFlamethrowerBurningDmg(value);
                        break;
                    case ChipAttribute.AddSpeedSpiderMine:
                        AddSpeedSpiderMine(value);
                        break;
                    case ChipAttribute.AddDurationSpiderMine:
                        AddDurationSpiderMine(value);
                        break;
                    case ChipAttribute.AddBusMissileDmg:
                        AddBusMissileDamage(value);
                        break;
                    case ChipAttribute.AddLastBreathDmg:
                        AddLastBreathDmg(value);
                        break;
                    case ChipAttribute.AddTeslaStunDuration:
                        AddTeslaStunDuration(value);
                        break;
                    case ChipAttribute.AddTeslaDmg:
                        AddTeslaDmg(value);
                        break;
                    case ChipAttribute.AddInvisibleDuration:
                        AddInvisibleDuration(value);
                        break;
                    case ChipAttribute.AddDmgFirstShot:
                        AddDmgFirstShot(value);
                        break;
                    case ChipAttribute.AddGuiltyDuration:
                        AddGuiltyDuration(value);
                        break;
                    case ChipAttribute.AddGuiltyDmg:
                        AddGuiltyDmg(value);
                        break;
                    case ChipAttribute.AddFreezeIceSphereDuration:
                        AddFreezeIceSphereDuration(value);
                        break;
                    case ChipAttribute.AddDmgIceSphere:
                        AddDmgIceSphere(value);
                        break;
                    case ChipAttribute.AddHPAbsorb:
                        AddHPAbsorb(value);
                        break;
                    case ChipAttribute.AddVirusDmg:
                        AddVirusDmg(value);
                        break;
                    case ChipAttribute.AddDeathRayDuration:
                        AddDeathRayDuration(value);
                        break;
                    case ChipAttribute.AddDeathRayDmg:
                        AddDeathRayDmg(value);
                        break;
                }
            }
        }
    }
    
    
    #region Handle Attribute Chip
    
    #region Common attribute
    
    /// <summary>
    /// Adds a flat amount of max HP, not a percentage. The float is cast to short, so 25.7 adds 25.
    /// When both player fields are set the offline player wins.
    /// </summary>
    private void AddMaxHP(string value){
        float hpValue = 0;
        if(float.TryParse(value, out hpValue) && hpValue != 0)
        {
            if(this.pOffline != null){
                this.pOffline.maxHP += (short)hpValue;
            }else if(this.pOnline != null){
                this.pOnline.maxHP += (short)hpValue;
            }
        }
    }
    


    
    // Level down attribute 
    private void AddMachineDamageReduction(string value){
        float machineReduction = 0f;
        if(float.TryParse(value, out machineReduction) && machineReduction != 0f){
            this.carProps.machineDmgReduction += machineReduction / 100f ;
        }

    }

    /// <summary>
    /// Same percent-to-fraction rule as above: a config value of 10 adds 0.1 to powerDmgReduction.
    /// </summary>
    private void AddPowerDamageReduction(string value){
        float powerReduction = 0f;
        if(float.TryParse(value, out powerReduction) && powerReduction != 0f){
            this.carProps.powerDmgReduction +=  powerReduction / 100f;        
        }
    }
    
    private void AddHomingDamageReduction(string value){
        float homingReduction = 0f;
        if(float.TryParse(value, out homingReduction) && homingReduction != 0f){
            this.carProps.homingDmgReduction += homingReduction / 100f;
        }

    }
    
    private void AddNapalmDamageReduction(string value){
        float napalmReduction = 0f;
        if(float.TryParse(value, out napalmReduction) && napalmReduction != 0f){
            this.carProps.napalmDmgReduction += napalmReduction / 100f;
        }
    }
    
    private void AddMortarDamageReduction(string value){
        float mortarReduction = 0f;
        if(float.TryParse(value, out mortarReduction) && mortarReduction != 0f){
            this.carProps.mortarDmgReduction += mortarReduction / 100f;
        }
    }
    
    /// <summary>
    /// Uses the same percent-to-fraction rule; the sign of the change to statusDuration comes from
    /// the config value itself.
    /// </summary>
    private void AddDurationBadEffect(string value){
        float badStatusReduction = 0f;
        if(float.TryParse(value, out badStatusReduction) && badStatusReduction != 0f){
            this.carProps.statusDuration += badStatusReduction / 100f ;
        }
    }
    
    
    //Level up attribute
    private void AddRepairAmount(string value){
        float repairValue = 0f;
        if(float.TryParse(value, out repairValue) && repairValue != 0f){
            this.carProps.moreSupport += (short)repairValue;
        }
    }
    
    /// <summary>
    /// Shield is also a flat amount, truncated to short in the same way as repair.
    /// </summary>
    private void AddShieldAmount(string value){
        float shieldValue = 0f;
        if(float.TryParse(value,out shieldValue) && shieldValue != 0f){
            this.carProps.moreShield += (short)shieldValue;
        }
    }
    
    #endregion
    
    #region Handle Gun Attribute
    
    //Gunner attribute (Gun) -----------------------------------
    
    private void AddHomingDamage(string value){
        float homingDamageValue = 0f;
        if(float.TryParse(value, out homingDamageValue) && homingDamageValue != 0f){
            this.carProps.gunner.extraHomingDamage += homingDamageValue / 100f ;
        }
    }
    
    private void AddPowerDamage(string value){
        float powerDamageValue = 0f;
        if(float.TryParse(value, out powerDamageValue) && powerDamageValue != 0f){
            this.carProps.gunner.extraPowerDamage += powerDamageValue / 100f ;
        }

    }
    
    private void AddNapalmDamage(string value){
        float napalmValue = 0f;
        if(float.TryParse(value, out napalmValue) && napalmValue != 0f){
            this.carProps.gunner.extraNapalmDamage += napalmValue / 100f;
        }
    }
    
    private void AddMortarDamage(string value){
        float mortarValue = 0f;
        if(float.TryParse(value, out mortarValue) && mortarValue != 0f){
            this.carProps.gunner.extraMortarDamage += mortarValue / 100f;
        }
    }
    
    private void AddBouncerDamage(string value){
        float bouncerValue = 0f;
        if(float.TryParse(value, out bouncerValue) && bouncerValue != 0f){
            this.carProps.gunner.extraBouncerDamage += bouncerValue / 100f;
        }
    }
    
    /// <summary>
    /// Unlike the other gun adders, machine damage is flat, not divided by 100. The value is pushed
    /// into the bullets straight away instead of only being stored.
    /// </summary>
    private void AddMachineDamage(string value){
        float machineValue = 0f;
        if(float.TryParse(value, out machineValue) && machineValue != 0f){
            // The running total is kept, so each call recomputes damage from the gun's original
            // value plus the total instead of compounding on the current bullet damage.
            this.carProps.gunner.extraMachineDamage += machineValue ;
            // With no main guns the total is still stored, but no bullet is changed.
            if(this.carProps.gunner.mainGuns.Count > 0){
                foreach (BaseGun gun in this.carProps.gunner.mainGuns)
                {
                    if(gun is MachineGun){
                        // The total bonus is shared across all main guns. For example, a total of
                        // 30 with 3 main guns and an original damage of 20 gives 20 + 30/3 = 30,
                        // and the cast to short truncates any fraction. Main guns that are neither
                        // MachineGun nor ParticleGun keep their damage, and guns added to mainGuns
                        // after this call are not updated here.
                        gun.bullet.kineticDamage = (short)(((MachineGun)gun).originDmgMachine + carProps.gunner.extraMachineDamage / carProps.gunner.mainGuns.Count);
                    }else if(gun is ParticleGun){
                        gun.bullet.kineticDamage = (short) (((ParticleGun)gun).originDmgMachine + carProps.gunner.extraMachineDamage / carProps.gunner.mainGuns.Count);
                    }
                    
                }
                
            }
            
        }
    }
    
    private void AddGrenadeDamage(string value){
        float grenadeValue = 0f;
        if(float.TryParse(value, out grenadeValue) && grenadeValue != 0f){
            this.carProps.gunner.extraGrenadeDamage += grenadeValue / 100f;
        }
    }
    
    private void AddPowerMissileSpeed(string value){
        float powerMissileSpeed = 0f;
        if(float.TryParse(value, out powerMissileSpeed) && powerMissileSpeed != 0f){
            this.carProps.gunner.extraPowerMissileSpeed += powerMissileSpeed / 100f;
        }
    }
    
    private void AddHomingMissileSpeed(string value){
        float homingMissileSpeed = 0f;
        if(float.TryParse(value, out homingMissileSpeed) && homingMissileSpeed != 0f){
            this.carProps.gunner.extraHomingMissileSpeed += homingMissileSpeed / 100f;
        }
   }
    
    #endregion
    
    #region Handle Skill Attribute
    
    //Gunner attribute (Skill) ------------------------------------
    
    bool CheckTypeSpecialSkill(Type t){
        if(this.carProps.gunner.specialSkill != null && t == this.carProps.gunner.specialSkill.GetType()){
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Passive skills are identified by the enum stored on CarProperties, not by the runtime type
    /// of the skill object.
    /// </summary>
    bool CheckTypePassiveSkill(PassiveSkills t){
        if( t == this.carProps.typePassiveSkill){
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// The stack bonus must parse as a byte, so "1.5", "-1" or "300" are ignored. This and the next
    /// three adders do not check the skill type, so they act on whatever special skill the gunner
    /// has.
    /// </summary>
    private void AddStackSpecialSkill(string value){
        byte stackValue = 0;
        if(byte.TryParse(value, out stackValue) && stackValue != 0){
            this.carProps.gunner.specialSkill.maxStack += stackValue;
        }
    }
    
    /// <summary>
    /// Damage, cooldown and recharge bonuses all use the percent-to-fraction rule, so 25 adds 0.25
    /// to the skill's common modifier.
    /// </summary>
    private void AddDamageSpecialSkill(string value){
        float damagePskill = 0f;
        if(float.TryParse(value, out damagePskill) && damagePskill != 0f){
            this.carProps.gunner.specialSkill.commonExtraDamage += (damagePskill / 100f) ;
        }
    }
    
    private void AddCooldownTimeSpecialSkill(string value){
        float cooldownPskill = 0f;
        if(float.TryParse(value, out cooldownPskill) && cooldownPskill != 0f){
            this.carProps.gunner.specialSkill.commonExtraUseCooldown += (cooldownPskill / 100f);
        }
    }
    
    private void AddRechargeTimeSpecialSkill(string value){
        float rechargePskill = 0f;
        if(float.TryParse(value, out rechargePskill) && rechargePskill != 0f){
            this.carProps.gunner.specialSkill.commonExtraRecharge += (rechargePskill / 100f);
        }

    }
    
    /// <summary>
    /// The type check runs first, so a chip made for one car's skill does nothing on a car with a
    /// different special skill, and the cast below can only run on the matching type.
    /// </summary>
    private void AddAOEShockWave(string value){
        if(CheckTypeSpecialSkill(typeof(BigFootSpecialSkill)))
        {
            float AOEShockWave = 0f;
            if(float.TryParse(value, out AOEShockWave) && AOEShockWave != 0f)
            {
                ((BigFootSpecialSkill) this.carProps.gunner.specialSkill).extraRangeAOEPercent += (AOEShockWave / 100f);
            }
        }
    }

    /// <summary>
    /// Same pattern as the shockwave area: 10 adds 0.1 to the BigFoot skill's extraDmgPercent.
    /// </summary>
    private void AddDmgShockWave(string value){
        if(CheckTypeSpecialSkill(typeof(BigFootSpecialSkill))){
            float dmgShockWave = 0f;
            if(float.TryParse(value, out dmgShockWave) && dmgShockWave != 0f)
            {
                ((BigFootSpecialSkill) this.carProps.gunner.specialSkill).extraDmgPercent += dmgShockWave / 100f;
            }
        }
    }
    
    /// <summary>
    /// Only a FerrariSpecialSkill is changed; the value is a percentage stored as a fraction in
    /// extraDuration.
    /// </summary>
    private void AddFlamethrowerDuration(string value){
        if(CheckTypeSpecialSkill(typeof(FerrariSpecialSkill))){
            float durationFlamethrower = 0f;
            if(float.TryParse(value, out durationFlamethrower) && durationFlamethrower != 0f){
                ((FerrariSpecialSkill)this.carProps.gunner.specialSkill).extraDuration += durationFlamethrower / 100f;
            }
        }
    }
    
    private void AddFlamethrowerBurningDmg(string value){
        if(CheckTypeSpecialSkill(typeof(FerrariSpecialSkill))){
            float burningFlamethrower = 0f;
            if(float.TryParse(value, out burningFlamethrower) && burningFlamethrower != 0f){
                ((FerrariSpecialSkill) this.carProps.gunner.specialSkill).extraBurningDmg += burningFlamethrower / 100f;
            }
        }
    }
    
    /// <summary>
    /// Speed and duration for this skill are both fractions, added to the HummerSpecialSkill
    /// fields.
    /// </summary>
    private void AddSpeedSpiderMine(string value){
        if(CheckTypeSpecialSkill(typeof(HummerSpecialSkill))){
            float speedSkill = 0f;
            if(float.TryParse(value, out speedSkill) && speedSkill != 0f){
                ((HummerSpecialSkill)this.carProps.gunner.specialSkill).extraSpeed += speedSkill / 100f;
            }
        }
    }
    
    private void AddDurationSpiderMine(string value){
        if(CheckTypeSpecialSkill(typeof(HummerSpecialSkill))){
            float durationSkill = 0f;
            if(float.TryParse(value, out durationSkill) && durationSkill != 0f){
                ((HummerSpecialSkill)this.carProps.gunner.specialSkill).extraDuration += durationSkill / 100f;
            }
        }
    }
    
    /// <summary>
    /// The gunner's special skill slot can hold a BusSpecialGun, and this adder checks for that
    /// exact type before casting.
    /// </summary>
    private void AddBusMissileDamage(string value){
        if(CheckTypeSpecialSkill(typeof(BusSpecialGun))){
            float missileDmg = 0f;
            if(float.TryParse(value, out missileDmg) && missileDmg != 0f){
                ((BusSpecialGun)this.carProps.gunner.specialSkill).extraDamage += missileDmg / 100f;
            }
        }
    }
    
    /// <summary>
    /// Adds to extraLastBreath on the same BusSpecialGun as the missile damage above, and only when
    /// the slot holds that type.
    /// </summary>
    private void AddLastBreathDmg(string value){
        if(CheckTypeSpecialSkill(typeof(BusSpecialGun))){
            float lastBreathDmg = 0f;
            if(float.TryParse(value, out lastBreathDmg) && lastBreathDmg != 0f){
                ((BusSpecialGun) this.carProps.gunner.specialSkill).extraLastBreath += lastBreathDmg / 100f;
            }
        }
    }
    
    /// <summary>
    /// Stun duration and damage for TeslaSpecialGun follow the same check, parse and fraction
    /// steps.
    /// </summary>
    private void AddTeslaStunDuration(string value){
        if(CheckTypeSpecialSkill(typeof(TeslaSpecialGun))){
            float stunDuration = 0f;
            if(float.TryParse(value, out stunDuration) && stunDuration != 0f){
                ((TeslaSpecialGun) this.carProps.gunner.specialSkill).extraStunDuration += stunDuration / 100f;
            }
        }
    }
    
    private void AddTeslaDmg(string value){
        if(CheckTypeSpecialSkill(typeof(TeslaSpecialGun))){
            float teslaDmg = 0f;
            if(float.TryParse(value, out teslaDmg) && teslaDmg != 0f){
                ((TeslaSpecialGun) this.carProps.gunner.specialSkill).extraDmg += teslaDmg / 100f;
            }
        }
    }
    
    /// <summary>
    /// Both Assassin bonuses, invisible duration and first-shot damage, are stored as fractions
    /// after the exact type check.
    /// </summary>
    private void AddInvisibleDuration(string value){
        if(CheckTypeSpecialSkill(typeof(AssassinSpecialSkill))){
            float invisibleDuration = 0f;
            if(float.TryParse(value, out invisibleDuration) && invisibleDuration != 0f)
            {
                ((AssassinSpecialSkill) this.carProps.gunner.specialSkill).extraDuration += invisibleDuration / 100f;
            }
        }
    }
    
    private void AddDmgFirstShot(string value){
        if(CheckTypeSpecialSkill(typeof(AssassinSpecialSkill))){
            float dmgFirstShot = 0f;
            if(float.TryParse(value, out dmgFirstShot) && dmgFirstShot != 0f){
                ((AssassinSpecialSkill) this.carProps.gunner.specialSkill).extraDmgFirstShot += dmgFirstShot / 100f;
            }
        }
    }
    
    /// <summary>
    /// Police skill bonuses go into extraDuration and extraDmg as fractions.
    /// </summary>
    private void AddGuiltyDuration(string value){
        if(CheckTypeSpecialSkill(typeof(PoliceSpecialSkill))){
            float guiltyDuration = 0f;
            if(float.TryParse(value, out guiltyDuration) && guiltyDuration != 0f){
                ((PoliceSpecialSkill) this.carProps.gunner.specialSkill).extraDuration += guiltyDuration / 100f;
            }
        }
    }
    
    private void AddGuiltyDmg(string value){
        if(CheckTypeSpecialSkill(typeof(PoliceSpecialSkill))){
            float guiltyDmg = 0f;
            if(float.TryParse(value, out guiltyDmg) && guiltyDmg != 0f){
                ((PoliceSpecialSkill) this.carProps.gunner.specialSkill).extraDmg += guiltyDmg / 100f;
            }
        }
    }
    
    /// <summary>
    /// Ice sphere freeze time and damage are stored the same way on IceCreamSpecialSkill.
    /// </summary>
    private void AddFreezeIceSphereDuration(string value){
        if(CheckTypeSpecialSkill(typeof(IceCreamSpecialSkill))){
            float freezeIceSphereDuration = 0f;
            if(float.TryParse(value, out freezeIceSphereDuration) && freezeIceSphereDuration != 0f){
                ((IceCreamSpecialSkill) this.carProps.gunner.specialSkill).extraDuration += freezeIceSphereDuration / 100f;
            }
        }
    }
    
    private void AddDmgIceSphere(string value){
        if(CheckTypeSpecialSkill(typeof(IceCreamSpecialSkill))){
            float dmgIceSphere = 0f;
            if(float.TryParse(value, out dmgIceSphere) && dmgIceSphere != 0f){
                ((IceCreamSpecialSkill) this.carProps.gunner.specialSkill).extraDmg += dmgIceSphere / 100f;
            }
        }
    }
    
    /// <summary>
    /// Checks the passive skill enum before casting skillManager.passiveSkill, so the cast below
    /// assumes the object's type agrees with that enum.
    /// </summary>
    private void AddHPAbsorb(string value){
        if(CheckTypePassiveSkill(PassiveSkills.AmbulancePassiveSkill)){
            float backUpHP = 0f;
            if(float.TryParse(value, out backUpHP) && backUpHP != 0f){
                // Applies on any offline player and on a networked player whose instance is not
                // the server; on a server instance the passive skill is left unchanged.
                if((this.pOnline != null && !this.pOnline.isServer) || this.pOffline != null){
                    ((AmbulancePassiveSkill) this.carProps.skillManager.passiveSkill).hpAbsorb += backUpHP / 100f;
                }
            }
        }
    }
    
    /// <summary>
    /// Virus damage belongs to the Ambulance special skill, which is separate from the Ambulance
    /// passive skill handled above.
    /// </summary>
    private void AddVirusDmg(string value){
        if(CheckTypeSpecialSkill(typeof(AmbulanceSpecialSkill))){
            float virusDmg = 0f;
            if(float.TryParse(value, out virusDmg) && virusDmg != 0f){
                ((AmbulanceSpecialSkill) this.carProps.gunner.specialSkill).extraDmg += virusDmg / 100f ;
            }
        }
    }
    
    /// <summary>
    /// Death ray duration and damage both go on MotorSpecialSkill as fractions after the exact type
    /// check.
    /// </summary>
    private void AddDeathRayDuration(string value){
        if(CheckTypeSpecialSkill(typeof(MotorSpecialSkill))){
            float deathRayDuration = 0f;
            if(float.TryParse(value, out deathRayDuration) && deathRayDuration != 0f){
                ((MotorSpecialSkill) this.carProps.gunner.specialSkill).extraDuration +=  deathRayDuration / 100f;                    
            }
        }
    }
    
    private void AddDeathRayDmg(string value){
        if(CheckTypeSpecialSkill(typeof(MotorSpecialSkill))){
            float deathRayDmg = 0f;
            if(float.TryParse(value, out deathRayDmg) && deathRayDmg != 0f){
                ((MotorSpecialSkill) this.carProps.gunner.specialSkill).extraDmg +=  deathRayDmg / 100f;                    
            }
        }
    }
    
    #endregion
    
    
    #endregion

}
/// <summary>
/// Entry point for chip effects: it maps a chip ID to its config record and forwards it, while the
/// handler does all the stat changes.
/// </summary>
public class PlayerChipManager
{
    /// <summary>
    /// One of these two fields is set, matching the constructor used; the handler gets the same
    /// player.
    /// </summary>
    private PlayerController pOffline;
    private PlayerControllerNetwork pOnline;
    private ChipHandler chipAttributeHandler;
    public PlayerChipManager(PlayerController player){
        this.pOffline = player;
        this.chipAttributeHandler = new ChipHandler(this.pOffline); 
    }
    public PlayerChipManager(PlayerControllerNetwork player){
        this.pOnline = player;
        this.chipAttributeHandler = new ChipHandler(this.pOnline);
    }

    /// <summary>
    /// Each call adds the chip's bonuses again, so callers must apply each equipped chip only once
    /// per player setup.
    /// </summary>
    public void ApplyChip(int chipID, int chipLevel){
        if(chipAttributeHandler == null)
        {
            Debug.LogError("Not Initialized ChipAttributeHandler yet");
            return;
        }
        ConfigChipRecord configCheck = null;
        // The ID range picks the table: above 300000 is epic, above 200000 rare, above 100000
        // common. For example 250123 reads the rare table, 300000 itself also falls into rare, and
        // IDs of 100000 or less match no table.
        if(chipID > 300000){
            // Chip epic
            configCheck = SGConfigManager.configChipEpic.GetChipByID(chipID);
        }else if(chipID > 200000){
            // Chip rare
            configCheck = SGConfigManager.configChipRare.GetChipByID(chipID);
        }else if(chipID > 100000){
            // Chip common
            configCheck = SGConfigManager.configChipCommon.GetChipByID(chipID);
        }
        
        if(configCheck != null)
        {
            chipAttributeHandler.Apply(configCheck, chipLevel);
        }else{
            // Reached both for an ID that is in range but missing from its table and for an ID
            // outside every range.
            Debug.LogErrorFormat("Cannot find chipd id = {0}", chipID);
        }
    }
    
    
}
