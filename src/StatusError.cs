/// <summary>
/// Failure codes of the custom room commands (start, change team, change map); 0 is success.
/// </summary>
public enum StatusError
{
    NOT_OK = 1,

    NOT_ENOUGH_PLAYER = 2,

    PLZ_WAIT_FOR_USER = 3,

    USER_HAS_SIT = 4,
}
