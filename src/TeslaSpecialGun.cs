/*
 * Fires one pooled tesla grenade that can stun. InitSpecialSkill writes damage, lifetime and stun
 * time from props into the template bullet, scaling damage by stamina and by an AI car's damage
 * percent. Once base.OnUse allows a use, FireTeslaGrenade spawns a projectile and copies the
 * template's values onto it with extraStunDuration and extraDmg applied.
 */
using PathologicalGames;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class TeslaSpecialGun : BaseSpecialSkill
{
    public BaseProjectile bullet;
    public float extraStunDuration { get; set; }
    public float extraDmg { get; set; }

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);

        if (props != null)
        {
            // e.g. 120 damage at a stamina percent of 50 gives 60.
            bullet.kineticDamage = (short)(props.Value.kineticDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.explosiveDamage = (short)(props.Value.explosiveDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.timeDestroy = props.Value.timeDestroy;
            // Stun time is set only when the template is a TeslaProjectile.
            if (bullet is TeslaProjectile)
            {
                ((TeslaProjectile)bullet).stunDuration = props.Value.durationEffect;
            }
        }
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
            FireTeslaGrenade(position, dir, target, listIgnoreCols);
            return true;
        }
        return false;
    }

    private void FireTeslaGrenade(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null)
    {
        var pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        var projectileTrans = pool.Spawn(projectileName);
        var projectile = projectileTrans.GetComponent<TeslaProjectile>();
        projectile.projectileName = projectileName;
        projectile.OwnerId = ownerId;
        projectile.timeDestroy = bullet.timeDestroy;
        projectile.transform.position = position;
        // The grenade faces the given direction dir.
        projectile.transform.rotation = dir;
        // e.g. a stun of 1.5 with extraStunDuration 1 gives 3, and damage 60 with extraDmg 0.25
        // gives 75.
        projectile.stunDuration = ((TeslaProjectile)bullet).stunDuration * (1 + extraStunDuration);
        projectile.kineticDamage = (short)(((TeslaProjectile)bullet).kineticDamage * (1 + extraDmg));
        projectile.explosiveDamage = (short)(((TeslaProjectile)bullet).explosiveDamage * (1 + extraDmg));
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
        // A null target leaves the grenade without a target.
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
