namespace UnetDefineData
{
    /// <summary>
    /// Request type carried in field t of a BaseUnetCommand. JsonUtility writes it as its number.
    /// 0 is left for an untyped command (the default of t), so every request type is tagged.
    /// </summary>
    public enum UnetRequestType
    {
        CHANGE_SUPPORT_SKILL = 1,
        UPDATE_SYNC_BOT = 2
    }
}
