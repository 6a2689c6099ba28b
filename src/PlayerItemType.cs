/// <summary>
/// Item slots of the battle HUD in name order: the gun item slots come first, the grenade slot is
/// the third.
/// </summary>
public enum PlayerItemType
{
    Grenade = 2,
}
