/// <summary>
/// Chip kinds start at 1, so 0 is undefined.
/// </summary>
public enum TypeChip
{
    Body = 1,

    Weapon = 2,

    Specific = 3,
}
