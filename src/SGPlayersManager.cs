/*
 * Keeps the local player's SmartFox user and game model, the networked players keyed by a uint ID,
 * and the data kept across a reconnect. CreatePlayerMe sets the local player, and ClearPlayerMe
 * tears it down together with the player table.
 */
using Sfs2X.Entities;
using System.Collections.Generic;
using UnityEngine;

public class SGPlayersManager : Singleton<SGPlayersManager>
{
    private User userMe;
    private PlayerMeModel playerMe;

    public UnetDefineData.SyncListWeaponsItem[] syncListWeaponItems;
    public UnetDefineData.SkillDataReconnect skillDataReconnect;


    public Dictionary<uint, PlayerModel> unetPlayers = new Dictionary<uint, PlayerModel>();

    public PlayerReconnectData syncDataReconnect = new PlayerReconnectData();

    public User sfsUserMe
    {
        get { return userMe; }
    }

    public PlayerMeModel PlayerMe
    {
        get { return playerMe; }
    }

    public void CreatePlayerMe(User user, string userID, string nickname, string fbId, string googleId, uint unetId)
    {
        // Any existing playerMe is replaced without ClearAllData. Call ClearPlayerMe first if the
        // old player's data must be released.
        playerMe = new PlayerMeModel(userID, nickname, fbId, googleId, unetId, 0, null);
        userMe = user;
    }

    public void ClearPlayerMe()
    {
        // unetPlayers is cleared only when a local player exists. With no local player, the table
        // is left as it is.
        if (playerMe != null)
        {
            playerMe.ClearAllData();
            unetPlayers.Clear();
            playerMe = null;
            userMe = null;
        }
    }

    public void ClearReconnectUserData()
    {
        // Each field is replaced with a new empty object or a zero-length array rather than null,
        // so readers can use them without null checks.
        syncDataReconnect = new PlayerReconnectData();
        syncListWeaponItems = new UnetDefineData.SyncListWeaponsItem[0];
        skillDataReconnect = new UnetDefineData.SkillDataReconnect();
    }
}
