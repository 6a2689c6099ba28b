/// <summary>
/// Chip rarity as in the rarity column of the chip tables: common 1, rare 2, epic 3.
/// </summary>
public enum ChipRarity
{
    chipCommon = 1,

    chipRare = 2,

    chipEpic = 3,
}
