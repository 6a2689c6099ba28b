/// <summary>
/// Errors met while joining the battle over UNet; shown to the player by name.
/// </summary>
public enum SGUNETErrorCode
{
    JOIN_WRONG_GAME_ROOM = 1,
}
