using System.Collections.Generic;

/// <summary>
/// The player's own profile dialog. It has the same layout as the profile of another player, so it
/// reuses OtherPlayeProfileUI and fills it from the player's own model instead of a response.
/// Its own Awake keeps OtherPlayeProfileUI.Instance for the other player's dialog.
/// </summary>
public class PlayerProfileUI : OtherPlayeProfileUI
{
    public new static PlayerProfileUI Instance;

    private void Awake()
    {
        Instance = this;
        if (DictAvatar == null)
        {
            DictAvatar = new Dictionary<string, UnityEngine.Texture>();
        }
    }

    public void SetPlayerInfo()
    {
        PlayerMeModel playerMe = Singleton<SGPlayersManager>.Instance.PlayerMe;
        SetPlayerInfo(playerMe.FbId, playerMe.Nickname, playerMe.Property.Level, playerMe.Property.Exp);
    }

    public void ShowMostCharacterPlayed()
    {
        ShowMostCharacterPlayed(Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarIDMostPlayed);
    }
}
