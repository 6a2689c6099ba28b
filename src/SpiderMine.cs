/*
 * Runs a pooled spider mine through its life. It is thrown and may settle on the ground, then
 * searches a sphere for the nearest enemy and crawls toward it. It bursts on contact with an enemy
 * car or on a timer. Offline, the mine chooses its own target and bursts itself. Online, only the
 * owner's client searches, and locking and destroying go through commands sent by the local
 * player's PlayerSkillCommands. The flags isLockTarget, isDestroyed and isTakenDamage are shared
 * across the update, collision and burst paths. DoAfterFire resets them, so each fire of a pooled
 * mine starts fresh.
 */
using PathologicalGames;
using MovementEffects;
using UnityEngine;
using System.Collections;

public class SpiderMine : BaseProjectile
{

    [SerializeField]
    private float force = 300f;

    /// <summary>
    /// Search radius, and also the largest hit distance a target may have.
    /// </summary>
    [SerializeField]
    private float targetRange = 10f;

    /// <summary>
    /// Sideways throw spread; it is divided by 100 before use.
    /// </summary>
    [SerializeField]
    private float radian = 15f;

    [SerializeField]
    private GameObject mesh;

    [SerializeField]
    private string awakenSound;
    private AudioClip awakenClip;

    [SerializeField]
    public Animation anim;

    [HideInInspector]
    public bool isDestroyed;

    /// <summary>
    /// Taken from whether a MainGameObserver exists when the mine wakes; it is not updated later.
    /// </summary>
    [HideInInspector]
    public bool isOnline;

    [HideInInspector]
    public bool isLockTarget;

    /// <summary>
    /// Picks the throw direction: 0 skews left, 2 skews right, any other value goes straight.
    /// </summary>
    [HideInInspector]
    public int idxGrenade;

    [HideInInspector]
    public int idxId;

    /// <summary>
    /// Seconds left before the mine starts searching. A throw sets 10, and touching the ground
    /// shortens it to 0.5.
    /// </summary>
    private float timeStartFindTarget;

    protected override void Awake()
    {
        base.Awake();

        // The clip is loaded by name from the Humvee car sound folder under Resources.
        awakenClip = Resources.Load<AudioClip>("Audio/CarSFX/Humvee/" + awakenSound);

        isOnline = MainGameObserver.Instance != null;
    }

    public override void DoAfterFire()
    {
        base.DoAfterFire();

        rigid.isKinematic = false;

        Vector3 force_ = trans.rotation * Vector3.forward;

        if (idxGrenade == 0)
        {
            float radDistribution;
            radDistribution = radian / 100;
            // With radian 15 the local offset is -0.15 on x, so force_ becomes about (-0.15, 0, 1)
            // in local space. Multiplied by a force of 300, that gives roughly 45 sideways and 300
            // forward.
            force_ += trans.rotation * new Vector3(-(radDistribution), 0, 0);
        }
        else if (idxGrenade == 2)
        {
            float radDistribution;
            radDistribution = radian / 100;
            force_ += trans.rotation * new Vector3((radDistribution), 0, 0);
        }

        // force_ is not normalized, so skewed throws are a little stronger than straight ones.
        rigid.AddForce(force_ * force);

        isDestroyed = false;

        isLockTarget = false;

        // Allows the contact handling in DoBurstGrenade to run again for this fire.
        isTakenDamage = false;

        trans.GetChild(0).gameObject.SetActive(true);

        anim.gameObject.SetActive(true);
        anim["awake"].time = -100f;
        anim.Play("awake");

        // The mine cannot lock on during the first 10 seconds unless it lands first.
        timeStartFindTarget = 10f;

        // Timed detonation. It runs on this component, so it bursts the mine after timeDestroy
        // seconds even with no contact.
        StartCoroutine(OnDestroy_Coroutine());
    }

    /// <summary>
    /// A reused buffer that holds at most 6 hits. Only the slots filled by the latest cast are
    /// read.
    /// </summary>
    RaycastHit[] hit = new RaycastHit[6];
    protected override void DoBulletUpdate()
    {
        base.DoBulletUpdate();

        if (isOnline)
        {
            // On a network game only the owner's client looks for targets; other clients wait for
            // commands.
            if (isPlayerMeProjectile())
            {
                if (timeStartFindTarget > 0)
                {
                    timeStartFindTarget -= Time.deltaTime;
                }
                else
                {
                    if (!isLockTarget && !isDestroyed)
                    {

                        float minDist = targetRange;

                        Transform enemyTarget = null;

                        // Only colliders on layer 15 are considered.
                        int layerMask = 1 << 15;
                        int hitCount = Physics.SphereCastNonAlloc(trans.position, targetRange, trans.up, hit, 100f, layerMask);

                        for (int i = 0; i < hitCount; i++)
                        {
                            if (hit[i].transform == null)
                            {
                                continue;
                            }

                            var item = hit[i];

                            // minDist starts at targetRange, so of hits within range the nearest
                            // wins. With targetRange 10, a hit at distance 12 is skipped even
                            // though the cast reaches 100.
                            if (item.distance < minDist)
                            {
                                if (item.transform.root.CompareTag("Enemy"))
                                {
                                    CarProperties otherEnemie = item.transform.root.GetComponent<CarProperties>();

                                    // Dead or invisible enemies are skipped; an Enemy root with no
                                    // CarProperties is still accepted.
                                    if (otherEnemie != null && (otherEnemie.IsDie || otherEnemie.isInvisible))
                                    {
                                        continue;
                                    }

                                    minDist = item.distance;
                                    enemyTarget = item.transform.root;
                                }
                            }
                        }

                        if (enemyTarget != null)
                        {
                            if (enemyTarget.GetComponent<PlayerControllerNetwork>() != null)
                            {
                                // The lock goes to the server through the local player's command
                                // object, keyed by this mine's idxId and owner. This branch does
                                // not set target itself.
                                PlayerControllerNetwork.playerMeObject.GetComponent<PlayerSkillCommands>().
                                    CallCmdMineTarget(idxId, ownerId, enemyTarget.GetComponent<PlayerControllerNetwork>().unetId);
                            }

                            isLockTarget = true;
                            rigid.isKinematic = false;
                        }
                    }
                }
            }
        }
        else
        {
            if (timeStartFindTarget > 0)
            {
                timeStartFindTarget -= Time.deltaTime;
            }
            else
            {
                if (!isLockTarget && !isDestroyed)
                {
                    float minDist = targetRange;

                    Transform enemyTarget = null;

                    int layerMask = 1 << 15;
                    int hitCount = Physics.SphereCastNonAlloc(trans.position, targetRange, trans.up, hit, 100f, layerMask);

                    for (int i = 0; i < hitCount; i++)
                    {
                        if (hit[i].transform == null)
                        {
                            continue;
                        }

                        var item = hit[i];

                        if (item.distance < minDist)
                        {
                            // A candidate needs a BaseController whose id is not the owner's, HP
                            // above zero, and invisibility turned off.
                            if ((item.transform.root.GetComponent<BaseController>() != null && item.transform.root.GetComponent<BaseController>().id != ownerId) &&
                                (item.transform.root.GetComponent<BaseController>() == null || item.transform.root.GetComponent<BaseController>().GetCurrentHP > 0) && !item.transform.root.GetComponent<CarProperties>().isInvisible)
                            {
                                minDist = item.distance;
                                enemyTarget = item.transform.root;
                            }
                        }
                    }

                    if (enemyTarget != null && enemyTarget.GetComponent<BaseController>() != null)
                    {
                        // The mine homes on the car's center-of-mass transform rather than its
                        // root.
                        target = enemyTarget.GetComponent<BaseController>().carProps.com;

                        if (anim != null)
                        {
                            anim.Play("awake");
                            anim["awake"].time = 0;
                            anim.Blend("awake", 0f, 0.5f);
                            // Fades the wake-up animation out over 0.5 seconds while the crawl
                            // fades in over 0.3. The crawl plays faster as speed grows, e.g. at
                            // speed 5 it plays at 4x.
                            anim.Blend("forward", 1f, 0.3f);
                            anim["forward"].speed = speed * 0.8f;

                            // The awaken sound plays only when an Animation is assigned.
                            CustomMusicController.instance.Play3DSFX(awakenClip, trans.position, 0, false, CustomMusicController.VOLUME_SFX);
                        }

                        isLockTarget = true;
                        rigid.isKinematic = false;
                    }
                }
            }
        }

        if (isLockTarget && !isDestroyed && target != null)
        {
            CarProperties carProp = target.root.GetComponent<CarProperties>();

            if (carProp != null && carProp.IsDie)
            {
                // Dropping the lock lets the search run again on the next frame; offline, it can
                // replace target.
                isLockTarget = false;
            }
        }
    }

    protected override void DoBulletFixedUpdate()
    {
        base.DoBulletFixedUpdate();

        if (target != null && !isDestroyed)
        {
            var heading = target.position - trans.position;

            Quaternion lookRotation = Quaternion.LookRotation(heading);
            trans.rotation = lookRotation;

            // Adds thrust along the facing plus a force the size of the mine's weight in the
            // gravity direction.
            rigid.AddForce((base.transform.forward * speed) + (Physics.gravity * rigid.mass));
            Vector3 velocity = rigid.velocity;
            float velocityX = Mathf.Clamp(velocity.x, -15f, 20f);
            float velocityY = Mathf.Clamp(velocity.y, -25f, 10f);
            float velocityZ = Mathf.Clamp(velocity.z, -15f, 20f);
            // Each velocity component is clamped, e.g. (30, -40, 5) becomes (20, -25, 5).
            rigid.velocity = new Vector3(velocityX, velocityY, velocityZ);

            // Online, the owner's client asks the server to destroy the mine once its player
            // target's HP reaches zero.
            if (target.GetComponent<PlayerControllerNetwork>() != null && target.GetComponent<PlayerControllerNetwork>().CurrentHP <= 0 && PlayerControllerNetwork.playerMeObject != null)
            {
                if (isPlayerMeProjectile())
                {
                    PlayerControllerNetwork.playerMeObject.GetComponent<PlayerSkillCommands>().CallCmdDestroySpiderMine(idxId, ownerId);
                }
            }
        }
    }

    private IEnumerator OnDestroy_Coroutine()
    {
        // Runs after timeDestroy seconds unless the mine's object is deactivated first.
        yield return new WaitForSeconds(timeDestroy);

        isDestroyed = true;

        if (hitSound != null && GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
            GetComponent<AudioSource>().PlayOneShot(hitSound, CustomMusicController.VOLUME_SFX);
        }

        SpawnPool collideSP = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform ts = collideSP.Spawn(collideBulletFx.name);
        ts.position = trans.position;

        if (ts.GetComponent<BaseElemental>() != null)
        {
            BaseElemental elem = ts.GetComponent<BaseElemental>();

            for (int i = 0; i < elem.listEffectInstance.Count; i++)
            {
                // Gives each effect instance of the explosion the mine's owner id.
                elem.listEffectInstance[i].ownerID = ownerId;
            }
        }

        // Hides the first child so the mine looks gone as it is pooled.
        trans.GetChild(0).gameObject.SetActive(false);

        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(this.transform);
    }

    private bool isTakenDamage;
    protected override void OnDoCollisionEnter(Collision other)
    {
        if (other.transform.CompareTag("Ground"))
        {
            // A locked mine ignores ground contact. An unlocked one stops, turns kinematic and
            // begins searching half a second later.
            if (!isLockTarget)
            {
                rigid.velocity = Vector3.zero;

                timeStartFindTarget = 0.5f;

                rigid.isKinematic = true;
            }
        }
        else if (!isDestroyed && !isTakenDamage)
        {
            if (other.transform.root.GetComponent<BaseController>() != null && other.transform.root.GetComponent<BaseController>().id != ownerId)
            {
                // Offline contact with any non-owner car bursts the mine here.
                DoBurstGrenade(other, true);
            }
            else if (other.transform.root.GetComponent<PlayerControllerNetwork>() != null && other.transform.root.GetComponent<PlayerControllerNetwork>().unetId != ownerId)
            {
                // Online contact only sends the network command; the mine does not burst locally
                // from this path.
                DoBurstGrenade(other, false);
            }
        }
    }

    private void DoBurstGrenade(Collision other, bool isOffline = false)
    {
        // Only the first contact after a fire gets here; later calls only reach the offline burst
        // check.
        if (!isTakenDamage)
        {
            // Checks the hit transform itself, not its root. The command is skipped when the mine
            // belongs to the local player.
            if ((other.transform.GetComponent<PlayerControllerNetwork>() != null) && other.transform.CompareTag("Player") && !isPlayerMeProjectile())
            {
                // Records the owner as the last attacker of the hit player.
                other.transform.GetComponent<PlayerControllerNetwork>().LastHitNetId = ownerId;
                other.transform.GetComponent<PlayerSkillCommands>().CallCmdDestroySpiderMine(idxId, ownerId);
            }

            isTakenDamage = true;
        }

        if (isOffline)
        {
            BurstSpiderMine();
        }
    }

    public void BurstSpiderMine()
    {
        // Marks the mine destroyed, which stops homing and searching in any later updates.
        isDestroyed = true;

        Transform ts = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
        ts.position = trans.position;

        if (ts.GetComponent<BaseElemental>() != null)
        {
            BaseElemental elem = ts.GetComponent<BaseElemental>();

            for (int i = 0; i < elem.listEffectInstance.Count; i++)
            {
                elem.listEffectInstance[i].ownerID = ownerId;
            }
        }

        trans.GetChild(0).gameObject.SetActive(false);

        // Hides the animated model as well as the first child, which the timed detonation path
        // does not do.
        anim.gameObject.SetActive(false);

        StopCoroutine("OnDestroy_Coroutine");

        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(this.transform);
    }
}
