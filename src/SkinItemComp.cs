/*
 * One selectable skin entry in a car's skin list; SkinListComp fills its fields and gives every
 * entry the same configSkins list. A click moves the highlight from the entry whose idxSkin equals
 * the static SkinListComp.selectedIdxSkin to this one, saves the choice for the current car in
 * CarListComp, updates the unlock or shop buttons, then textures the car model. Owned skin IDs are
 * re-read from the local player's ListCarSkins before the model is loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinItemComp : MonoBehaviour
{
	public InfoUIController refInfoUI;
	public PrepareBattleUI prepareBattleUI;
	public GameObject glow;
	public GameObject selectBorder;
	public Image skinIcon;
	public Text lbSkinName;

	public Image imgLock;

	[HideInInspector]
	public GameObject carModel;
	[HideInInspector]
	public int idxSkin;

	[HideInInspector]
	public int groupSkinID;

	[HideInInspector]
	public List<ConfigSkinRecord> configSkins;

	[HideInInspector]
	public bool isLoaded;

	[HideInInspector]
	public int skinIdInConfig;

	/// <summary>
	/// Attribute text filled in by SkinListComp and copied to the info panel by LoadSkinCarModel.
	/// </summary>
	public string skinProsString;

	private List<int> tempListOwnedSkin = new List<int>();

	public void OnItemClick()
	{
		// Clicking the entry that is already selected does nothing, so nothing is saved or
		// reloaded.
		if (SkinListComp.selectedIdxSkin == idxSkin)
		{
			return;
		}

		if (!ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode)
		{
			ParseOwnedSkinID(groupSkinID);
		}

		// Finds the sibling holding the previous selection and returns it to the dimmed 0.8-scale
		// look, stopping at the first match.
		for (int i = 0; i < transform.parent.childCount; i++)
		{
			GameObject gameObject = transform.parent.GetChild(i).gameObject;
			if (gameObject.GetComponent<SkinItemComp>() != null)
			{
				SkinItemComp component = gameObject.GetComponent<SkinItemComp>();
				if (component.idxSkin == SkinListComp.selectedIdxSkin)
				{
					component.selectBorder.SetActive(value: false);
					component.skinIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
					component.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
					break;
				}
			}
		}

		// Set only after the scan, because the scan looks for the old value.
		SkinListComp.selectedIdxSkin = idxSkin;
		CarListComp.listSkin[CarListComp.selectedIdxCar] = idxSkin;
		CarListComp.SaveSkin();

		selectBorder.SetActive(value: true);
		skinIcon.color = Color.white;
		base.transform.localScale = Vector3.one;
		OnShowUnlockMenu(imgLock);
		LoadSkinCarModel(idxSkin);
	}

	public void OnShowUnlockMenu(Image _imgLock)
	{
		if (ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode)
		{
			return;
		}
		refInfoUI.ShowUnlockMenu(isActive: false);
		refInfoUI.objBtnToShopPackage.SetActive(value: false);
		// Sellable skins get the unlock menu only while still locked and while the battle
		// preparation panel is hidden; other skins show the shop package button unless the player
		// already owns the ID.
		if (configSkins[idxSkin].isSell)
		{
			if (_imgLock.gameObject.activeSelf && !prepareBattleUI.gameObject.activeSelf && !ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode)
			{
				refInfoUI.ShowUnlockMenu(isActive: true);
				skinIdInConfig = configSkins[idxSkin].id;
			}
			else
			{
				refInfoUI.ShowUnlockMenu(isActive: false);
			}
		}
		else
		{
			refInfoUI.objBtnToShopPackage.SetActive(value: true);
			if (Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins.ContainsKey(CarListComp.selectedIdxCar) && Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins[CarListComp.selectedIdxCar].Contains(configSkins[idxSkin].id.ToString()))
			{
				refInfoUI.objBtnToShopPackage.SetActive(value: false);
			}
		}
	}

	public void LoadSkinCarModel(int index)
	{
		ParseOwnedSkinID(groupSkinID);
		if (!ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode)
		{
			refInfoUI.craftSkinIcon.gameObject.SetActive(value: true);
			// The battle skin index follows the shown skin only if it is owned; otherwise it falls
			// back to 0, as it always does offline.
			if (tempListOwnedSkin.Contains(configSkins[index].id))
			{
				prepareBattleUI.selectedSkinIndex = index;
			}
			else
			{
				prepareBattleUI.selectedSkinIndex = 0;
			}
		}
		else
		{
			prepareBattleUI.selectedSkinIndex = 0;
		}
		Texture skinTexture = SpriteRepository.GetSkinTexture(configSkins[index].skinBody);
		// Without a texture the method returns before any label or the battle panel is updated.
		if (skinTexture == null)
		{
			return;
		}
		Transform transform = carModel.transform.FindChild("Mesh");
		if (transform != null)
		{
			for (int i = 0; i < transform.transform.childCount; i++)
			{
				GameObject gameObject = transform.transform.GetChild(i).gameObject;
				// Only direct children of Mesh whose names contain these case-sensitive parts are
				// retextured; reading material gives each renderer its own material instance.
				if (gameObject.name.Contains("Wheel") || gameObject.name.Contains("body") || gameObject.name.Contains("gun_skin"))
				{
					MeshRenderer component = gameObject.GetComponent<MeshRenderer>();
					component.material.SetTexture("_MainTex", skinTexture);

				}
			}
		}

		refInfoUI.lbCarSkinPros.text = skinProsString;
		refInfoUI.lbCarName.text = configSkins[index].skinName;
		refInfoUI.lbCarSkinName.text = configSkins[index].skinName;
		refInfoUI.lbCarSkinName.color = refInfoUI.lbCarSkinNameColor[configSkins[index].type];
		prepareBattleUI.LoadSkin(groupSkinID);
	}

	private void ParseOwnedSkinID(int _groupID)
	{
		// Builds the owned list from the group's semicolon-separated ID string, e.g. "3;7;" gives
		// 3 and 7; blank parts are skipped.
		tempListOwnedSkin = new List<int>();
		tempListOwnedSkin.Clear();
		if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins != null)
		{
			foreach (KeyValuePair<int, string> listCarSkin in Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins)
			{
				if (listCarSkin.Key == _groupID)
				{
					string[] array = listCarSkin.Value.Split(';');
					for (int i = 0; i < array.Length; i++)
					{
						if (!(array[i].Trim() == string.Empty))
						{
							tempListOwnedSkin.Add(int.Parse(array[i]));
						}
					}
				}
			}
		}
	}
}
