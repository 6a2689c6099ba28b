/*
 * Gun that scales its bullet's kinetic damage by the gunner's extra bouncer bonus and otherwise
 * defers to BaseGun.
 */
using UnityEngine;
using System.Collections.Generic;

public class RollingBombGun : BaseGun
{
    public override void InitGun ()
    {
        base.InitGun ();
        // With 100 damage and a 0.2 bonus, damage becomes 120; the result is truncated to short.
        bullet.kineticDamage = (short)((float)bullet.kineticDamage*(1+gunner.extraBouncerDamage));
    }

    public override void OnUpdate ()
	{
		base.OnUpdate ();
	}

	public override bool Fire (Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		return base.Fire (position, dir, target, listIgnoreCols, isCriticalDamage);
	}
}
