/*
 * Runs one flight of a pooled homing missile. DoAfterFire resets its state, aims it at the
 * target's collider and shows its body and effects. DoBulletFixedUpdate turns it toward the target
 * and rewrites its velocity on every physics step. OnDoCollisionEnter spawns a hit effect, hides
 * the missile and swaps the lifetime timer for a one-second one. Either timer ends in
 * Destroy_Coroutine, which returns the object to the projectile pool. Steering stops once the
 * target falls behind the missile and stays off until the next fire.
 */
using MovementEffects;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

public class NapalmMissileProjectile : BaseProjectile
{
    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private ParticleSystem tail;

    [SerializeField]
    private float m_rotProjectile = 5f;
    private Transform body;
    private MeshRenderer bodyMesh;

    private PlayerControllerNetwork refPlayerOnline;
    private BaseController refPlayer;
    private Collider targetCollider;

    /// <summary>
    /// Latches true once the target lies behind the missile; only DoAfterFire clears it.
    /// </summary>
    private bool stopChase;
    private bool isDestroyed;
    /// <summary>
    /// Kept so an impact can kill the lifetime timer before it despawns the missile.
    /// </summary>
    private IEnumerator<float> lifetimeCoroutine;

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

            // The center of this collider's bounds is the aim point for the initial facing and for
            // all later steering.
            targetCollider = target.root.GetComponent<CarProperties>().refColliders;

            // make initial forward rotation
            trans.LookAt(targetCollider.bounds.center);
            rigid.MoveRotation(trans.rotation);
        }

        // variable initialization
        stopChase = false;
        isDestroyed = false;

        if (body == null)
        {
            body = trans.FindChild("body");
        }
        if (bodyMesh == null)
        {
            bodyMesh = body.GetComponent<MeshRenderer>();
        }

        bodyMesh.enabled = true;

        if (trailRenderer != null)
        {
            trailRenderer.gameObject.SetActive(true);
        }
        if (tail != null)
        {
            tail.gameObject.SetActive(true);
        }

        lifetimeCoroutine = Destroy_Coroutine(timeDestroy);
        Timing.RunCoroutine(lifetimeCoroutine);
    }

    protected override void DoBulletFixedUpdate()
    {
        base.DoBulletFixedUpdate();

        if (isFollowTarget && target != null && !isDestroyed && !stopChase)
        {
            if ((refPlayer != null && !refPlayer.carProps.IsDie) || (refPlayerOnline != null && !refPlayerOnline.carProps.IsDie))
            {
                float angle;
                Vector3 relativePos;

                relativePos = trans.InverseTransformDirection(trans.position - targetCollider.bounds.center);

                // relativePos runs from the target to the missile in local space. An angle within
                // 45 degrees of forward means the target is behind, e.g. a target straight behind
                // gives 0 and ends the chase.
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

        // Velocity follows the current facing on every step, so steering alone sets the course;
        // with speed 100 the missile moves at 20 units per second.
        rigid.velocity = trans.forward * speed / 5f;
    }

    protected override void DoBulletUpdate()
    {
        base.DoBulletUpdate();
    }

    protected override void OnDoCollisionEnter(Collision coll)
    {
        base.OnDoCollisionEnter(coll);

        // Blocks steering in the steps left before despawn.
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

        bodyMesh.enabled = false;

        // Turns off the colliders so the hidden missile registers no more contacts.
        for (int i = 0; i < colls.Length; i++)
        {
            colls[i].enabled = false;
        }

        if (trailRenderer != null)
        {
            trailRenderer.gameObject.SetActive(false);
        }
        if (tail != null)
        {
            tail.gameObject.SetActive(false);
        }

        if (lifetimeCoroutine != null)
        {
            Timing.KillCoroutine(lifetimeCoroutine);
        }
        // One second leaves the hit effect time to play before the missile is pooled again.
        Timing.RunCoroutine(Destroy_Coroutine(1f));
    }

    private IEnumerator<float> Destroy_Coroutine(float _timeDestroy)
    {
        yield return Timing.WaitForSeconds(_timeDestroy);

        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);

        // Cleared so the next fire of this pooled object does not start with the old target.
        target = null;
    }
}
