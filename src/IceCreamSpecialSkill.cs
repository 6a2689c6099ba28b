/*
 * Fires one pooled ice projectile that can stun and slow. InitSpecialSkill writes damage, lifetime
 * and the stun, slow and radius values from props into the template bullet, scaling damage by
 * stamina and by an AI car's damage percent. Once base.OnUse allows a use, OnUse makes sure the
 * template has fire and hit sounds and calls FireIceCream. FireIceCream copies the template's
 * values onto a spawned projectile with extraDuration and extraDmg applied.
 */
using PathologicalGames;
using UnityEngine;
using System.Collections.Generic;

public class IceCreamSpecialSkill : BaseSpecialSkill
{
    /// <summary>
    /// Template that holds the configured values; each shot spawns a separate projectile from the
    /// pool.
    /// </summary>
    public BaseProjectile bullet;
    public float extraDuration { get; set; }
    public float extraDmg { get; set; }

    private AudioClip voice;

    public override void Start()
    {
        base.Start();
        activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Icecream/" + activeSoundName);
        hitSound = Resources.Load<AudioClip>("Audio/CarSFX/Icecream/" + hitSoundName);
    }

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);

        if (props != null)
        {
            bullet.kineticDamage = (short)(props.Value.kineticDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.explosiveDamage = (short)(props.Value.explosiveDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.timeDestroy = props.Value.timeDestroy;
            // Effect fields are written only when the template is an IceProjectile: durationEffect
            // becomes stun time and extraEffect1 slow time.
            if (bullet is IceProjectile)
            {
                ((IceProjectile)bullet).stunDuration = props.Value.durationEffect;
                ((IceProjectile)bullet).slowDuration = props.Value.extraEffect1;
                ((IceProjectile)bullet).radiusImpact = props.Value.radiusImpact;
            }
        }
        // AI cars scale the stamina-adjusted damage by their damage percent, e.g. 100 at 0.5 gives
        // 50.
        if (transform.root.GetComponent<AIController>() != null)
        {
            bullet.kineticDamage = (short)(bullet.kineticDamage * transform.root.GetComponent<AIController>().damagePercent);
            bullet.explosiveDamage = (short)(bullet.explosiveDamage * transform.root.GetComponent<AIController>().damagePercent);
        }
    }

    public override void BuffDamageSpecialSkill(float _buffPercent)
    {
        base.BuffDamageSpecialSkill(_buffPercent);
        // Replaces any earlier buff rate rather than adding to it.
        bullet.rateItemBuffDamage = _buffPercent;
    }

    public override bool OnUse(Vector3 position, Quaternion dir, Transform target,
                               List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
        {
            // Sounds are assigned only while the template's AudioSource has no clip.
            if (bullet.GetComponent<AudioSource>().clip == null)
            {
                bullet.fireSound = activeSound;
                bullet.hitSound = hitSound;
            }
            FireIceCream(position, dir, target, listIgnoreCols);
            return true;
        }
        return false;
    }

    private void FireIceCream(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null)
    {
        // The sound plays at the template bullet's position, before the projectile is spawned.
        CustomMusicController.instance.Play3DSFX(activeSound,
                                                 ((IceProjectile)bullet).transform.position,
                                                 0f,
                                                 isVoice: false,
                                                 volume: CustomMusicController.VOLUME_SFX);
        var pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        var projectileTrans = pool.Spawn(projectileName);
        var projectile = projectileTrans.GetComponent<IceProjectile>();
        projectile.projectileName = projectileName;
        projectile.OwnerId = ownerId;
        projectile.timeDestroy = bullet.timeDestroy;
        projectile.transform.position = position;
        // The projectile faces the car's root rotation; dir is not used.
        projectile.transform.rotation = transform.root.rotation;
        // Stun time and damage are raised from the template, e.g. a stun of 2 with extraDuration
        // 0.5 gives 3, and damage 40 with extraDmg 0.25 gives 50.
        projectile.stunDuration = ((IceProjectile)bullet).stunDuration * (1 + extraDuration);
        projectile.kineticDamage = (short)(((IceProjectile)bullet).kineticDamage * (1 + extraDmg));
        projectile.explosiveDamage = (short)(((IceProjectile)bullet).explosiveDamage * (1 + extraDmg));
        //ignore current car
        if (listIgnoreCols != null)
        {
            // The collider is switched on first; only enabled colliders on active objects are then
            // paired with IgnoreCollision.
            projectile.GetComponent<Collider>().enabled = true;
            for (int i = 0; i < listIgnoreCols.Count; i++)
            {
                if (listIgnoreCols[i].enabled && listIgnoreCols[i].gameObject.activeSelf)
                    Physics.IgnoreCollision(projectile.GetComponent<Collider>(), listIgnoreCols[i]);
            }
        }
        // A null target leaves the projectile without a target.
        if (target != null)
        {
            projectile.Target = target;
        }
        else
        {
            projectile.Target = null;
        }
        projectile.DoAfterFire();
    }
}
