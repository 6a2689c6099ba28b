/// <summary>
/// Purchase kinds run from 0 to 6; BuyGem is another name for Gem.
/// </summary>
public enum TypeBuy
{
    Gem = 0,

    Coin =1,

    BoostExp =2,

    BoostCoin =3,

    Package = 4,

    Membership = 5,

    RentCarPackage = 6,

    BuyGem = Gem
}
