/*
 * Per-gun settings: display and prefab names, ammo capacity, two cooldowns, speed, three damage
 * kinds stored as shorts, impact power, radius and upward modifier, and follow-target and grenade
 * flags.
 */
using UnityEngine;

public struct GunProperties
{
    public string name;

    public string iconName;

    public string gunPrefab;

    public string bulletPrefab;

    public ushort maxAmmo;

    public float timeBulletCooldown;

    public float timeMuzzleCooldown;

    public float speed; // Km/h

    public short kineticDamage;

    public short burningDamage;

    public short explosiveDamage;

    public int powerImpact;

    public float radiusImpact;

    public float upwardsModifier;

    public bool followTarget;

    public bool isGrenadeType;
}
