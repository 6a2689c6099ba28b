/// <summary>
/// Exposes impact power as a ushort, with a float radius and a float upward modifier.
/// </summary>
public interface IForceImpact
{
    ushort powerImpact { get; set; }

    float radiusImpact { get; set; }

    float upwardsModifier { get; set; }
}
