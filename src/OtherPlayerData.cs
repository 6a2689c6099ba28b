/*
 * Plain holder of a remote player's ids, nickname and controller, copied by PlayerModel's
 * constructor.
 */
using UnityEngine;

public class OtherPlayerData{

    public string fbId;
    public string nickName;
    public string userId;
    public PlayerControllerNetwork player;
}
