/// <summary>
/// Loot box kinds; TUTORIAL is -1, and LEVEL_UP is 0 and also the default.
/// </summary>
public enum LootBoxType
{
    TUTORIAL = -1,

    LEVEL_UP = 0,

    COMMON = 1,

    RARE = 2,

    FREE = 3
};
