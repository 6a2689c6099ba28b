/*
 * Flies a pooled rocket that can home in on a car. On fire it takes the target's collider as its
 * aim point, resets its flags, shows its mesh, trail and tail, and starts a lifetime timer. Each
 * physics step may turn it toward that point by at most m_rotProjectile degrees, then sets its
 * velocity along its facing. On impact it spawns a hit effect, hides itself and restarts the timer
 * at one second. When either timer runs out, Destroy_Coroutine despawns the rocket into the
 * projectile pool.
 */
using MovementEffects;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;


public class RocketProjectile : BaseProjectile
{
    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private ParticleSystem tail;

    private Transform body;

    private bool isDestroyed;
    [SerializeField]
    private float m_rotProjectile = 2.5f;

    private PlayerControllerNetwork refPlayerOnline;
    private BaseController refPlayer;
    private Collider targetCollider;

    /// <summary>
    /// Once set, the rocket keeps its heading until the next fire.
    /// </summary>
    private bool stopChase;

    /// <summary>
    /// Holds whichever despawn timer is running, so a later impact can kill it.
    /// </summary>
    private IEnumerator<float> destroyHandle;

    public override void DoAfterFire()
    {
        base.DoAfterFire();

        if (target == null)
        {
            rigid.AddForce(trans.forward * speed);
        }
        else
        {
            // get target info
            if (target.root.GetComponent<BaseController>() != null)
            {
                refPlayer = target.root.GetComponent<BaseController>();
            }
            else if (target.root.GetComponent<PlayerControllerNetwork>() != null)
            {
                refPlayerOnline = target.root.GetComponent<PlayerControllerNetwork>();
            }

            targetCollider = target.root.GetComponent<CarProperties>().refColliders;

            // make initial forward rotation
            trans.LookAt(targetCollider.bounds.center);
            // Gives the rigidbody the same facing that LookAt gave the transform.
            rigid.MoveRotation(trans.rotation);
        }

        stopChase = false;
        isDestroyed = false;

        if (body == null)
        {
            body = trans.FindChild("body");
        }

        // The renderer is looked up on each fire and on each impact; it is not cached.
        body.GetComponent<MeshRenderer>().enabled = true;
        
        if (trailRenderer != null)
        {
            trailRenderer.gameObject.SetActive(true);
        }
        if (tail != null)
        {
            tail.gameObject.SetActive(true);
        }

        destroyHandle = Destroy_Coroutine(timeDestroy);
        Timing.RunCoroutine(destroyHandle);
    }

    protected override void DoBulletFixedUpdate()
    {
        base.DoBulletFixedUpdate();

        // rotation
        if (isFollowTarget && target != null && !isDestroyed && !stopChase)
        {
            if ((refPlayer != null && !refPlayer.carProps.IsDie) || (refPlayerOnline != null && !refPlayerOnline.carProps.IsDie))
            {
                float angle;
                Vector3 relativePos;

                relativePos = trans.InverseTransformDirection(trans.position - targetCollider.bounds.center);

                // Values between -45 and 45 mean the vector from the target to the rocket points
                // ahead of the rocket, so the target has been passed.
                angle = Vector3.Angle(Vector3.forward, relativePos) * Mathf.Sign(relativePos.x);
                if (angle > -45 && angle < 45)
                {
                    stopChase = true;
                }

                if (!stopChase)
                {
                    Quaternion targetRot = Quaternion.LookRotation(targetCollider.bounds.center - trans.position);

                    rigid.MoveRotation(Quaternion.RotateTowards(trans.rotation, targetRot, m_rotProjectile));
                }
            }
        }

        // Velocity is replaced every step, so a speed of 50 gives 10 units per second along the
        // current facing.
        rigid.velocity = trans.forward * speed / 5f;
    }

    protected override void DoBulletUpdate()
    {
        base.DoBulletUpdate();
    }

    protected override void OnDoCollisionEnter(Collision other)
    {
        base.OnDoCollisionEnter(other);

        isDestroyed = true;

        // spawn target particle explosion
        SpawnPool collideSP = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        var tsCollide = collideSP.Spawn(collideBulletFx.name);
        tsCollide.position = trans.position;

        // Hide Mesh
        if (body == null)
        {
            body = trans.FindChild("body");
        }

        body.GetComponent<MeshRenderer>().enabled = false;

        if (trailRenderer != null)
        {
            trailRenderer.gameObject.SetActive(false);
        }
        if (tail != null)
        {
            tail.gameObject.SetActive(false);
        }

        if (destroyHandle != null)
        {
            Timing.KillCoroutine(destroyHandle);
        }
        // Stored this time, so a second impact within the second kills this timer too.
        destroyHandle = Destroy_Coroutine(1f);
        Timing.RunCoroutine(destroyHandle);
    }
    
    private IEnumerator<float> Destroy_Coroutine(float _timeDestroy)
    {
        yield return Timing.WaitForSeconds(_timeDestroy);

        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);

        // Reset so the pooled rocket does not carry its target into its next use.
        target = null;
    }
}
