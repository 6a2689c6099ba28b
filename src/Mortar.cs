/*
 * Mortar whose projectile damage is scaled by the gunner's mortar bonus. Each successful shot
 * kicks the vehicle backwards unless the vehicle is immune to shock.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mortar : BaseGun
{
    public override void InitGun()
    {
        base.InitGun();

        bullet.kineticDamage = (short)(bullet.kineticDamage * (1 + gunner.extraMortarDamage));
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (base.Fire(position, dir, target, listIgnoreCols, isCriticalDamage))
        {
            // The root object must carry CarProperties and RCCCarControllerV2. The recoil is an
            // impulse of 3000 opposite the root's forward direction, applied at the root's
            // position.
            if (!transform.root.GetComponent<CarProperties>().immuneShock)
            {
                Rigidbody rb = transform.root.GetComponent<RCCCarControllerV2>().rigid;

                rb.AddForceAtPosition(-this.transform.root.forward * 3000, this.transform.root.position, ForceMode.Impulse);
            }

            return true;
        }

        return false;
    }
}
