/// <summary>
/// Two values, GEM (1) and CRAFT (2); the default 0 names neither.
/// </summary>
public enum ValueBuySKinType
{
    GEM = 1,

    CRAFT = 2,
}
