/*
 * Proximity mine. On setup it scales its explosive damage by the gunner's grenade bonus, and it is
 * dropped facing the same way as the gun's parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProximityMine : BaseGun
{
    public override void InitGun()
    {
        base.InitGun();

        bullet.explosiveDamage = (short)(bullet.explosiveDamage * (1 + gunner.extraGrenadeDamage));
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (transform.parent != null)
        {
            dir = transform.parent.rotation;
        }

        // The target is dropped, so the mine is placed with no target to follow.
        return base.Fire(position, dir, null, listIgnoreCols);
    }
}
