/*
 * Room-creation dialog: the player picks a game mode and a map, can mark the room private, and
 * sends a "createCustomRoom" extension request with the chosen car and support skill.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class CreateRoomUI : MonoBehaviour
{
	/// <summary>
	/// Used as the map ID sent to the server and passed to GetMapByID.
	/// </summary>
	int curSelectedIndexMap;
	int curSelectedMode;
	public Text lbMapName;
	public Text lbMode;
	public Image imgMap;
	public GameObject gameModes;
	public Toggle togglePrivate;

	[HideInInspector]
	public bool onCreatingRoom = false;

	void OnEnable()
	{
		togglePrivate.isOn = false;
		// Random.Range with ints excludes the upper bound, so the mode is 0, 1 or 2; the map value
		// is a step added to the current index, not an absolute index.
		OnClickedSelectMode(UnityEngine.Random.Range(0, 3));
		OnClickedSelectMap(UnityEngine.Random.Range(0, 3));
	}

	public void OnClickedSelectMap(int step)
	{
		curSelectedIndexMap += step;
		// Wraps one step past either end; with 3 maps, index 3 becomes 0 and -1 becomes 2.
		if (curSelectedIndexMap >= SGConfigManager.configMaps.Records.Count)
		{
			curSelectedIndexMap = 0;
		}
		else if (curSelectedIndexMap < 0)
		{
			curSelectedIndexMap = SGConfigManager.configMaps.Records.Count - 1;
		}

		ConfigMapRecord configMap = SGConfigManager.configMaps.GetMapByID(curSelectedIndexMap);
		if (configMap != null)
		{
			imgMap.sprite = SpriteRepository.GetMapSprite(configMap.iconName);
			lbMapName.text = configMap.titleName;
		}
	}

	public void OnClickedCreateRoom()
	{
		if (onCreatingRoom)
		{
			return;
		}

		ISFSObject sendData = new SFSObject();
		sendData.PutInt("TypeRoom", curSelectedMode);
		sendData.PutInt("MapId", curSelectedIndexMap);
		sendData.PutInt("car_chosen", CarListComp.selectedIdxCar);
		sendData.PutInt("support_skill", SkillListComp.idSkillChosen);

		if (togglePrivate.isOn && OverloadSFS.Instance.SFS != null)
		{
			// A private room's password is the creator's own user ID as text.
			sendData.PutUtfString("Pass", OverloadSFS.Instance.SFS.MySelf.Id.ToString());
		}

		ExtensionRequest request = new ExtensionRequest("createCustomRoom", sendData);
		if (OverloadSFS.Instance.SFS != null)
		{
			onCreatingRoom = true;
			OverloadSFS.Instance.SFS.Send(request);
		}	
		else
		{
			OverloadSFS.Instance.ShowNetworkError(string.Empty);
		}			
	}

	public void OnClickedSelectMode(int mode)
	{
		// The previous mode's highlight image is turned off before the new one is turned on, so
		// mode must be a valid child index of gameModes.
		gameModes.transform.GetChild(curSelectedMode).GetComponent<Image>().enabled = false;

		curSelectedMode = mode;

		gameModes.transform.GetChild(curSelectedMode).GetComponent<Image>().enabled = true;
		if (mode == 0)
		{
			lbMode.text = "Deathmatch";
		}
		else if (mode == 1)
		{
			lbMode.text = "Team Deathmatch";
		}
		else if (mode == 2)
		{
			lbMode.text = "Capture The Point";
		}
	}

	public void OnClickedExit()
	{
		gameObject.SetActive(false);
	}
}
