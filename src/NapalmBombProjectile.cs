/*
 * A napalm bomb thrown backwards when fired. It bursts when it strikes a car or when its
 * timeDestroy timer runs out. A burst spawns a hit effect whose effect instances carry the
 * thrower's id, then pushes and damages cars in radiusImpact except the one struck and the
 * thrower, and despawns the bomb. Online hits do not burst locally; the struck player's client
 * sends a destroy command. fireCount and hasBurst stop a timer from an earlier spawn, or from a
 * bomb that already burst, from bursting it again.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class NapalmBombProjectile : BaseProjectile
{
    #region Public properties
    public GameObject enemyParticle;
    public GameObject playerParticle;

    /// <summary>
    /// A separate counter from Mine's, with the same wrap: indices run 1 to 200, and after 200 the
    /// next one is 0.
    /// </summary>
    public static byte incrementMine = 0;
    #endregion

    #region Private properties
    private byte idxMine = 0;	// To identify Mine for destroy or burst
    private int fireCount = 0;	// Distinguishes timers left from an earlier spawn
    /// <summary>
    /// Set by BurstMine and reset on each fire, so a timer that finishes after a burst does
    /// nothing.
    /// </summary>
    private bool hasBurst = false;
    #endregion

    #region Monobehaviour functions

    #endregion

    #region Custom functions

    public override void DoAfterFire()
    {
        base.DoAfterFire();

        rigid.AddForce(trans.forward * -1 * speed);
        incrementMine++;
        if (incrementMine > 200) incrementMine = 0;
        idxMine = incrementMine;
        name = "NapalmBomb_" + ownerId + "_" + idxMine;
        hasBurst = false;
        // Raised on each fire so the expiry coroutine can tell its own spawn from a later spawn on
        // the same pooled object.
        fireCount++;
        Timing.RunCoroutine(OnDestroyMine_Coroutine());
    }

    protected override void DoBulletUpdate()
    {
        base.DoBulletUpdate();
    }
    
    protected override void OnDoCollisionEnter(Collision other)
    {
        // Map and Ground contacts return before base collision handling runs.
        if (other.transform.CompareTag("Map") || other.transform.CompareTag("Ground"))
        {
            return;
        }
        base.OnDoCollisionEnter(other);
        if (other.transform.root.GetComponent<Rigidbody>() != null)
        {
            if (other.transform.root.GetComponent<BaseController>() != null)    // offline version
            {
                // The struck object is passed so ExplosionAOE skips that car's damage.
                BurstMine(other.gameObject);
            }
            else if (other.transform.root.GetComponent<PlayerControllerNetwork>() != null) // online version
            {
                PlayerControllerNetwork targetObj = other.transform.root.GetComponent<PlayerControllerNetwork>();
                // Online, the condition is the car's Player tag, not whether it is the local
                // player.
                if (targetObj.CompareTag("Player"))  // cho tất cả mọi xe bị dính damaged của mìn
                {
                    if (ownerId != targetObj.unetId)
                    {
                        targetObj.LastHitNetId = ownerId;   // set for you kill

                        // Sends the bomb index, the owner and the struck player's id.
                        targetObj.GetComponent<PlayerSkillCommands>().CallCmdDestroyNapalmBomb(idxMine, ownerId, targetObj.unetId);
                    }
                }
            }
        }
    }
    

    private IEnumerator<float> OnDestroyMine_Coroutine()
    {
        int count = fireCount;
        yield return Timing.WaitForSeconds(timeDestroy);
        // For example, a timer started at fireCount 3 finds 4 after the bomb was despawned and
        // refired, and exits.
        if (hasBurst || count != fireCount) yield break;
        // An expiry burst passes null, so no car is left out of the area damage.
        BurstMine(null);
        var sp = PathologicalGames.PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);
    }

    public void BurstMine(GameObject other)
    {
        PathologicalGames.SpawnPool sp2 = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform ts = sp2.Spawn(collideBulletFx.name);

        ts.position = trans.position;

        BaseElemental temp;
        // The thrower's id is copied into each effect instance the burst spawns.
        if (ts.GetComponent<BaseElemental>() != null)
        {
            temp = ts.GetComponent<BaseElemental>();
            for (int i = 0; i < temp.listEffectInstance.Count; i++)
            {
                temp.listEffectInstance[i].ownerID = ownerId;
            }
        }

        hasBurst = true;
        ExplosionAOE(other);
        // StopAllCoroutines does not stop the Timing expiry; the hasBurst flag set above makes it
        // exit.
        StopAllCoroutines();
        var sp = PathologicalGames.PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);
    }

    private void ExplosionAOE(GameObject other)
    {
        Collider[] cols = Physics.OverlapSphere(trans.position, radiusImpact, 32768);

        foreach (Collider col in cols)
        {
            if (!col.transform.root.GetComponent<CarProperties>().immuneShock)
            {
                Rigidbody r = col.transform.root.GetComponent<Rigidbody>();
                if (r != null)
                {
                    r.AddExplosionForce(powerImpact / 40, trans.position, radiusImpact * 3, upwardsModifier, ForceMode.Acceleration);
                }
            }

            // The struck car was already pushed above; this skip leaves out only its damage.
            if (other != null && col.transform.root == other.transform.root)
            {
                continue;
            }
                if (col.transform.root.GetComponent<BaseController>() != null)
                {
                    BaseController targetObj = col.transform.root.GetComponent<BaseController>();
                    // Offline, the thrower's own car is excluded by id.
                    if (targetObj.id != ownerId)
                    {
                        // A guard above zero sends the hit to shield damage instead of car damage.
                        if (targetObj.guard > 0)
                        {
                            if (targetObj.GetComponent<PlayerController>() != null)
                            {
                                targetObj.GetComponent<PlayerController>().OnShieldDamageByBullet(this);
                            }
                            else if (targetObj.GetComponent<AIController>() != null)
                            {
                                targetObj.GetComponent<AIController>().OnShieldDamageByBullet(this);
                            }
                        }
                        else
                        {
                            if (targetObj.GetComponent<PlayerController>() != null)
                            {
                                targetObj.GetComponent<PlayerController>().OnCarDamageByBullet(this, false);
                            }
                            else if (targetObj.GetComponent<AIController>() != null)
                            {
                                targetObj.GetComponent<AIController>().OnCarDamageByBullet(this, false);
                            }
                        }
                    }
                }
                else if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
                {
                    PlayerControllerNetwork targetObj = col.transform.root.GetComponent<PlayerControllerNetwork>();

					if (targetObj.isLocalPlayer
						&& Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(ownerId) 
						&& Singleton<SGPlayersManager>.Instance.unetPlayers[ownerId].pNet.CompareTag("Enemy")) //Bot and attacker are both in enemy team
                    {
                        // Adds the damage raised by rateItemBuffDamage and truncated to short: 40
                        // with a rate of 0.25 gives 50.
                        targetObj.TotalDamage += (short)(explosiveDamage + explosiveDamage * rateItemBuffDamage);    // set for you kill
                        targetObj.LastHitNetId = ownerId;
                    }
                }
        }
    }
    #endregion
}
