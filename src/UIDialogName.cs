/// <summary>
/// Dialog ids. The negative values are the two sample entries, None is 0 and the default, and the
/// named dialogs run from 1 to 15.
/// </summary>
public enum UIDialogName
{
    SampleFade = -2,

    Sample = -1,

    None = 0,

    ConfirmBuy = 1,

    ExpUI = 2,

    ChatLobbyUI = 3,

    DailyQuestUI = 4,

    MailboxUI = 5,

    PopupMailContent = 6,

    InviteUI = 7,

    PopupGiftContent = 8,

    PlayerProfile = 9,

    OtherPlayerProfile = 10,

    PopupUserActions = 11,

    NewsUIDialog = 12,

    StaminaDialog = 13,

    ListServerDialog = 14,

    BuySkillUI = 15,
}
