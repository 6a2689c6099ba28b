/*
 * A bullet that gets one forward force when fired and turns each physics step to face along its
 * path from the start point. On any collision it spawns a hit effect just ahead of itself and
 * returns to the projectile pool, playing the hit sound only against Enemy or Player tags.
 */
using UnityEngine;

public class MachineProjectile : BaseProjectile
{
    #region Public properties
    public float percentDamage;
    #endregion

    #region Private properties

    #endregion

    #region Monobehaviour functions
    protected override void Awake()
    {
        // The prefix is added before base.Awake, so anything base.Awake reads from fireSoundName
        // already includes it.
        fireSoundName = "Machine Gun/" + fireSoundName;
        base.Awake();
    }

    public override void DoAfterFire()
    {
        base.DoAfterFire();
        // speed is applied once as a force, so the resulting velocity also depends on the
        // rigidbody's mass.
        rigid.AddForce(trans.forward * speed);

        OnDestroyBullet();
    }

    protected override void DoBulletFixedUpdate()
    {
        base.DoBulletFixedUpdate();
        // xoay theo quỹ đạo bay
        Vector3 fly_direction = (trans.position - _startPos).normalized;

        // On the first step the position can still equal _startPos, and LookRotation must not get
        // a zero vector.
        if (fly_direction != Vector3.zero)
            trans.rotation = Quaternion.LookRotation(fly_direction);
    }

    protected override void OnDoCollisionEnter(Collision coll)
    {
        if (coll.transform.CompareTag("Enemy") || coll.transform.CompareTag("Player"))
        {
            if (hitSound != null)
            {
                CustomMusicController.instance.Play3DSFX(hitSound, trans.position, 0, false, CustomMusicController.VOLUME_SFX);
            }
        }

        Transform ts = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);

        ts.position = trans.position + trans.forward;

        // Coroutines stop before the despawn so none keeps running on the pooled object.
        StopAllCoroutines();
        var sp = PathologicalGames.PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);
    }
    #endregion

    #region Custom functions

    #endregion
}
