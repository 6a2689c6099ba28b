/// <summary>
/// Weapon is 0, Support is 1 and Item is -1; Gun is another name for Weapon.
/// </summary>
public enum ItemType
{
    Weapon,
    Support,

    Item = -1,

    Gun = Weapon
};
