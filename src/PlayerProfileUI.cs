using System.Collections.Generic;
using UnityEngine.UI;
using RALNEREX.SFS2X.Network;

/// <summary>
/// The player's own profile dialog. It has the same layout as the profile of another player, so it
/// reuses OtherPlayeProfileUI and fills it from the player's own model instead of a response.
/// Its own Awake keeps OtherPlayeProfileUI.Instance for the other player's dialog.
/// </summary>
public class PlayerProfileUI : OtherPlayeProfileUI
{
    public new static PlayerProfileUI Instance;
    public InputField inputNickname;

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

    /// <summary>
    /// The server takes the change's gems and answers the gems left and the nickname, which the
    /// garage and this dialog show (the gem label follows the player's gems).
    /// </summary>
    public void OnClickedChangeName()
    {
        string refusal = SGConfigManager.configBadNickname.CheckNickname(inputNickname.text);
        if (refusal != null)
        {
            UIManager.ShowMessage(refusal, "Error");
            return;
        }
        OverloadSFS.Instance.Request<ChangeNameResponse>(new ChangeNameRequest(inputNickname.text), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.SUCCESS)
                {
                    PlayerMeModel playerMe = Singleton<SGPlayersManager>.Instance.PlayerMe;
                    playerMe.Nickname = res.userNickName;
                    playerMe.Property.Gem = res.userGem;
                    GarageSceneController.Instance.lbPlayerName.text = res.userNickName;
                    Text_Username.text = res.userNickName;
                }
                else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
                {
                    UIManager.ShowMessage("Not Enough Gem", "Error");
                }
            }
        });
    }
}
