/// <summary>
/// Gun is 0, Bomb is 1, and Null is -1.
/// </summary>
public enum WeaponType
{
    Gun = 0,

    Bomb,

    Null = -1
};
