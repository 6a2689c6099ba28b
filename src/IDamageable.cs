/*
 * Contract for objects that are told whether they were hit and receive a float damage amount.
 */
using UnityEngine;

public interface IDamageable
{
    void isHit(bool hit);

    void hitDamage(float damageAmount);
}
