/// <summary>
/// Two quest states; InComplete is the default value, 0.
/// </summary>
public enum DailyQuestStatus
{
    InComplete,

    Completed
}
