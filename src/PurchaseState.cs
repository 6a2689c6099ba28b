/// <summary>
/// Two purchase states; InComplete is the default value, 0.
/// </summary>
public enum PurchaseState
{
    InComplete,

    Completed
}
