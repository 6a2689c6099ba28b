/*
 * Homing missile launcher. On setup it scales its projectile's speed and kinetic damage by the
 * gunner's homing bonuses, and firing is left to BaseGun.
 */
using UnityEngine;
using System.Collections.Generic;

public class HomingMissileGun : BaseGun
{
    public override void InitGun()
    {
        base.InitGun();

        // Example: speed 40 with extraHomingMissileSpeed 0.25 becomes 50. Casting to short drops
        // any fraction.
        bullet.speed = (short)(bullet.speed * (1 + gunner.extraHomingMissileSpeed));
        bullet.kineticDamage = (short)(bullet.kineticDamage * (1 + gunner.extraHomingDamage));
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        return base.Fire(position, dir, target, listIgnoreCols, isCriticalDamage);
    }
}
