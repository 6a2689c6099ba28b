/*
 * Exposes a target's bullet damage settings: kinetic, explosive and extra damage as shorts, and
 * float rates for burning, sneak and item-buff damage.
 */
using UnityEngine;

public interface IDamageableByBullet
{
    short kineticDamage { get; set; }

    short explosiveDamage { get; set; }

    short totalExtraDamage {
        get;
        set;
    }

    float rateBurningDamage {
        get;
        set;
    }

    float rateSneakDamage {
        get;
        set;
    }

    float rateItemBuffDamage {
        get;
        set;
    }
    
}
