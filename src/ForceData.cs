/*
 * Carries impact power, radius and upward modifier, plus the id of the force's owner.
 */
using UnityEngine;

public struct ForceData
{
    public float powerImpact;

    public float radiusImpact;

    public float upwardsModifier;

    public uint ownerId;
}
