/*
 * Shared base for car behaviours. Awake caches the car's sibling components and fills in default
 * explosion and pickup sounds. It subscribes virtual handlers to the car's event hub and to its
 * radar's lock-on event, and OnDestroy removes those subscriptions. Most handlers and the fire
 * methods are empty hooks for subclasses; FireWeaponItem only returns true. AssignConfigs reads
 * stats, main gun and special skill settings from SGConfigManager, keyed by carID and the skill's
 * name, so carID must be set before it runs. Frost immunity is a timed flag that a delayed Invoke
 * clears.
 */
using UnityEngine;

public class BaseController : MonoBehaviour
{
    public bool isTutorial = false;

    protected short currentHP = 69;
    [HideInInspector] public short maxHP = 69;

    [HideInInspector] public CarProperties carProps;
    [HideInInspector] public CarEventHandler carEvent;
    protected Transform trans;
    [HideInInspector] public Transform carTargeted;

    protected RCCCarControllerV2 carController;
    public RCCCarControllerV2 CarController
    {
        get { return carController; }
    }

    protected AudioClip explosionSound;
    protected AudioClip getItemSound;
    protected AudioClip voice;

    [HideInInspector] public float damageReduction = 0;

    public short GetCurrentHP
    {
        get { return this.currentHP; }
        set { this.currentHP = value; }
    }

    [HideInInspector]
    public short guard = 0;

    [HideInInspector]
    public uint id;
    [HideInInspector]
    public int carID;

    protected BaseSkill supportSkill;

    public BaseSkill SupportSkill
    {
        get
        {
            return this.supportSkill;
        }
        set
        {
            this.supportSkill = value;
        }
    }

    protected virtual void Awake()
    {
        trans = transform;
        carProps = GetComponent<CarProperties>();
        carEvent = GetComponent<CarEventHandler>();
        carController = GetComponent<RCCCarControllerV2>();

        // The null checks let a subclass that assigns its own clips before calling base.Awake keep
        // them. Only missing clips get the defaults, and the explosion path comes from
        // SFXPath.GetRandomClipPath.
        if (explosionSound == null)
        {
            explosionSound = Resources.Load<AudioClip>(SFXPath.GetRandomClipPath(SFX_General.Explode));
        }

        if (getItemSound == null)
        {
            getItemSound = Resources.Load<AudioClip>("Audio/CarSFX/Getting Items/Get_Items_01");
        }

        // Each subscription here has a matching removal in OnDestroy, so a new event added here
        // needs the same removal there.
        carEvent.OnCarDamageEvent += OnCarDamageByBullet;
        carEvent.OnTakeDamageAOEEvent += OnTakeDamageAOE;
        carEvent.OnShieldDamageEvent += OnShieldDamageByBullet;
        carEvent.OnTakeDamageFrostEvent += OnTakeDamageFrost;
        carEvent.OnEndFrostEvent += OnEndFrost;
        carEvent.OnGetItemEvent += OnGetItem;
        carEvent.OnDieEvent += OnDie;

        // The lock-on hook comes from the RadarDetect on carProps.radarCol, so that collider must
        // carry the component when Awake runs.
        carProps.radarCol.GetComponent<RadarDetect>().OnLockedTargetEvent += OnLockedTarget;
    }

    public virtual void OnDestroy()
    {
        carEvent.OnCarDamageEvent -= OnCarDamageByBullet;
        carEvent.OnShieldDamageEvent -= OnShieldDamageByBullet;
        carEvent.OnTakeDamageAOEEvent -= OnTakeDamageAOE;
        carEvent.OnTakeDamageFrostEvent -= OnTakeDamageFrost;
        carEvent.OnEndFrostEvent -= OnEndFrost;
        carEvent.OnGetItemEvent -= OnGetItem;
        carEvent.OnDieEvent -= OnDie;

        carProps.radarCol.GetComponent<RadarDetect>().OnLockedTargetEvent -= OnLockedTarget;
    }

    public virtual void FireMainGun()
    {

    }

    public virtual void CancelFireMainGun()
    {

    }

    public virtual void FireSpecialGun()
    {

    }

    public virtual bool FireWeaponItem(int idxWeaponItem)
    {
        return true;
    }

    /// <summary>
    /// With no owner and amount (the gun test scene), the gun goes to the offline player (id 0) with
    /// a full load, since RefillAmmo clamps to maxAmmo.
    /// </summary>
    public virtual int AddGunItemPrefab(string _gunName, uint _ownerId = 0, ushort amount = ushort.MaxValue)
    {
        return carProps.gunner.AddGunByItemName(_gunName, _ownerId, amount);
    }

    public virtual void OnTakeForceImpact(BaseProjectile force, Vector3 posExplosion)
    {
        if (!carProps.immuneShock)
        {
            // Immune cars ignore the shock entirely. Otherwise the projectile's power, radius and
            // upward modifier become one impulse from the explosion point.
            carController.rigid.AddExplosionForce(force.powerImpact, posExplosion, force.radiusImpact, force.upwardsModifier, ForceMode.Impulse);
        }
    }

    public virtual void OnTakeForceImpact(short _damage, Vector3 posExplosion, float force, float radiusImpact, float upwardsModifier, uint ownerId)
    {
        if (!carProps.immuneShock)
        {
            // Velocity is cleared first, so the push replaces the current motion instead of adding
            // to it. posExplosion acts as a direction scaled by force: (0, 1, 0) with force 8
            // leaves the body with an 8 units per second upward change regardless of mass, because
            // VelocityChange ignores mass. The damage event is raised only for cars that are not
            // immune.
            carController.rigid.velocity = Vector3.zero;
            carController.rigid.AddForceAtPosition(posExplosion * force, carProps.com.position, ForceMode.VelocityChange);
            carEvent.InvokeTakeForceDamage(_damage, force, radiusImpact, upwardsModifier, ownerId);
        }
    }

    public void SetGunID(uint _id)
    {
        this.id = _id;
        // Only guns present in mainGuns right now get the OwnerId, so guns added later need this
        // to run again.
        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            carProps.gunner.mainGuns[i].OwnerId = this.id;
        }
        carProps.gunner.specialSkill.AssignSpecSkID_Offline(this.id);
    }

    public virtual void AssignConfigs()
    {
        // Stamina is looked up at a fixed value of 100, so statStaminaPercent is the same for
        // every car here.
        ConfigStatStaminaRecord statStamina = SGConfigManager.configStatStamina.GetConfigByStamina(100);
        carProps.statStaminaPercent = statStamina.statPercent;

        // With no stats record for carID, an error is logged and the prefab's values stay. The
        // casts are unchecked, so an out-of-range config value wraps: a maxHP of 40000 becomes
        // -25536.
        ConfigStatsRecord stats = SGConfigManager.configStats.GetStatsById(carID);
        if (stats != null)
        {
            this.maxHP = (short)stats.maxHP;
            this.carController.maxspeed = stats.maxSpeed;
            // originSpeed is copied from maxspeed after that is assigned, so these two lines must
            // stay in this order.
            this.carController.originSpeed = this.carController.maxspeed;
            this.carController.steerAngle = (ushort)stats.maxSteerAngle;
            this.carController.highspeedsteerAngle = (ushort)stats.maxSteerAngleAtHighestSpeed;
            this.carController.highspeedsteerAngleAtspeed = (ushort)stats.steerAngleAtHighestSpeed;
            this.carController.accelerometerSteerAngle = (ushort)stats.accelerometerSteerAngle;
            this.carController.engineTorque = stats.engineTorque;
            this.carController.antiRoll = stats.antiRollForce;
            carProps.jumpForce = stats.jumpForce;
        }
        else
        {
            Debug.LogError("Error get config stats in offline scene");
        }

        // assign config MainGun
        ConfigMainGunRecord gunConfig = SGConfigManager.configMainGun.GetGunByCarID(this.carID);
        // Every main gun on the car shares the one record for this carID. A missing record leaves
        // the prefab values untouched and logs nothing.
        if (gunConfig != null)
        {
            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                BaseGun gun = carProps.gunner.mainGuns[i];

                gun.SetTimeCoolDownBullet(gunConfig.timeBulletCooldown);
                gun.SetTimeCoolDownMuzzle(gunConfig.timeMuzzleCooldown);
                gun.bullet.kineticDamage = (short)gunConfig.kineticDamage;
                gun.bullet.speed = gunConfig.speed;

                // Machine guns also take overheat timings, and originDmgMachine keeps its own copy
                // of the configured kinetic damage.
                if (gun is MachineGun)
                {
                    (gun as MachineGun).timeCooldownOverHeat = gunConfig.timeCooldownOverHeat;
                    (gun as MachineGun).timeFire = gunConfig.timeFire;
                    (gun as MachineGun).originDmgMachine = (short)gunConfig.kineticDamage;
                }
                else if (gun is ParticleGun)
                {

                }
            }
        }

        // assign config SpecialSkill
        ConfigSpecialSkillRecord skillConfig = SGConfigManager.configSpecialSkill.GetSkillByName(carProps.gunner.specialSkill.name);
        
        // The record is found by specialSkill.name, so that name must match the config entry. When
        // it matches, every field is copied into a new SpecialSkillProperties passed to
        // InitSpecialSkill.
        if (skillConfig != null)
        {
            SpecialSkillProperties properties = new SpecialSkillProperties()
            {
                name = skillConfig.name,
                maxStack = (byte)skillConfig.maxStack,
                timeUseCoolDown = skillConfig.timeUseCoolDown,
                timeStackCoolDown = skillConfig.timeStackCoolDown,
                speed = skillConfig.speed,
                kineticDamage = (short)skillConfig.kineticDamage,
                burningDamage = (short)skillConfig.burningDamage,
                explosiveDamage = (short)skillConfig.explosiveDamage,
                powerImpact = skillConfig.powerImpact,
                radiusImpact = skillConfig.radiusImpact,
                upwardsModifier = skillConfig.upwardsModifier,
                durationEffect = skillConfig.durationEffect,
                extraEffect1 = skillConfig.extraEffect1,
                extraEffect2 = skillConfig.extraEffect2,
                timeDestroy = skillConfig.timeDestroy
            };

            carProps.gunner.specialSkill.InitSpecialSkill(properties);
        }
        else
        {
            Debug.LogError("Error get config special skill in offline scene");
        }
    }

    // event handlers
    public virtual void OnCarDamageByBullet(BaseProjectile projectile, bool isAOEDamage = false)
    {

    }

    public virtual void OnShieldDamageByBullet(BaseProjectile projectile)
    {

    }

    protected virtual void OnTakeDamageAOE(BaseProjectile projectile)
    {

    }

    protected virtual void OnGetItem(BaseItem item)
    {

    }

    public virtual void OnDie()
    {

    }

    protected virtual void OnLockedTarget(bool isLock, Transform targetObj)
    {

    }

    public virtual void OnTakeDamageFrost(short _damage)
    {

    }

    public virtual void OnEndFrost(float timeImmune)
    {
        carProps.immuneFrost = true;
        // Invoke finds the method by its string name, so renaming InvokeTriggerFrost without
        // updating the string leaves immuneFrost stuck at true. A second OnEndFrost before the
        // delay ends queues another call, and the earlier one still clears the flag when it fires.
        Invoke("InvokeTriggerFrost", timeImmune);
    }

    private void InvokeTriggerFrost()
    {
        carProps.immuneFrost = false;
    }
}
