/*
 * Item settings: id, HP restore and armor guard as shorts, a byte amount, and float highDamage and
 * duration.
 */
using UnityEngine;

public struct ItemProperties
{
    public short id;

    public short hpRestore;

    public short armorGuard;

    public float highDamage;

    public byte amount;

    public float duration;
}
