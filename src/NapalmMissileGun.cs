/*
 * Napalm launcher. On setup it scales its projectile's kinetic damage by the gunner's napalm
 * bonus, and firing is left to BaseGun.
 */
using UnityEngine;
using System.Collections.Generic;

public class NapalmMissileGun : BaseGun
{
    public override void InitGun()
    {
        base.InitGun();

        bullet.kineticDamage = (short)(bullet.kineticDamage * (1 + gunner.extraNapalmDamage));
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
