/*
 * Fires pooled projectiles for a car-mounted weapon, tracking ammo and two countdown timers. The
 * owner must call OnUpdate each frame to run the timers down. Fire spawns a projectile only when
 * ammo remains and the bullet timer has reached zero. It copies stats from the bullet template,
 * scales damage by the car's stamina percent and sets collision ignores. Subclasses adjust each
 * shot through InitSpecificProjectile, and listeners hear of owner changes and shots through
 * OnChangedIdEvent and OnFired.
 */
using Sfs2X.Entities;
using System.Collections.Generic;
using UnityEngine;
using RALNEREX.SFS2X.Network;
using RALNEREX.UI.Toast;
using Sfs2X.Entities.Data;

public class BaseGun : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake; Fire parents local-transform projectiles to it.
    /// </summary>
    protected Transform trans;
    /// <summary>
    /// Read from the root object; its statStaminaPercent scales every damage value written in Fire.
    /// </summary>
    protected CarProperties carProps;

    public string gunPrefab;
    public string iconName;
    public string projectileName;
    /// <summary>
    /// Template whose stats are copied onto each spawned pool instance; the template itself is not
    /// spawned here.
    /// </summary>
    public BaseProjectile bullet;
    public GameObject muzzle;
    [HideInInspector]
    public GameObject rootOwnerObj;

    public GunnerController gunner { get; set; }

    [SerializeField]
    protected float timeCoolDownMuzzle;
    public void SetTimeCoolDownMuzzle(float _value)
    {
        timeCoolDownMuzzle = _value;
    }

    [SerializeField]
    protected float timeCoolDownBullet;
    public void SetTimeCoolDownBullet(float _value)
    {
        timeCoolDownBullet = _value;
    }

    /// <summary>
    /// Live countdowns: OnUpdate subtracts frame time, and a value at or below zero means ready.
    /// </summary>
    protected float m_timeCoolDownMuzzle;
    protected float m_timeCoolDownBullet;

    public ushort maxAmmo = 50000;
    protected ushort currentAmmo = 50000;
    public ushort CurrentAmmo { get { return currentAmmo; } set { currentAmmo = value; } }

    protected uint ownerId;

    [SerializeField]
    protected bool isGrenadeType;

    /// <summary>
    /// Fraction of the bullet cooldown still remaining, e.g. 0.3 s left of 0.5 s gives 0.6. It
    /// turns negative once the timer runs past zero, since the countdown is not clamped.
    /// </summary>
    public float GetGunCoolDown { get { return m_timeCoolDownBullet / timeCoolDownBullet; } }

    public uint OwnerId
    {
        get
        {
            return ownerId;
        }
        set
        {
            // Raises OnChangedIdEvent with the new value on every assignment, even when the id is
            // unchanged.
            ownerId = value;
            if (OnChangedIdEvent != null)
                OnChangedIdEvent(value);
        }
    }
    
    public float rateLastShotDamage = 0;
    public float ratePiercingDamage;

    public delegate void OnChangedIdDelegate(uint id);
    public event OnChangedIdDelegate OnChangedIdEvent;

    public delegate void OnFiredEvent(BaseProjectile bullet);
    public event OnFiredEvent OnFired;
    protected bool isFirstFire = true;

    protected virtual void Awake()
    {
        trans = transform;
        carProps = trans.root.GetComponent<CarProperties>();
    }

    public virtual void InitGun()
    {
        // Looks up CarProperties again on whatever root the gun sits under at call time.
        carProps = trans.root.GetComponent<CarProperties>();
    }

    public virtual void OnUpdate()
    {
        // Not a Unity Update, so the timers only advance if the owning controller calls this each
        // frame.
        this.m_timeCoolDownMuzzle -= Time.deltaTime;
        this.m_timeCoolDownBullet -= Time.deltaTime;
    }

    /// <summary>
    /// Returns true only when a projectile was spawned. With ammo left but the bullet timer still
    /// running, it can still show the muzzle and return false.
    /// </summary>
    public virtual bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (currentAmmo > 0)
        {
            if (m_timeCoolDownMuzzle <= 0 && muzzle != null)
            {
                muzzle.SetActive(true);
            }

            if (m_timeCoolDownBullet <= 0 && bullet != null)
            {
                //Get a bullet from Pool and inject information into
                BaseProjectile b = PathologicalGames.PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName).gameObject.GetComponent<BaseProjectile>();
                b.OwnerId = ownerId;
                b.speed = bullet.speed;
                b.IsFollowTarget = bullet.IsFollowTarget;

                float criticalRate = isCriticalDamage == true ? bullet.CriticalDamage : 0;

                // Scaled by stamina percent and truncated to short, e.g. kinetic 100 at 80 percent
                // gives 80.
                b.kineticDamage = (short)(bullet.kineticDamage * carProps.statStaminaPercent / 100.0f);
                b.explosiveDamage = (short)(bullet.explosiveDamage * carProps.statStaminaPercent / 100.0f);

                float total_critical_rate = criticalRate + ratePiercingDamage + rateLastShotDamage + bullet.RateDamage + bullet.rateItemBuffDamage;

                // Extra damage is the template's base damage times the summed rates, then scaled
                // by stamina. Kinetic 100 plus explosive 50 at rate 0.5 gives 75, and at 80
                // percent stamina that becomes 60.
                b.totalExtraDamage = (short)((bullet.kineticDamage + bullet.explosiveDamage) * total_critical_rate);

                b.totalExtraDamage = (short)(b.totalExtraDamage * carProps.statStaminaPercent / 100.0f);
                
                b.powerImpact = bullet.powerImpact;
                b.radiusImpact = bullet.radiusImpact;
                b.upwardsModifier = bullet.upwardsModifier;
                b.rateBurningDamage = bullet.rateBurningDamage;
                
                b.rateSneakDamage = bullet.rateSneakDamage;
                b.opportunistDamage = bullet.opportunistDamage;
                // A spawned projectile may be a reused pool instance, so per-shot state is written
                // explicitly rather than left from its last use.
                b.isSneakDamage = false;
                
                if (bullet.mercilessSkill != null)
                {
                    b.mercilessSkill = bullet.mercilessSkill;
                }
                else
                {
                    b.mercilessSkill = null;
                }
                
                

                // Subclass hook runs before activation, so it can change fields before the
                // projectile becomes active.
                InitSpecificProjectile(b);
                b.gameObject.SetActive(true);

                // Turns off collisions between the projectile and each enabled, active collider in
                // listIgnoreCols; MachineProjectile instances skip this pass.
                if (!(b is MachineProjectile) && b.Colliders != null)
                {
                    for (int i = 0; i < b.Colliders.Length; i++)
                    {
                        if (!b.Colliders[i].enabled)
                        {
                            b.Colliders[i].enabled = true;
                        }
                        if (listIgnoreCols != null)
                        {
                            for (int j = 0; j < listIgnoreCols.Count; j++)
                            {
                                if (!listIgnoreCols[j].enabled || !listIgnoreCols[j].gameObject.activeSelf)
                                {
                                    continue;
                                }
                                Physics.IgnoreCollision(b.Colliders[i], listIgnoreCols[j], true);
                            }
                        }
                    }
                }

                if(bullet.statusEffect!= null)
                {
                    // Each shot gets its own clones, so setting ownerID leaves the template's
                    // effects, and earlier shots of a gun sharing it, untouched.
                    b.statusEffect.Clear();
                    for (int i = 0; i < bullet.statusEffect.Count; i++)
                    {
                        b.statusEffect.Add(Instantiate(bullet.statusEffect[i]));
                        b.statusEffect[i].ownerID = ownerId;
                    }
                }
                //Caculate Bullet's target, and which target does bullet ignore ??
                if (target != null)
                {
                    b.Target = target.root;
                    CarProperties carTarget = target.root.GetComponent<CarProperties>();
                    for (int i = 0; i < b.Colliders.Length; i++)
                    {
                        if (!b.Colliders[i].enabled)
                        {
                            b.Colliders[i].enabled = true;
                        }
                        if (carTarget.listIgnoreCol != null)
                        {
                            for (int j = 0; j < carTarget.listIgnoreCol.Count; j++)
                            {
                                if (!carTarget.listIgnoreCol[j].enabled || !carTarget.listIgnoreCol[j].gameObject.activeSelf)
                                {
                                    continue;
                                }
                                // Passing false restores contact with the target's listed
                                // colliders, because ignore state between a collider pair persists
                                // from earlier calls.
                                Physics.IgnoreCollision(b.Colliders[i], carTarget.listIgnoreCol[j], false);
                            }
                        }
                    }
                }
                else
                {
                    b.Target = null;
                }
                // Update position and rotate for bullet
                b.transform.position = position;
                b.transform.rotation = dir;
                if (b.IsLocalTransform)
                {
                    b.transform.SetParent(trans);
                }
                //Reduce ammunition
                currentAmmo--;
                // Restarts the bullet cooldown; later Fire calls spawn nothing until OnUpdate has
                // run it back to zero.
                this.m_timeCoolDownBullet = timeCoolDownBullet;


                if (OnFired != null)
                    OnFired(b);

                // Called after listeners, so the projectile acts on its fully configured state.
                b.DoAfterFire();

                return true;
            }
        }

 
        return false;
    }

    protected virtual void InitSpecificProjectile(BaseProjectile projectile)
    {

    }

    public virtual void CancelFire()
    {
    }

    public virtual bool isCanFire()
    {
        // Matches Fire's spawn condition except for the bullet template null check.
        return this.m_timeCoolDownBullet <= 0 && currentAmmo>0;
    }

    public void RefillAmmo(ushort amount)
    {
        currentAmmo += amount;
        // Caps at maxAmmo, e.g. 49990 plus 20 gives 50010, clamped to 50000.
        currentAmmo = (ushort)Mathf.Clamp(currentAmmo, 0, maxAmmo);
    }

    public void RestoreCooldown()
    {
        // Zeroes only the bullet timer; the muzzle timer is left as it is.
        this.m_timeCoolDownBullet = 0;
    }

    public bool isOutOfAmmo()
    {
        return currentAmmo <= 0;
    }
}
