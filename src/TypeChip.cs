/// <summary>
/// Chip kinds start at 1, so 0 is undefined.
/// </summary>
public enum TypeChip
{
    Body = 1,

    Weapon = 2,

    Specific = 3,

    // The chip lists and the player detail name the same kinds as ArmorChip/WeaponChip/SpecialChip
    // and PLUGIN/WEAPON/SPECIAL.
    ArmorChip = Body, WeaponChip = Weapon, SpecialChip = Specific,
    PLUGIN = Body, WEAPON = Weapon, SPECIAL = Specific,
}
