/*
 * Rocket launcher. On setup it scales its projectile's speed and kinetic damage by the gunner's
 * power-missile bonuses, and firing is left to BaseGun.
 */
using UnityEngine;
using System.Collections.Generic;

public class RocketGun : BaseGun
{
    public override void InitGun()
    {
        base.InitGun();

        bullet.speed = (short)(bullet.speed * (1 + gunner.extraPowerMissileSpeed));
        // Example: kinetic damage 80 with extraPowerDamage 0.5 becomes 120. Casting to short drops
        // any fraction.
        bullet.kineticDamage = (short)(bullet.kineticDamage * (1 + gunner.extraPowerDamage));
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
