/*
 * Machine gun with an overheat limit. Each shot adds one bullet cooldown of heat, firing stops
 * once the heat passes timeFire, and the heat clears after timeCooldownOverHeat seconds without a
 * shot. It also refills ammo on a timer and plays a fire sound for each shot.
 */
using UnityEngine;
using System.Collections.Generic;

public class MachineGun : BaseGun
{
    /// <summary>
    /// Heat built up by shots in the current burst.
    /// </summary>
    private float currentTimeFire;
    private float timeStartOverHeat;

    private bool canFire = true;

    public float timeCooldownOverHeat = 1f;

    public float timeFire = 4f;

    [SerializeField]
    protected string fireSoundName;

    protected AudioSource audioSource;

    protected AudioClip fireSound;

    public short originDmgMachine { get; set; }

    /// <summary>
    /// Shots per second, cut down to an int. Example: a bullet cooldown of 0.25 gives 4.
    /// </summary>
    public int FireRate
    {
        get { return (int)(1 / timeCoolDownBullet); }
    }

    protected override void Awake()
    {
        base.Awake();
        // Records the bullet's kinetic damage as it is at Awake, before any later change.
        originDmgMachine = bullet.kineticDamage;
    }

    public override void InitGun()
    {
        base.InitGun();
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        fireSound = Resources.Load<AudioClip>("Audio/SFX/Machine Gun/" + fireSoundName);
        // Refills 50000 ammo 500 seconds after Start, and again every 500 seconds.
        InvokeRepeating("AutoRefillAmmo", 500, 500);
    }

    /// <summary>
    /// Copies percentDamage from the gun's bullet to the spawned projectile. Both must be
    /// MachineProjectile, or the cast gives null.
    /// </summary>
    protected override void InitSpecificProjectile(BaseProjectile projectile)
    {
        base.InitSpecificProjectile(projectile);
        (projectile as MachineProjectile).percentDamage = (bullet as MachineProjectile).percentDamage;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        timeStartOverHeat -= Time.deltaTime;

        // Once no shot has reset the timer for timeCooldownOverHeat seconds, the heat clears and
        // firing is allowed again.
        if (timeStartOverHeat <= 0f)
        {
            currentTimeFire = 0f;
            canFire = true;
        }
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (canFire)
        {
            // The given position is replaced by a point half a unit ahead of the muzzle.
            position = muzzle.transform.position + trans.forward * 0.5f;

            base.Fire(position, dir, target, listIgnoreCols);

            currentTimeFire += timeCoolDownBullet;
            timeStartOverHeat = timeCooldownOverHeat;

            // Example: with a cooldown of 0.25 and timeFire 4, isCanFire turns false after 16
            // shots, because 4.0 is not below 4. A direct Fire call still passes until a 17th shot
            // sets canFire to false.
            if (currentTimeFire > timeFire)
            {
                canFire = false;
            }

            if (audioSource != null && fireSound != null)
            {
                audioSource.mute = CustomMusicController.MuteSFX;
                audioSource.PlayOneShot(fireSound, CustomMusicController.VOLUME_SFX);
            }
            return true;
        }

        return false;
    }

    public override bool isCanFire()
    {
        return canFire && currentTimeFire < timeFire && currentAmmo > 0 && m_timeCoolDownBullet <= 0;
    }

    private void AutoRefillAmmo()
    {
        RefillAmmo(50000);
    }
}
