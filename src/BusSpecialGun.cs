/*
 * Missile salvo skill: a template projectile holds the configured speed, damage and lifetime. Each
 * use spawns one pooled missile per child of parentMissileTrans, 0.2 seconds apart, and copies the
 * template's values plus the extra bonuses into each. Awake must cache the launch points before
 * the first use. A fired launch point's model is hidden until the cooldown reaches zero, and the
 * car's death hides the whole rack.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class BusSpecialGun : BaseSpecialSkill
{
    public float extraDamage { get; set; }
    public float extraLastBreath { get; set; }
    /// <summary>
    /// Launch points in child order; their count sets how many missiles one salvo fires.
    /// </summary>
    private Transform[] listMissileTrans;
    public Transform parentMissileTrans;
    /// <summary>
    /// Template whose values are copied into each spawned missile.
    /// </summary>
    public BaseProjectile bullet;
    private AudioClip voice;



    protected override void Awake()
    {
        base.Awake();
        listMissileTrans = new Transform[parentMissileTrans.childCount];
        for (int i = 0; i < parentMissileTrans.childCount; i++)
        {
            listMissileTrans[i] = parentMissileTrans.GetChild(i);
        }
    }


    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);
        if (props.HasValue)
        {
            bullet.speed = props.Value.speed;
            // Damage scales with stamina as a percentage: 200 at 50 gives 100.
            bullet.kineticDamage = (short)(props.Value.kineticDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.explosiveDamage = (short)(props.Value.explosiveDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.timeDestroy = props.Value.timeDestroy;
            
        }

        bullet.OwnerId = ownerId;
        if (transform.root.GetComponent<AIController>() != null)
        {
            // AI cars multiply both damage values by damagePercent.
            bullet.kineticDamage = (short)(bullet.kineticDamage * ((transform.root.GetComponent<AIController>().damagePercent)));
            bullet.explosiveDamage = (short)(bullet.explosiveDamage * ((transform.root.GetComponent<AIController>().damagePercent)));
            
        }

        if (rootCarEvent != null)
        {
            // Hooks the car's death so the remaining missile models are hidden.
            rootCarEvent.OnDieEvent += HandleOnDieEvent;
        }
    }
    
    public override void BuffDamageSpecialSkill(float _buffPercent)
    {
        base.BuffDamageSpecialSkill(_buffPercent);
        bullet.rateItemBuffDamage = _buffPercent;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // While the cooldown timer is at or below zero, every launch point's model is shown again,
        // on each update.
        if (m_timeUseCoolDown <= 0)
        {
            for (int i = 0; i < listMissileTrans.Length; i++)
            {
                listMissileTrans[i].gameObject.SetActive(true);
            }
        }
    }

    public override bool OnUse(Vector3 position, Quaternion dir, Transform target,
        List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        // base.OnUse gets false for critical damage; the real flag is only forwarded to the
        // coroutine.
        if (base.OnUse(position,dir,target, listIgnoreCols, false))
        {
            StartCoroutine(FireBusSpecialGun_Coroutine(position,dir,target, listIgnoreCols, isCriticalDamage));
            return true;
        }

        return false;
    }

    private IEnumerator FireBusSpecialGun_Coroutine(Vector3 position, Quaternion dir, Transform target,
        List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        WaitForSeconds delay = new WaitForSeconds(0.2f);
        for (int i = 0; i < listMissileTrans.Length; i++)
        {
            var tempBullet = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName).GetComponent<BaseProjectile>();
            tempBullet.OwnerId = bullet.OwnerId;
            tempBullet.IsFollowTarget = true;
            tempBullet.timeDestroy = bullet.timeDestroy;
            // The spawned missile carries extraLastBreath in its RateDamage, while the kinetic
            // scaling below uses the template's rate without it.
            tempBullet.RateDamage = bullet.RateDamage + extraLastBreath;

            float _totalExtraRateDamage = bullet.RateDamage + bullet.rateItemBuffDamage;
            
            // Kinetic damage: 100 * (1 + 0.2 + 0.1 + 0.1) = 140 with extraDamage 0.2, RateDamage
            // 0.1 and buff 0.1; explosive damage takes only extraDamage, so 50 becomes 60.
            tempBullet.kineticDamage = (short)(bullet.kineticDamage * (1 + extraDamage + _totalExtraRateDamage));
            tempBullet.explosiveDamage = (short)(bullet.explosiveDamage + bullet.explosiveDamage * extraDamage);
            tempBullet.speed = bullet.speed;
            tempBullet.gameObject.SetActive(true);
            // Colliders are made solid and enabled before the ignore rules are set.
            for (int j = 0; j < tempBullet.Colliders.Length; j++)
            {
                tempBullet.Colliders[j].isTrigger = false;
                tempBullet.Colliders[j].enabled = true;
            }

            // Collisions with each given collider that is enabled and active are ignored, so the
            // missile passes through them.
            if (listIgnoreCols != null)
            {
                tempBullet.GetComponent<Collider>().enabled = true;
                for (int j = 0; j < listIgnoreCols.Count; j++)
                {
                    if (!listIgnoreCols[j].enabled || !listIgnoreCols[j].gameObject.activeSelf)
                        continue;
                    Physics.IgnoreCollision(tempBullet.GetComponent<Collider>(), listIgnoreCols[j]);
                }
            }

            if (target != null)
            {
                tempBullet.Target = target.transform.root;
                var carProps = target.transform.root.GetComponent<CarProperties>();
                // Collisions with the target's own colliders are turned back on, so the homing
                // missile can strike it even if those pairs were ignored earlier.
                for (int j = 0; j < carProps.listIgnoreCol.Count; j++)
                {
                    if (!carProps.listIgnoreCol[j].enabled || !carProps.listIgnoreCol[j].gameObject.activeSelf)
                        continue;
                    Physics.IgnoreCollision(tempBullet.GetComponent<Collider>(), carProps.listIgnoreCol[j], false);
                }
            }
            else
            {
                tempBullet.Target = null;
            }

            tempBullet.transform.position = listMissileTrans[i].position;
            // With a target the missile faces it; otherwise it takes the given rotation.
            if (target != null)
            {
                tempBullet.transform.LookAt(target.position);
            }
            else
            {
                tempBullet.transform.rotation = dir;
            }
            
            tempBullet.DoAfterFire();
            // The launch point's model stays hidden until the cooldown ends.
            listMissileTrans[i].gameObject.SetActive(false);
            yield return delay;
        }
    }

    private void HandleOnDieEvent()
    {
        parentMissileTrans.gameObject.SetActive(false);
    }
}
