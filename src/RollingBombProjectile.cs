/*
 * Launches a pooled bomb that rolls forward with a spinning body and knocks cars back on contact.
 * DoAfterFire resets its look, gives it a starting velocity and starts a lifetime timer.
 * OnDoCollisionEnter ignores map, ground and owner contacts. On any other contact it plays a
 * sound, spawns a hit effect, hides the bomb and pushes the car. It then swaps the timer for a
 * one-second one that skips the second effect. DestroyProjectile, reached only through
 * Destroy_Coroutine, despawns the bomb and makes its body visible again for the next use.
 */
using MovementEffects;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;


public class RollingBombProjectile : BaseProjectile
{ 
    [SerializeField]
    private TrailRenderer trail1;
    [SerializeField]
    private TrailRenderer trail2;

    [SerializeField]
    private float forceImpact = 3000f;

    private Transform body;
    private MeshRenderer bodyMesh;

    /// <summary>
    /// Set once the hit effect has spawned, so the despawn step does not spawn it again.
    /// </summary>
    private bool isCollideFx;

    /// <summary>
    /// Holds whichever despawn timer is running, so an impact can kill it.
    /// </summary>
    private IEnumerator<float> lifetimeCoroutine;

    public override void DoAfterFire()
    {
        base.DoAfterFire();

        if (body == null)
        {
            body = trans.FindChild("body");
        }
        if (body != null && bodyMesh == null)
        {
            bodyMesh = body.GetComponent<MeshRenderer>();
        }

        // Clears the spin left from the bomb's previous flight.
        body.rotation = Quaternion.identity;

        if (trail1 != null)
        {
            trail1.gameObject.SetActive(true);
        }
        if (trail2 != null)
        {
            trail2.gameObject.SetActive(true);
        }

        isCollideFx = false;

        rigid.velocity = trans.forward;
        // Only the direction of forward is kept, scaled to speed/10; with speed 100 the bomb
        // starts at 10 units per second. After this the physics engine moves it freely.
        rigid.velocity = speed / 10f * rigid.velocity.normalized;

        // If the bomb never hits anything, this timer despawns it with an explosion effect.
        lifetimeCoroutine = Destroy_Coroutine(timeDestroy, true);
        Timing.RunCoroutine(lifetimeCoroutine);
    }

    protected override void DoBulletUpdate()
    {
        base.DoBulletUpdate();

        // Spins only the visible body 20 degrees about its Y axis every frame, so the spin rate
        // follows the frame rate.
        body.transform.Rotate(0f, 20f, 0f);
    }

    /// <summary>
    /// Overridden with no body and without calling the base method, so trigger contacts do nothing
    /// for this bomb.
    /// </summary>
    protected override void OnDoTriggerEnter(Collider other)
    {
    }

    protected override void OnDoCollisionEnter(Collision other)
    {
        // Rolling along the map or ground must not set the bomb off.
        if (other.transform.CompareTag("Map") || other.transform.CompareTag("Ground"))
        {
            return;
        }

        // Contacts with the car that fired the bomb are ignored, whether it is matched by offline
        // id or network id.
        if (other.transform.GetComponent<BaseController>() != null)
        {
            if (other.transform.GetComponent<BaseController>().id == ownerId)
            {
                return;
            }
        }
        else if (other.transform.GetComponent<BaseControllerNetwork>() != null)
        {
            if (other.transform.GetComponent<BaseControllerNetwork>().unetId == ownerId)
            {
                return;
            }
        }

        if (hitSound != null)
        {
            CustomMusicController.instance.Play3DSFX(hitSound, transform.position, 0, false, CustomMusicController.VOLUME_SFX);
        }

        // spawn target particle explosion
        SpawnPool collideSP = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        var tsCollide = collideSP.Spawn(collideBulletFx.name);
        tsCollide.position = trans.position;

        isCollideFx = true;

        if (body == null)
        {
            body = trans.FindChild("body");
        }

        // Hide Mesh
        if (trail1 != null)
        {
            trail1.gameObject.SetActive(false);
        }
        if (trail2 != null)
        {
            trail2.gameObject.SetActive(false);
        }

        bodyMesh.enabled = false;
        // The body object is turned off; DestroyProjectile turns it back on at despawn.
        body.gameObject.SetActive(false);

        // knock back car/giro enemy
        if (other != null && other.transform.root.GetComponent<CarProperties>() != null)
        {
            CarProperties car = other.transform.root.GetComponent<CarProperties>();

            if (other.transform.root.GetComponent<RCCCarControllerV2>() != null)
            {
                // Cars flagged immuneShock still get the hit effect but no push.
                if (!car.immuneShock)
                {
                    // The force runs from the bomb to the hit car, scaled by forceImpact. At
                    // 3000, a one-unit gap gives an impulse of 3000.
                    Vector3 force = (other.transform.position - trans.position) * forceImpact;
                    // Applying the impulse at the car's center-of-mass transform keeps the push
                    // from adding spin.
                    Vector3 knockPos = car.com.position;
                    other.transform.root.GetComponent<RCCCarControllerV2>().rigid.AddForceAtPosition(force, knockPos, ForceMode.Impulse);
                }
            }
        }

        if (lifetimeCoroutine != null)
        {
            Timing.KillCoroutine(lifetimeCoroutine);
        }
        // explosiveFx is false because the hit effect has already spawned here.
        lifetimeCoroutine = Destroy_Coroutine(1f, false);
        Timing.RunCoroutine(lifetimeCoroutine);
    }

    private void DestroyProjectile(bool explosiveFx = true)
    {
        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        // Stops every coroutine running on the projectile pool component.
        sp.StopAllCoroutines();
        sp.Despawn(trans);

        if (explosiveFx)
        {
            if (!isCollideFx)
            {
                // collide fx
                SpawnPool collideSP = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
                var tsCollide = collideSP.Spawn(collideBulletFx.name);
                tsCollide.position = trans.position;
            }
        }

        target = null;

        if (body == null)
        {
            body = trans.FindChild("body");
        }

        // Restores the mesh and body hidden on impact, so the pooled bomb is visible on its next
        // fire.
        bodyMesh.enabled = true;
        body.gameObject.SetActive(true);

        rigid.rotation = Quaternion.identity;
    }

    private IEnumerator<float> Destroy_Coroutine(float _timeDestroy, bool explosiveFx = true)
    {
        // A zero delay skips the wait, and the despawn runs on the coroutine's first step.
        if (_timeDestroy != 0)
        {
            yield return Timing.WaitForSeconds(_timeDestroy);
        }

        DestroyProjectile(explosiveFx);

        yield return 0f;
    }
}
