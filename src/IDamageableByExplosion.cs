/*
 * Contract for explosion hits: a hit flag plus a float damage amount.
 */
using UnityEngine;

public interface IDamageableByExplosion
{
    void isHitByExplosion(bool hit);

    void explosionDamageAmount(float damageAmount);
}
