/*
 * A proximity mine that is tossed backwards when fired. It gets a wrapping index used in its name
 * and in the online destroy command, and it shows the friendly or enemy particle depending on its
 * owner. Offline, a car touching its trigger takes explosive damage and the mine bursts at once.
 * Online, only the hit player's own client records damage and sends the destroy command. An expiry
 * coroutine despawns the mine after timeDestroy seconds, and burstCount cancels that expiry if the
 * mine bursts first.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class Mine : BaseProjectile
{
    #region Public properties
    public GameObject enemyParticle;
    public GameObject playerParticle;

    [SerializeField]
    private GameObject body;
    /// <summary>
    /// Shared by all mines. It is incremented before use and reset when it passes 200, so indices
    /// run 1 to 200, and the next mine after 200 gets 0.
    /// </summary>
    public static byte incrementMine = 0;
    #endregion

    #region Private properties
    private byte idxMine = 0;	// To identify Mine for destroy or burst
    private int burstCount = 0;	// Changes on burst so a pending expiry for an earlier life is skipped
    #endregion

    #region Monobehaviour functions

    #endregion

    #region Custom functions

    public override void DoAfterFire()
    {
        base.DoAfterFire();

        // The force points along -forward, so the mine lands behind the firing direction.
        rigid.AddForce(transform.forward * -1 * speed);
        incrementMine++;
        if (incrementMine > 200) incrementMine = 0;
        idxMine = incrementMine;
        // Owner 3 with index 7 gives the name Proximine_3_7.
        name = "Proximine_" + ownerId + "_" + idxMine;
        // With PlayerMe null the test falls through to ownerId: a nonzero owner counts as
        // multiplayer, and zero counts as offline.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null
            && (Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId == ownerId || isAllyProjectile()))
        {
            // We show particle as my mine
            enemyParticle.SetActive(false);
            playerParticle.SetActive(true);
        }
        else if (ownerId != 0)	// In multiplayer
        {
            // We can not see enemy's mine in TDM and FFA
            enemyParticle.SetActive(true);
            playerParticle.SetActive(false);
			// An enemy mine stays visible for one second, then HideMesh hides its body and
			// particle.
			Invoke("HideMesh", 1);
        }
        else	// offline
        {
            // We show particle as my mine
            enemyParticle.SetActive(false);
            playerParticle.SetActive(true);
        }
        body.SetActive(true);
        // The expiry runs on Timing, which StopAllCoroutines does not stop; burstCount is what
        // cancels it.
        Timing.RunCoroutine(OnDestroyMine_Coroutine());
    }
	
    protected override void OnDoTriggerEnter(Collider other)
    {
        base.OnDoTriggerEnter(other);

        // Map and Ground contacts never set the mine off.
        if (other.transform.CompareTag("Map") || other.transform.CompareTag("Ground"))
        {
            return;
        }
        // Only roots with a Rigidbody are considered.
        if (other.transform.root.GetComponent<Rigidbody>() != null)
        {
            if (other.transform.root.GetComponent<BaseController>() != null)    // offline version
            {
                BaseController targetObj = other.transform.root.GetComponent<BaseController>();
                    // With BotUnetManager present, the hit is added to the AI's totalDamage and
                    // lastHitId. Otherwise a Player-tagged root loses HP as a PlayerController,
                    // and any other root loses HP as an AIController.
                    if (BotUnetManager.Instance != null)
                    {
                        (targetObj as AIController).lastHitId = ownerId;
                        (targetObj as AIController).totalDamage += explosiveDamage;
                    }
                    else if (other.transform.root.CompareTag("Player"))
                    {
                        (targetObj as PlayerController).CurrentHP -= explosiveDamage;
                    }
                    else
                    {
                        (targetObj as AIController).CurrentHP -= explosiveDamage;
                    }

                BurstMine();
            }
            else if (other.transform.root.GetComponent<PlayerControllerNetwork>() != null) // online version
            {
                PlayerControllerNetwork targetObj = other.transform.root.GetComponent<PlayerControllerNetwork>();
                // The mine is not burst here. The car's own client records the damage and sends
                // the destroy command with idxMine and ownerId.
                if (targetObj.isLocalPlayer)  // cho tất cả mọi xe bị dính damaged của mìn
                {
                    if (ownerId != targetObj.unetId && !isAllyProjectile())
                    {
                        targetObj.LastHitNetId = ownerId;   // set for you kill
                        targetObj.TotalDamage += explosiveDamage;

                        targetObj.GetComponent<PlayerSkillCommands>().CallCmdDestroyProximine(idxMine, ownerId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// This empty override means physical collisions do nothing, and base collision handling is
    /// skipped.
    /// </summary>
    protected override void OnDoCollisionEnter(Collision other)
    {
    }

    private IEnumerator<float> OnDestroyMine_Coroutine()
    {
        // If a burst happens during the wait, the count differs and this expiry exits. For
        // example, it starts at 4, the burst raises it to 5, and the check stops it.
        int startBurstCount = burstCount;
        yield return Timing.WaitForSeconds(timeDestroy);
        if (startBurstCount != burstCount) yield break;

        Transform ts = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
        // Disabling the collider stops further trigger contacts during the expiry explosion.
        GetComponent<Collider>().enabled = false;
        ts.position = transform.position;
        ts.rotation = Quaternion.Euler(-90, 0, 0);
        var sp = PathologicalGames.PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(transform);
    }

    /// <summary>
    /// Spawns the upright explosion effect, raises burstCount so any pending expiry exits, and
    /// returns the mine to the pool.
    /// </summary>
    public void BurstMine()
    {
        var sp2 = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform ts = sp2.Spawn(collideBulletFx.name);

        ts.position = transform.position;
        ts.rotation = Quaternion.Euler(-90, 0, 0);

        // Ends the expiry path on this object before returning it to the pool.
        burstCount++;
        StopAllCoroutines();
        var sp = PathologicalGames.PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(transform);
    }

    /// <summary>
    /// Invoked one second after an enemy mine is fired; the body null check covers a missing
    /// reference.
    /// </summary>
    private void HideMesh()
    {
        if (body != null)
            body.SetActive(false);
        
        enemyParticle.SetActive(false);
    }
    #endregion
}
