/// <summary>
/// Box kinds run from 0 to 2; System is another name for Message.
/// </summary>
public enum TypeBox
{
    Message = 0,

    Gift = 1,

    MembershipReward = 2,

    System = Message,
}
