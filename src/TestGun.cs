/*
 * Debug harness that lets the player cycle through every BaseGun found under Prefabs/WeaponItem in
 * Resources, using Prev and Next buttons that wrap around. Each switch empties the player's item
 * and grenade slot UI and the gunner's gun and grenade lists, then adds the selected gun's prefab.
 * If no tagged Player exists at start, Update keeps looking and gives the current gun once one
 * appears.
 */
using UnityEngine;
using TMPro;

public class TestGun : MonoBehaviour
{
	private BaseGun[] allGuns;
	private GUIStyle lbStyle;

	private int idxGun;


	private PlayerController player;

	private void Awake()
	{
		// Loaded once; if nothing is found, OnGUI draws only a not-found label and no gun is ever
		// given.
		allGuns = Resources.LoadAll<BaseGun>("Prefabs/WeaponItem/");

		lbStyle = new GUIStyle();
		lbStyle.normal.textColor = Color.black;
		lbStyle.alignment = TextAnchor.MiddleCenter;
		idxGun = 0;

		var temp = GameObject.FindGameObjectWithTag("Player");
		if (temp != null)
		{
			player = temp.GetComponent<PlayerController>();
		}



	}

	private void Start()
	{
		// The player may not exist yet; Update retries the lookup and gives the gun when it
		// succeeds.
		if (player != null && allGuns.Length > 0)
		{
			player.AddGunItemPrefab(allGuns[idxGun].gunPrefab);
		}

	}

	private void Update()
	{
		if (player == null)
		{
			var temp = GameObject.FindGameObjectWithTag("Player");
			if (temp != null)
			{
				player = temp.GetComponent<PlayerController>();
				if (player != null && allGuns.Length > 0)
				{
					player.AddGunItemPrefab(allGuns[idxGun].gunPrefab);
				}
			}
		}
	}

	void OnGUI()
	{
		if (allGuns.Length <= 0)
		{
			GUI.Label(new Rect(70, 30, 70, 30), "Guns not found");
			return;
		}

		if (GUI.Button(new Rect(10, 10, 50, 50), "Prev"))
		{
			idxGun--;
			// Wraps backwards, e.g. with 5 guns, pressing Prev at index 0 gives index 4.
			if (idxGun < 0)
			{
				idxGun = allGuns.Length - 1;
			}

			// Clearing must come before adding, since ClearSlotItem also empties ListGuns and
			// would remove the gun just given.
			ClearSlotItem();

			if (player != null)
			{
				player.AddGunItemPrefab(allGuns[idxGun].gunPrefab);
			}

		}

		if (GUI.Button(new Rect(200, 10, 50, 50), "Next"))
		{
			idxGun++;
			if (idxGun >= allGuns.Length)
			{
				idxGun = 0;
			}

			ClearSlotItem();

			if (player != null)
			{
				player.AddGunItemPrefab(allGuns[idxGun].gunPrefab);
			}
		}
		// gunPrefab doubles as the label text and the value handed to AddGunItemPrefab.
		GUI.Label(new Rect(90, 20, 70, 30), allGuns[idxGun].gunPrefab, lbStyle);

	}

	private void ClearSlotItem()
	{
		if (player != null)
		{
			for (int i = 0; i < player.listSlotItemUI.Count; i++)
			{
				// A null sprite with zero alpha hides the slot image, and the amount_Extra child
				// text is emptied.
				player.listSlotItemUI[i].sprite = null;
				player.listSlotItemUI[i].color = new Color(1f, 1f, 1f, 0f);
				player.listSlotItemUI[i].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;
			}

			for (int i = 0; i < player.listSlotGrenadeUI.Count; i++)
			{
				player.listSlotGrenadeUI[i].sprite = null;
				player.listSlotGrenadeUI[i].color = new Color(1f, 1f, 1f, 0f);
				player.listSlotGrenadeUI[i].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;
			}


			player.carProps.gunner.ListGuns.Clear();
			player.carProps.gunner.ListGrenadeItem.Clear();
		}
	}
}
