/// <summary>
/// Effect identifiers start at 1, so the default value 0 matches no named effect.
/// </summary>
public enum Effects
{
    StunTesla = 1,

    Flamethrower = 2,

    LastBreath = 3,

    SpiderLord = 4,

    NapalmBurning = 5,

    SpiderBurning = 6,

    Guilty = 7,

    Disable = 8,

    NapalmBomb = 9,

    RepairSkill = 10,

    Invisible = 11,

    JammingSkill = 12,

    ShieldSkill = 13,

    NitroSkill = 14,
}
