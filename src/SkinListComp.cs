/*
 * Builds and drives the garage skin list for one skin group: ShowSkinList reads the group's
 * configs for groupSkinID, reuses or creates SkinItemComp entries, marks locks and the current
 * selection, and slides the list into view. Arrow keys and the CameraOrbit next/previous event
 * step the selection cyclically through the entries. Unlocking by gems or craft shards checks the
 * local balance, asks for confirmation and sends a server request; on success the owned list,
 * balances and car model are refreshed. The static selectedIdxSkin is the selection shared with
 * every entry.
 */
using DG.Tweening;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum ValueBuySKinType
{
	GEM = 1,
	CRAFT = 2
}

public class SkinListComp : MonoBehaviour
{
	/// <summary>
	/// Index into configSkins of the selected skin; it also works as a list position, since
	/// ShowSkinList gives entry i the idxSkin i.
	/// </summary>
	public static int selectedIdxSkin;

	public static SkinListComp Instance;

	public GameObject content;

	public GameObject SkinItemPrefab;

	public PrepareBattleUI prepareBattleUI;

	public CarItemComp CarItem;

	public Transform PositionHideItem;

	public Transform PositionShowItem;

	[HideInInspector]
	public int groupSkinID;

	[HideInInspector]
	public List<ConfigSkinRecord> configSkins;

	/// <summary>
	/// Number of skins in the current group, used as the wrap-around modulus in MoveToNextSkin.
	/// </summary>
	private int currentIDSkinCount;

	[HideInInspector]
	public List<int> listOwnedSkin = new List<int>();

	/// <summary>
	/// Entry pool kept across groups; entries past the current group's count are hidden, not
	/// destroyed.
	/// </summary>
	private List<SkinItemComp> listSkinItem = new List<SkinItemComp>();

	public List<SkinItemComp> GetListSkin => listSkinItem;

	private void Awake()
	{
		Instance = GetComponent<SkinListComp>();
	}

	private void Start()
	{
		// Removing before adding keeps one subscription even if this handler was already attached,
		// because delegates compare equal by target and method.
		CameraOrbit.OnNextItem = (Action<bool>)Delegate.Remove(CameraOrbit.OnNextItem, new Action<bool>(OnNextItem));
		CameraOrbit.OnNextItem = (Action<bool>)Delegate.Combine(CameraOrbit.OnNextItem, new Action<bool>(OnNextItem));
	}

	private void OnDestroy()
	{
		// Detaches from the static event so a destroyed list gets no further calls.
		CameraOrbit.OnNextItem = (Action<bool>)Delegate.Remove(CameraOrbit.OnNextItem, new Action<bool>(OnNextItem));
	}

	private void Update()
	{
		// Down arrow steps to the next skin, up arrow to the previous.
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			MoveToNextSkin(1);
		}
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			MoveToNextSkin(-1);
		}
	}

	public void OnNextItem(bool isNext)
	{
		MoveToNextSkin((!isNext) ? (-1) : 1);
	}

	public void MoveToNextSkin(int index)
	{
		if (CarListComp.isShowSkin)
		{
			// A selection not found among the entries gives -1, and then nothing moves.
			int skinIndexByID = GetSkinIndexByID(selectedIdxSkin);
			if (skinIndexByID >= 0)
			{
				// Adding the count before the modulus keeps the result non-negative: with 5 skins
				// at position 0 and step -1, (0 + 5 - 1) % 5 = 4, wrapping to the last skin.
				skinIndexByID += currentIDSkinCount + index;
				skinIndexByID %= currentIDSkinCount;
				// Reuses the click path, so the choice is saved and the model retextured.
				listSkinItem[skinIndexByID].OnItemClick();
			}
		}
	}

	public int GetSkinIndexByID(int skinId)
	{
		for (int i = 0; i < listSkinItem.Count; i++)
		{
			if (listSkinItem[i].idxSkin == skinId)
			{
				return i;
			}
		}
		return -1;
	}

	public void ShowSkinList()
	{
		if (!ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode)
		{
			ParseOwnedSkinID(groupSkinID);
		}
		gameObject.SetActive(value: true);
		SGConfigManager.configSkin.RebuildSkinGroupID();
		// The previous group's list is emptied before being replaced; hidden pooled entries still
		// reference it.
		if (configSkins != null)
		{
			configSkins.Clear();
		}
		configSkins = SGConfigManager.configSkin.GetSkinsByGroup(groupSkinID);
		currentIDSkinCount = configSkins.Count;
		for (int i = 0; i < configSkins.Count; i++)
		{
			GameObject val;
			// True when the pool has no entry at this position, so a new one is created and added
			// to the pool at the end of the iteration.
			bool num = listSkinItem.Count == 0 || i >= listSkinItem.Count;
			if (num)
			{
				val = SGGameObjectUtils.LoadGameObject(content.transform, SkinItemPrefab);
			}
			else
			{
				val = listSkinItem[i].gameObject;
			}
			SkinItemComp component = val.GetComponent<SkinItemComp>();
			component.idxSkin = i;
			component.lbSkinName.text = configSkins[i].skinName;
			component.lbSkinName.color = component.refInfoUI.lbCarSkinNameColor[configSkins[i].type];
			component.skinProsString = string.Empty;
			// The attribute's pros text is a format string with the skin value as {0}; without a
			// positive value the string stays empty.
			if (configSkins[i].value > 0)
			{
				ConfigSkinAttributeRecord skinByID = SGConfigManager.configSkinAttribute.GetSkinByID(configSkins[i].idAttribute);
				component.skinProsString = string.Format(skinByID.pros, configSkins[i].value);
			}
			component.groupSkinID = groupSkinID;
			component.configSkins = configSkins;
			component.skinIcon.sprite = SpriteRepository.GetSkinIconSprite(configSkins[i].skinIcon);
			component.imgLock.gameObject.SetActive(value: false);
			component.selectBorder.gameObject.SetActive(value: true);
			// Entry 0 is never locked; other entries are locked online when their config ID is not
			// in the owned list, and none are locked offline.
			if (!listOwnedSkin.Contains(configSkins[i].id) && i != 0 && !ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode)
			{
				component.imgLock.gameObject.SetActive(value: true);
			}
			// Only the selected entry is full size and white and refreshes the unlock menu; the
			// rest are grayed at 0.8 scale.
			if (i != selectedIdxSkin)
			{
				component.skinIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
				component.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			}
			else
			{
				component.transform.localScale = Vector3.one;
				component.skinIcon.color = new Color(1f, 1f, 1f);
				component.selectBorder.SetActive(value: true);
				component.OnShowUnlockMenu(component.imgLock);
			}
			if (num)
			{
				listSkinItem.Add(component);
			}
		}
		for (int j = 0; j < listSkinItem.Count; j++)
		{
			// Pooled entries beyond this group's skin count are hidden.
			listSkinItem[j].gameObject.SetActive((j < configSkins.Count) ? true : false);
		}
		content.GetComponent<GridLayoutGroup>().enabled = true;
		ShowSkinItems();
	}

	public void ClearList()
	{
		for (int i = 0; i < listSkinItem.Count; i++)
		{
			UnityEngine.Object.Destroy(listSkinItem[i].gameObject);
		}
		listSkinItem.Clear();
	}

	public void SetCarModel(GameObject model)
	{
		// Hands the new model to every entry but retextures it only with the selected skin.
		for (int i = 0; i < listSkinItem.Count; i++)
		{
			listSkinItem[i].carModel = model;
			if (i == selectedIdxSkin)
			{
				listSkinItem[i].LoadSkinCarModel(i);
			}
		}
	}

	public void HideSkinItems()
	{
		// Only x and z of the hide point are used; the content keeps its current height.
		Vector3 position = PositionHideItem.position;
		for (int i = 0; i < listSkinItem.Count; i++)
		{
			// An entry without a Button throws here; the exception is logged and the loop carries
			// on.
			try
			{
				listSkinItem[i].GetComponent<Button>().interactable = false;
			}
			catch (Exception ex)
			{
				Debug.Log(ex.StackTrace);
			}
		}
		position.y = content.transform.position.y;
		CarListComp.isShowSkin = false;
		iTween.MoveTo(content, iTween.Hash("position", position, "easetype", iTween.EaseType.linear, "time", 0.25f));
		// The list object is deactivated right after the 0.25 second linear move is started.
		gameObject.SetActive(value: false);
	}

	public void ShowSkinItems()
	{
		// Mirrors HideSkinItems, re-enabling the buttons and sliding the content toward the show
		// point at its current height.
		Vector3 position = PositionShowItem.position;
		for (int i = 0; i < listSkinItem.Count; i++)
		{
			try
			{
				listSkinItem[i].GetComponent<Button>().interactable = true;
			}
			catch (Exception ex)
			{
				Debug.Log(ex.StackTrace);
			}
		}
		position.y = content.transform.position.y;
		CarListComp.isShowSkin = false;
		iTween.MoveTo(content, iTween.Hash("position", position, "easetype", iTween.EaseType.linear, "time", 0.25f));
	}

	public void ParseOwnedSkinID(int _groupID)
	{
		// Same parsing as in SkinItemComp, but into the public listOwnedSkin that ShowSkinList
		// uses for locks; int.Parse runs on each non-blank part.
		listOwnedSkin = new List<int>();
		listOwnedSkin.Clear();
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
							listOwnedSkin.Add(int.Parse(array[i]));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The unlock request sends a copy of listOwnedSkin with the ID added; the ID joins
	/// listOwnedSkin itself only when the server confirms the unlock.
	/// </summary>
	public void OnUnlockSkinByGem()
	{
		// 1 matches ValueBuySKinType.GEM and is sent as the value type.
		int valueType = 1;
		int id = configSkins[selectedIdxSkin].id;
		int costGem = configSkins[selectedIdxSkin].costGem;
		List<int> requestSkins = new List<int>(listOwnedSkin);
		if (!requestSkins.Contains(id))
		{
			requestSkins.Add(id);
		}
		// The gem balance is checked locally first; when short, the player is offered the gem shop
		// instead of a request.
		if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < costGem)
		{
			string no = "Not Enough Gem! Do you want to buy more?";
			string title = string.Empty;
			MessageBox.Buttons buttons = MessageBox.Buttons.YesNo;
			MessageBox.Callback callback = delegate (MessageBox.DialogResult call)
			{
				if (call == MessageBox.DialogResult.Yes)
				{
					UserInfoController.Instance.OnClickedActionButton("ToggleGem");
				}
				return true;
			};
			UIManager.ShowMessage(no, title, buttons, callback);
		}
		else
		{
			UIManager.ShowMessage("Do you want to unlock this skin for " + costGem + " Gems?", "Confirm", MessageBox.Buttons.YesNo, delegate (MessageBox.DialogResult call)
			{
				if (call == MessageBox.DialogResult.Yes)
				{
					// The amount is read again from configSkins when the player confirms.
					OnUnlockSkinRequest(groupSkinID, requestSkins, id, valueType, configSkins[selectedIdxSkin].costGem);
				}
				return true;
			});
		}
	}

	public void OnUnlockSkinByCraftSkin()
	{
		// 2 matches ValueBuySKinType.CRAFT.
		int valueType = 2;
		int id = configSkins[selectedIdxSkin].id;
		int costCraft = configSkins[selectedIdxSkin].costCraft;
		List<int> requestSkins = new List<int>(listOwnedSkin);
		if (!requestSkins.Contains(id))
		{
			requestSkins.Add(id);
		}
		// With too few shards the player is offered the missing ones for gems instead of the
		// unlock.
		if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CraftSkin < costCraft)
		{
			PurchaseCraftSkinDirectly(costCraft);
		}
		else
		{
			UIManager.ShowMessage("Do you want to unlock this skin for " + costCraft + " " + SGLocalizationManager.GetString("unit_Skin") + "s?", "Confirm", MessageBox.Buttons.YesNo, delegate (MessageBox.DialogResult call)
			{
				if (call == MessageBox.DialogResult.Yes)
				{
					OnUnlockSkinRequest(groupSkinID, requestSkins, id, valueType, configSkins[selectedIdxSkin].costCraft);
				}
				return true;
			});
		}
	}

	public void OnButtonToShopPackage()
	{
		UserInfoController.Instance.OnClickedActionButton("TogglePackage");
	}

	public int GetValueAmountBuySkin(ValueBuySKinType _type)
	{
		// Any type other than CRAFT gives the gem cost.
		if (_type != ValueBuySKinType.CRAFT)
		{
			return configSkins[selectedIdxSkin].costGem;
		}
		return configSkins[selectedIdxSkin].costCraft;
	}

	private void OnUnlockSkinRequest(int _groupID, List<int> _listCarSkinID, int _skinID, int _valueType, int _valueAmount)
	{
		Action<UnlockSKinReponse, SGSFRequestUnit.State, SGSFRequestUnit> OnComplete = delegate (UnlockSKinReponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit)
		{
			// Only completed requests are handled; on success balances and the group's owned-skin
			// string are replaced with the server's values.
			if (state == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.SUCCESS)
				{
					listSkinItem[selectedIdxSkin].refInfoUI.ShowUnlockMenu(isActive: false);
					listSkinItem[selectedIdxSkin].imgLock.gameObject.SetActive(value: false);
					ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.lbScraftSkin.text = res.userCraftSkin.ToString();
					ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.lbGem.text = res.userGem.ToString();
					Singleton<SGPlayersManager>.Instance.PlayerMe.ListCarSkins[_groupID] = res.strSkinID;
					// The ID joins listOwnedSkin only while that list still belongs to the
					// unlocked group.
					if (_groupID == groupSkinID && !listOwnedSkin.Contains(_skinID))
					{
						listOwnedSkin.Add(_skinID);
					}
					// Reloading re-reads ownership from the updated ListCarSkins, so the battle
					// skin index can now take this skin.
					listSkinItem[selectedIdxSkin].LoadSkinCarModel(selectedIdxSkin);
					List<ConfigSkinRecord> skinsByGroup = SGConfigManager.configSkin.GetSkinsByGroup(_groupID);
					// Looks up the skin name for the analytics event; nothing is logged if the ID
					// is not in the group.
					for (int i = 0; i < skinsByGroup.Count; i++)
					{
						if (skinsByGroup[i].id == _skinID)
						{
							OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.UNLOCK_SKIN.ToString(), OverloadAnalytics.Param.SKIN_UNLOCKED.SKIN_ID.ToString(), skinsByGroup[i].skinName);
							break;
						}
					}
					UIManager.ShowMessage("Skin Unlocked !", "Confirm");
				}
				else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_GEM)
				{
					UIManager.ShowMessage("Not Enough Gem", "Confirm");
				}
				else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_CRAFT)
				{
					UIManager.ShowMessage("Not Enough " + SGLocalizationManager.GetString("unit_Skin"), "Confirm");
				}
			}
		};
		OverloadSFS.Instance.Request(new UnlockSkinRequest(_groupID, _listCarSkinID, _skinID, _valueType, _valueAmount), OnComplete, null, 15);
	}

	private int GetValueTypeBuySkin(ValueBuySKinType type)
	{
		// Maps the enum to the same 1 and 2 its members hold.
		if (type != ValueBuySKinType.CRAFT)
		{
			return 1;
		}
		return 2;
	}

	private void PurchaseCraftSkinDirectly(int _totalCraftSkinRequired)
	{
		// Price record 1 sets gems per batch of shards; e.g. 50 shards needed, 30 owned, gemCost
		// 10, skinShard 3 gives 20 missing and ceil(20 × 10 / 3) = 67 gems.
		ConfigPurchaseDirectlyRecord purchaseDirectlyPrice = SGConfigManager.configPurchaseDirectly.GetPurchaseDirectlyPrice(1);
		int craftSkinNeeded = _totalCraftSkinRequired - Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CraftSkin;
		float gemCost = purchaseDirectlyPrice.gemCost;
		float skinShard = purchaseDirectlyPrice.skinShard;
		int totalGemCost = Mathf.CeilToInt((float)craftSkinNeeded * gemCost / skinShard);
		UIManager.ShowMessage("Not Enough " + SGLocalizationManager.GetString("unit_Skin") + "!Buy " + craftSkinNeeded + " " + SGLocalizationManager.GetString("unit_Skin") + " with " + totalGemCost + " Gems?", string.Empty, MessageBox.Buttons.YesNo, delegate (MessageBox.DialogResult callback)
		{
			if (callback == MessageBox.DialogResult.Yes)
			{
				// The gem balance is checked at confirm time; if short, the gem shop opens
				// instead.
				if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem < totalGemCost)
				{
					UserInfoController.Instance.OnClickedActionButton("ToggleGem");
				}
				else
				{
					// Buys only shards, with coin and scrap amounts of zero.
					PurchaseDirectlyRequest(0, 0, craftSkinNeeded);
				}
			}
			return true;
		});
	}

	private void PurchaseDirectlyRequest(int coinNeeded, int scrapNeeded, int skinShardNeeded)
	{
		OverloadSFS.Instance.Request(new PurchaseDirectlyRequest(coinNeeded, scrapNeeded, skinShardNeeded), (Action<PurchaseDirectlyResponse, SGSFRequestUnit.State, SGSFRequestUnit>)delegate (PurchaseDirectlyResponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit)
		{
			if (state == SGSFRequestUnit.State.Completed && res.ErrorCode == SGSFErrorCode.SUCCESS)
			{
			}
		}, null, 15);
	}
}
