/*
 * Flame thrower skill built around one persistent FlameThrower projectile. InitSpecialSkill sets
 * its damage, lifetime and its own copies of the slow and burning effects from the properties, and
 * each successful use activates it. The first use also applies the duration and burning bonuses
 * once, loads the active sound and sets collision ignores against the given colliders, map objects
 * and, in team modes, teammates. Later uses re-enable the colliders and the first child and set
 * those ignores again. The flame sound plays at the car's position on every use.
 */
using System.Collections.Generic;
using PathologicalGames;
using UniLinq;
using UnityEngine;

public class FerrariSpecialSkill : BaseSpecialSkill
{

    public float extraDuration { get; set; }
    public float extraBurningDmg { get; set; }
    /// <summary>
    /// A single projectile reused for every use, not spawned from a pool.
    /// </summary>
    public BaseProjectile bullet;
    private AudioClip voice;
    /// <summary>
    /// Guards the one-time bonuses, which would compound if they were multiplied on each use.
    /// </summary>
    private bool firstUse = true;
    
    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);
        if (transform.root.GetComponent<PlayerControllerNetwork>() != null)
        {
            // On networked cars the flame is owned by the root's network id.
            bullet.OwnerId = transform.root.GetComponent<PlayerControllerNetwork>().unetId;
        }

        if (props.HasValue)
        {
            // Damage scales with stamina as a percentage, e.g. 200 at 50 gives 100.
            bullet.kineticDamage = (short) (props.Value.kineticDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.explosiveDamage = (short) (props.Value.explosiveDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.timeDestroy = props.Value.timeDestroy;

            if (bullet.statusEffect != null)
            {
                for (int i = 0; i < bullet.statusEffect.Count; i++)
                {
                    // Each effect is replaced by its own copy, so the edits below touch only this
                    // projectile's effects.
                    bullet.statusEffect[i] = Instantiate(bullet.statusEffect[i]);
                    if (bullet.statusEffect[i] is SlowEffect)
                    {
                        // Slow takes its duration from durationEffect and its strength from
                        // extraEffect1.
                        bullet.statusEffect[i].duration = props.Value.durationEffect;
                        ((SlowEffect)bullet.statusEffect[i]).slowValuePercent = props.Value.extraEffect1;
                    }

                    if (bullet.statusEffect[i] is BurningEffect)
                    {
                        // Burning takes its duration from extraEffect2, its total damage from
                        // burningDamage and the projectile's owner id.
                        bullet.statusEffect[i].duration = props.Value.extraEffect2;
                        ((BurningEffect)bullet.statusEffect[i]).totalDamageBurning = props.Value.burningDamage;
                        ((BurningEffect)bullet.statusEffect[i]).ownerID = bullet.OwnerId;
                    }
                }
            }

            ((FlameThrower) bullet).CacheEffects();
        }

        if (transform.root.GetComponent<AIController>() != null)
        {
            // AI cars scale only kinetic damage by damagePercent.
            bullet.kineticDamage = (short)(bullet.kineticDamage * ((transform.root.GetComponent<AIController>().damagePercent)));
            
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
        // Enemy-tagged cars with a BaseController give the flame owner id 1.
        if (transform.root.GetComponent<BaseController>() != null && transform.root.CompareTag("Enemy"))
        {
            bullet.OwnerId = 1;
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool OnUse(Vector3 position, Quaternion dir, Transform target,
        List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (base.OnUse(position,dir,target, listIgnoreCols, isCriticalDamage))
        {
            bullet.gameObject.SetActive(true);

            if (firstUse)
            {
                // Lifetime bonus: 2 seconds with extraDuration 0.5 becomes 3.
                bullet.timeDestroy *= (1 + extraDuration);
                for (int i = 0; i < ((FlameThrower)bullet).statusEffect.Count; i++)
                {
                    var effect = ((FlameThrower) bullet).statusEffect[i];
                    if (effect is BurningEffect)
                    {
                        ((BurningEffect) effect).totalDamageBurning = (short) (((BurningEffect) effect).totalDamageBurning * (1f + extraBurningDmg));
                    }
                }
                
                IgnoreOwnAndMapColliders(listIgnoreCols);

                if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
                {
                    SetIgnoreAllyColliders(true);
                }

                // The active clip is loaded from Resources once, only when none is set and a name
                // is given.
                if (audioSource.clip == null && activeSoundName != string.Empty)
                {
                    var activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Ferarri/" + activeSoundName);
                    if (activeSound != null)
                    {
                        audioSource.clip = activeSound; 
                    }
                }
                
                firstUse = false;
            }
            else
            {
                // Later uses turn the flame's colliders and its first child back on.
                for (int i = 0; i < bullet.Colliders.Length; i++)
                {
                    bullet.Colliders[i].enabled = true;
                }

                bullet.transform.GetChild(0).gameObject.SetActive(true);

                // Disabling the colliders dropped their ignore state, so it is set again.
                IgnoreOwnAndMapColliders(listIgnoreCols);

                if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
                {
                    SetIgnoreAllyColliders(true);
                }
            }

            ((FlameThrower)bullet).Deactive();
            
            // The clip plays as a 3D sound at the car's position on each use.
            CustomMusicController.instance.Play3DSFX(audioSource.clip, transform.position);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Makes every flame collider ignore each enabled, active collider in the list and every map
    /// object that has a collider.
    /// </summary>
    private void IgnoreOwnAndMapColliders(List<Collider> listIgnoreCols)
    {
        if (listIgnoreCols != null)
        {
            for (int i = 0; i < listIgnoreCols.Count; i++)
            {
                if (!listIgnoreCols[i].enabled || !listIgnoreCols[i].gameObject.activeSelf)
                    continue;
                for (int j = 0; j < bullet.Colliders.Length; j++)
                {
                    Physics.IgnoreCollision(bullet.Colliders[j], listIgnoreCols[i]);
                }
            }
        }

        for (int i = 0; i < ManualSingletonMono<MapContainer>.Instance.mapObjects.Length; i++)
        {
            if (ManualSingletonMono<MapContainer>.Instance.mapObjects[i].GetComponent<Collider>() != null)
            {
                for (int j = 0; j < bullet.Colliders.Length; j++)
                {
                    Physics.IgnoreCollision(bullet.Colliders[j], ManualSingletonMono<MapContainer>.Instance.mapObjects[i].GetComponent<Collider>());
                }
            }
        }
    }

    private void SetIgnoreAllyColliders(bool ignore)
    {
        //ignore all ally collider
        for (int i = 0; i < Singleton<SGPlayersManager>.Instance.unetPlayers.Count; i++)
        {
            var pNet = Singleton<SGPlayersManager>.Instance.unetPlayers.ElementAt(i).Value.pNet;
            // Teammates are the non-local players on ownerTeam.
            if (!pNet.isLocalPlayer && pNet.team == ownerTeam)
            {
                for (int j = 0; j < bullet.Colliders.Length; j++)
                {
                    // Flame colliders are enabled before the ignore setting is applied to them.
                    if(!bullet.Colliders[j].enabled)
                        bullet.Colliders[j].enabled = true;
                    
                    if (pNet.carProps.listIgnoreCol != null)
                    {
                        for (int k = 0; k < pNet.carProps.listIgnoreCol.Count; k++)
                        {
                            if (!pNet.carProps.listIgnoreCol[k].enabled ||
                                !pNet.carProps.listIgnoreCol[k].gameObject.activeSelf)
                                continue;
                            // With ignore true, collisions with each enabled, active teammate
                            // collider are skipped; false restores them.
                            Physics.IgnoreCollision(bullet.Colliders[j], pNet.carProps.listIgnoreCol[k], ignore);
                        }
                    }
                }
            }
        }

        // Bots on the owner's team get the same treatment.
        for (int i = 0; i < BotUnetManager.Instance.listBotCarController.Count; i++)
        {
            var botControl = BotUnetManager.Instance.listBotCarController[i];
            if (botControl.team == ownerTeam)
            {
                for (int j = 0; j < bullet.Colliders.Length; j++)
                {
                    if(!bullet.Colliders[j].enabled)
                        bullet.Colliders[j].enabled = true;
                    
                    if (botControl.carProps.listIgnoreCol != null)
                    {
                        for (int k = 0; k < botControl.carProps.listIgnoreCol.Count; k++)
                        {
                            if (!botControl.carProps.listIgnoreCol[k].enabled ||
                                !botControl.carProps.listIgnoreCol[k].gameObject.activeSelf)
                                continue;
                            Physics.IgnoreCollision(bullet.Colliders[j], botControl.carProps.listIgnoreCol[k], ignore);
                        }
                    }
                }
            }
        }
    }
}
