/*
 * One row in the custom room list. Clicking records its roomId in ListCustomRoomUI; a visible lock
 * icon opens the password input instead of joining, otherwise a joinCustomRoom extension request
 * with the room id, chosen car and support skill is sent, or a network error shown when no
 * connection exists.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

public class CustomRoomItem : MonoBehaviour
{
    public int roomId;
    public Text lbHostId;
    public Text lbRoomTitle;
    public Text lbPlayers;
    public Image imgMap;
    public GameObject modeParentObj;
    public GameObject lockIcon;
    public GameObject inputPassEnterRoomUI;

    public void OnClickedItem()
    {
        ListCustomRoomUI.roomIdSelected = roomId;
        // The lock icon's active state is what marks the room as password protected here.
        if (lockIcon.activeSelf)
        {
            ListCustomRoomUI.roomPassProtected = true;
            inputPassEnterRoomUI.SetActive(true);
        }
        else
        {
            ListCustomRoomUI.roomPassProtected = false;
            var data = new SFSObject();
            data.PutInt("RoomID", roomId);
            //Send selected skill here
            data.PutInt("car_chosen", CarListComp.selectedIdxCar);
            data.PutInt("support_skill", SkillListComp.idSkillChosen);
            var req = new ExtensionRequest("joinCustomRoom", data);
            if (OverloadSFS.Instance.SFS != null)
                OverloadSFS.Instance.SFS.Send(req);
            else
                OverloadSFS.Instance.ShowNetworkError(string.Empty);
        }
    }

    public void OnRemovedRoomHasStarted()
    {
        Destroy(gameObject);
    }
}
