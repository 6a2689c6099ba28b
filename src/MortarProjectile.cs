/*
 * A lobbed shell. When fired, it aims at the target's collider center and takes a launch speed
 * from a ballistic range formula. Each physics step its own gravity bends the velocity down, and
 * it turns to face along its motion. On collision it shows an explosion, hides its visuals, pushes
 * nearby cars and applies area damage to cars other than the one struck and the shooter. A
 * timeDestroy timer despawns a shell that never hits, and a collision replaces that timer with a
 * one-second despawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MortarProjectile : BaseProjectile
{
    #region Public members
    [SerializeField]
    private float firingAngle = 45.0f;
    [SerializeField]
    private float gravity = 14.0f;
    [SerializeField]
    private float target_Distance = 40.0f;
    [SerializeField]
    private float xSpeed = 2.0f;
    #endregion

    #region Private members
    private Transform body;
    private MeshRenderer bodyMesh;

    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private ParticleSystem tail;

    private float Vx;
    private float Vy;
    #endregion

    #region Monobehaviour functions
    protected override void Awake()
    {
        base.Awake();
        // body is looked up once by child name and kept across pool reuse.
        if (body == null)
        {
            body = trans.FindChild("body");
            bodyMesh = body.GetComponent<MeshRenderer>();
        }
    }

    public override void DoAfterFire()
    {
        base.DoAfterFire();

        if (target != null)
        {
            // Aims at the bounds center of the target's collider, which needs CarProperties on the
            // target's root.
            trans.LookAt(target.root.GetComponent<CarProperties>().refColliders.bounds.center);
        }

        if (body != null)
        {
            bodyMesh.enabled = true;
        }

        if (trailRenderer != null)
        {
            trailRenderer.gameObject.SetActive(true);
        }

        if (tail != null)
        {
            tail.gameObject.SetActive(true);
        }

        // Runs after LookAt because it rotates the launch vector by trans.rotation.
        CalculateDistance();

        StartCoroutine(Destroy_Coroutine(timeDestroy));
    }

    protected override void DoBulletFixedUpdate()
    {
        base.DoBulletFixedUpdate();

        // With gravity 14, fixedDeltaTime 0.02 and xSpeed 2, vertical speed drops by 0.56 each
        // step.
        rigid.velocity = new Vector3(rigid.velocity.x, rigid.velocity.y - gravity * Time.fixedDeltaTime * xSpeed, rigid.velocity.z);
        trans.rotation = Quaternion.LookRotation(rigid.velocity);
    }
    #endregion

    #region Custom functions

    /// <summary>
    /// Solves range = v² sin(2θ) / g for v², so R is the squared launch speed. With distance 40,
    /// angle 45 and gravity 14, R = 560 and sqrt(R) ≈ 23.66, giving Vx = Vy ≈ 16.73 before Vx is
    /// scaled by xSpeed.
    /// </summary>
    private void CalculateDistance() // hàm tính Vx và Vy
    {
        Vector3 posTarget = target != null ? target.position : Vector3.zero;
        float temp_target_Distance = target_Distance;

        // A target exactly at the world origin is treated as no target and uses target_Distance.
        if (posTarget != Vector3.zero)
        {
            temp_target_Distance = Vector3.Distance(trans.position, posTarget);
        }

        float R = temp_target_Distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / gravity);
        Vx = Mathf.Sqrt(R) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        Vy = Mathf.Sqrt(R) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);
        // The launch vector is built in local space (up, forward) and rotated into world space.
        rigid.velocity = trans.rotation * new Vector3(0, Vy, Vx * xSpeed);
    }

    protected override void OnDoCollisionEnter(Collision other)
    {
        base.OnDoCollisionEnter(other);
        PathologicalGames.SpawnPool sp = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform ts = sp.Spawn(collideBulletFx.name);
        ts.position = trans.position;

        // The effect faces along the first contact's normal.
        ts.rotation = Quaternion.FromToRotation(Vector3.forward, other.contacts[0].normal);

        Transform sphere = ts.FindChild("explosionSphere");
        if (sphere != null)
        {
            // The explosion sphere is shown only when the shell hits ground or a tagged car.
            if (other.transform.CompareTag("Ground")
                || other.transform.CompareTag("Enemy")
                || other.transform.CompareTag("Ally")
                || other.transform.CompareTag("Player")
                )
            {
                sphere.gameObject.SetActive(true);
            }
            else
            {
                sphere.gameObject.SetActive(false);
            }
        }

        if (body != null)
        {
            bodyMesh.enabled = false;
        }
        if (trailRenderer != null)
        {
            trailRenderer.gameObject.SetActive(false);
        }
        if (tail != null)
        {
            tail.gameObject.SetActive(false);
        }

        // Each collider in range is handled on its own, so a car with several colliders inside the
        // sphere can be handled more than once.
        Collider[] cols = Physics.OverlapSphere(trans.position, radiusImpact, 32768);
        foreach (Collider col in cols)
        {
            if(!col.transform.root.GetComponent<CarProperties>().immuneShock)
            { 
                Rigidbody r = col.transform.root.GetComponent<Rigidbody>();
                if (r != null)
                {
                    // The force is powerImpact / 40, with a falloff radius of three times
                    // radiusImpact, applied as acceleration so the car's mass does not change it.
                    r.AddExplosionForce(powerImpact / 40, trans.position, radiusImpact * 3, upwardsModifier, ForceMode.Acceleration);
                }
            }
            
                
                // The car struck directly is still pushed but gets no area damage.
                if (col.transform.root != other.transform.root)
                {
                if (col.transform.root.GetComponent<BaseController>() != null)
                {
                    BaseController targetObj = col.transform.root.GetComponent<BaseController>();
                    // Offline, the shooter's own car is excluded by id.
                    if (targetObj.id != ownerId)
                    {
                        col.transform.root.GetComponent<CarEventHandler>().InvokeTakeDamageAOE(this);
                    }
                }
                else if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
                {
                    PlayerControllerNetwork targetObj = col.transform.root.GetComponent<PlayerControllerNetwork>();
                    if (targetObj.isLocalPlayer)  // cho tất cả mọi xe bị dính damaged của đạn
                    {
                        // Online, the hit player's client records the shooter and applies area
                        // damage only when the shell is neither allied nor its own.
                        if (!isAllyProjectile() && ownerId != targetObj.unetId)
                        {
                            targetObj.LastHitNetId = ownerId;   // set for you kill
							col.transform.root.GetComponent<CarEventHandler>().InvokeTakeDamageAOE(this);
                        }
                    }
                }
            }
        }
        // Replaces the timeDestroy despawn with a one-second despawn after impact.
        StopAllCoroutines();
        StartCoroutine(Destroy_Coroutine(1f));
    }

    IEnumerator Destroy_Coroutine(float _timeDestroy)
    {
        yield return new WaitForSeconds(_timeDestroy);
        var sp = PathologicalGames.PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);
        // Cleared after the despawn, so a reused shell starts with no target unless a new one is
        // assigned.
        target = null;
    }
    #endregion
}
