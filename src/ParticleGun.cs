/*
 * Short-range continuous weapon. Its bullet object stays active as a damage volume while a looping
 * particle effect plays, and both stop when CancelFire runs. Like MachineGun it builds heat and
 * blocks firing until a pause resets it. It also stops when the target is out of range, when there
 * is no target, or when the vehicle dies, and it keeps the bullet's owner id in step with the
 * gun's.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleGun : BaseGun
{
    private float currentTimeFire;
    private float timeStartOverHeat;

    [SerializeField]
    protected string nameFireSound;

    protected AudioSource audioSource;

    protected AudioClip audioClip;

    [SerializeField]
    protected ParticleSystem particle;

    [SerializeField]
    protected GameObject meshParticle;

    private bool isPlayParticle;

    private bool canFire = true;

    [SerializeField]
    private float timeCooldownOverHeat = 1f;

    [SerializeField]
    private float timeFire = 4f;

    [SerializeField]
    private float rangeTarget = 5f;

    public short originDmgMachine { get; set; }

    protected override void Awake()
    {
        base.Awake();
        originDmgMachine = bullet.kineticDamage;
        // Keeps the bullet's OwnerId equal to the gun's whenever the base class raises its id
        // change event.
        OnChangedIdEvent += HandleOnChangedIdEvent;
        // Only vehicles with a CarEventHandler stop the weapon on death.
        if (trans.root.GetComponent<CarEventHandler>() != null)
        {
            trans.root.GetComponent<CarEventHandler>().OnDieEvent += HandleOnDieEvent;
        }
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        // Without a sound name, no clip is loaded and audioClip stays null.
        if (nameFireSound != string.Empty)
        {
            audioClip = Resources.Load<AudioClip>("Audio/CarSFX/Machine Gun/" + nameFireSound) as AudioClip;
        }
    }

    void HandleOnChangedIdEvent(uint id)
    {
        bullet.OwnerId = id;
    }

    void HandleOnDieEvent()
    {
        CancelFire();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        timeStartOverHeat -= Time.deltaTime;

        if (timeStartOverHeat <= 0f)
        {
            currentTimeFire = 0f;
            canFire = true;
        }
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (target != null)
        {
            // The distance is measured from the given position, not the muzzle. A target farther
            // than rangeTarget (5 by default) stops the weapon.
            if (Vector3.Distance(position, target.transform.position) > rangeTarget)
            {
                CancelFire();
                return false;
            }

            if (canFire)
            {
                currentTimeFire += timeCoolDownBullet;
                timeStartOverHeat = timeCooldownOverHeat;

                // Uses >=, unlike MachineGun. Example: with a cooldown of 0.5 and timeFire 4, the
                // 8th call reaches 4.0, so it cancels and returns false after 7 successful calls.
                if (currentTimeFire >= timeFire)
                {
                    canFire = false;
                    CancelFire();
                    return false;
                }

                // Only on the first fire, as tracked by the base class: the bullet's colliders are
                // switched on and set to ignore each listed collider that is enabled and active.
                if (isFirstFire)
                {
                    if (bullet.Colliders != null)
                    {
                        for (int i = 0; i < bullet.Colliders.Length; i++)
                        {
                            if (!bullet.Colliders[i].enabled)
                            {
                                bullet.Colliders[i].enabled = true;
                            }

                            if (listIgnoreCols != null)
                            {
                                for (int j = 0; j < listIgnoreCols.Count; j++)
                                {
                                    if (!(listIgnoreCols[j].enabled && listIgnoreCols[j].gameObject.activeSelf)) continue;

                                    Physics.IgnoreCollision(bullet.Colliders[i], listIgnoreCols[j]);
                                }
                            }
                        }
                    }

                    particle.gameObject.SetActive(true);
                }

                bullet.gameObject.SetActive(true);


                // The particle starts once and loops. isPlayParticle stops later calls from
                // restarting it each frame.
                if (particle != null && !isPlayParticle)
                {
                    if (meshParticle != null)
                    {
                        meshParticle.SetActive(true);
                    }

                    var main = particle.main;
                    main.loop = true;
                    particle.Play();
                    isPlayParticle = true;
                }

                return true;
            }
        }

        // Reached with no target or while overheated, so the effect and damage volume are switched
        // off.
        CancelFire();

        return false;
    }

    public override void CancelFire()
    {
        base.CancelFire();

        if (particle != null)
        {
            if (meshParticle != null)
            {
                meshParticle.SetActive(false);
            }

            // Turning looping off, rather than calling Stop, lets the particles already emitted
            // finish. The bullet is hidden only when a particle system is assigned.
            var main = particle.main;
            main.loop = false;
            isPlayParticle = false;

            bullet.gameObject.SetActive(false);
        }
    }

    public override bool isCanFire()
    {
        // Unlike MachineGun, this check ignores ammo and the bullet cooldown.
        return canFire && currentTimeFire < timeFire;
    }
}
