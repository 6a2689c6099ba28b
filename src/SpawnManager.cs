/*
 * Runs the offline practice and tutorial scene. It sorts item prefabs from Resources into weapon
 * and support name lists, spawns pooled items at each child of the item container, and records
 * enemy spawn points. It then spawns the player and starts the enemy waves. Waves chain: when the
 * last enemy is destroyed, the next wave starts after the notify delay, and picked-up items
 * respawn at the same place after their timeSpawn. With no OverloadSFS instance, OnGUI shows a car
 * picker that spawns the player instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using PathologicalGames;

public class SpawnManager : ManualSingletonMono<SpawnManager>
{
	/// <summary>
	/// For tutorial
	/// </summary>
	public int carID = 0;
	public bool isTutorial = false;

	Transform[] listEnemySpawnPos;
	Transform[] listItemSpawnPos;
	[HideInInspector]
	public List<Transform> listItemTrans = new List<Transform>();
	[HideInInspector]
    public List<AIController> listEnemyInScene = new List<AIController>();

	GameObject[] listEnemyPrefab;

	Transform mainCamTrans;

	List<string> listItemsWeapon;
	List<string> listItemsSupport;

	public GameObject itemSpawnPosContainer;
	public GameObject enemySpawnPosContainer;
	GameObject waypointsContainer;

	public int wave = 1;
	public int numEnemyInWave = 5;
	public int timeNotifySpawn = 5;

	[HideInInspector]
	public PlayerController player;
	int curIdxPrefab;

	/// <summary>
	/// Static, so enemy ids keep counting across scenes. Each new enemy's gun id is taken from it.
	/// </summary>
	static uint increEnemyId = 1;

	int idSelectedCar = 0;

	bool isSpawnedPlayer = false;

	GUIStyle lbStyle;

	// Use this for initialization
	IEnumerator Start()
	{
		if (isTutorial)
		{
			CarListComp.selectedIdxCar = carID;
		}

		lbStyle = new GUIStyle();
		lbStyle.fontSize = 22;
		lbStyle.normal.textColor = Color.black;
		lbStyle.alignment = TextAnchor.MiddleCenter;

		ManualSingletonMono<PracticeUI>.instance.btnLeaderboard.SetActive(false);

		var allItem = Resources.LoadAll<BaseItem>("Prefabs/Items");

		if (allItem != null)
		{
			listItemsWeapon = new List<string>();
			listItemsSupport = new List<string>();

			for (int i = 0; i < allItem.Length; i++)
			{
				if (allItem[i].itemType == ItemType.Gun)
				{
					listItemsWeapon.Add(allItem[i].name);
				}
				else if (allItem[i].itemType == ItemType.Support)
				{
					listItemsSupport.Add(allItem[i].name);
				}
			}
		}

		mainCamTrans = Camera.main.transform;

		if (itemSpawnPosContainer != null)
		{
			listItemSpawnPos = new Transform[itemSpawnPosContainer.transform.childCount];

			for (int i = 0; i < itemSpawnPosContainer.transform.childCount; i++)
			{
				listItemSpawnPos[i] = itemSpawnPosContainer.transform.GetChild(i);

				//Spawn items on startup
				BaseItem _prefab = listItemSpawnPos[i].GetComponent<BaseItem>();
				// Spawn-point components point at themselves. DestroyItem later reads the prefab
				// name through SpawnPos.
				_prefab.SpawnPos = _prefab;
				string itemPref = _prefab.itemNamePrefab;

				// A random pick happens only when the slot has no fixed prefab name. Range's upper
				// bound is exclusive for ints, so any list index can be chosen.
				if (_prefab.isRandom == true)
				{
					if (itemPref == string.Empty && _prefab.itemType == ItemType.Gun)
					{
						itemPref = listItemsWeapon[UnityEngine.Random.Range(0, listItemsWeapon.Count)];
					}
					else if (itemPref == string.Empty && _prefab.itemType == ItemType.Support)
					{
						itemPref = listItemsSupport[UnityEngine.Random.Range(0, listItemsSupport.Count)];
					}
				}

				StartCoroutine(SpawnItem(itemPref, listItemSpawnPos[i].position, _prefab));
			}
		}
		else
		{
			Debug.LogError("MisSpawnEnemysing Item Spawn Pos Container!");
		}

		if (enemySpawnPosContainer != null)
		{
			listEnemySpawnPos = new Transform[enemySpawnPosContainer.transform.childCount];
			for (int i = 0; i < enemySpawnPosContainer.transform.childCount; i++)
			{
				listEnemySpawnPos[i] = enemySpawnPosContainer.transform.GetChild(i);
			}
		}
		else
		{
			Debug.LogError("Missing Enemy Spawn Pos Container!");
		}

		waypointsContainer = GameObject.FindGameObjectWithTag("WayPoint");

		if (waypointsContainer == null)
		{
			Debug.LogWarning("WayPoint not found!!!");
		}

		listEnemyPrefab = Resources.LoadAll<GameObject>("Prefabs/Offline/AI");

		if (OverloadSFS.Instance != null)
		{
			SpawnPlayer(isTutorial ? carID : CarListComp.selectedIdxCar);

			// Only this network branch waits 2 seconds before the first wave; the OnGUI path
			// starts the wave immediately.
			if (wave > 0)
			{
				yield return new WaitForSeconds(2f);
				StartCoroutine(SpawnEnemy());
			}

			// Sends Ping every 60 seconds, with the first call after 60 seconds, only when
			// connected at start.
			if (OverloadSFS.Instance.SFS.IsConnected)
				InvokeRepeating("Ping", 60, 60);
		}
	}

	// Update is called once per frame
	void Update()
	{
		for (int i = 0; i < listItemTrans.Count; i++)
		{
			// Turns each item so its forward axis points toward the camera's side and its up
			// matches the camera's up, keeping items facing the view.
			listItemTrans[i].LookAt(listItemTrans[i].position + mainCamTrans.rotation * Vector3.back, mainCamTrans.rotation * Vector3.up);
		}
	}

	void OnGUI()
	{
		if (OverloadSFS.Instance == null && !isSpawnedPlayer)
		{
			// The tutorial spawns its fixed car at once, with no picker.
			if (isTutorial)
			{
				SpawnPlayer(carID);
				return;
			}

			if (GUI.Button(new Rect(Screen.width / 2 - 50, 150, 100, 50), "Spawn Player"))
			{
				CarListComp.selectedIdxCar = idSelectedCar;
				SpawnPlayer(idSelectedCar);
				if (wave > 0)
				{
					StartCoroutine(SpawnEnemy());
				}
			}

			if (GUI.Button(new Rect(Screen.width / 2 - 150, 50, 50, 50), "Prev"))
			{
				// Wraps around the character records. Example: with 4 records, Prev from 0 goes to
				// 3, and Next from 3 goes back to 0.
				idSelectedCar--;
				if (idSelectedCar < 0)
					idSelectedCar = SGConfigManager.configCharacter.Records.Count - 1;
			}

			if (GUI.Button(new Rect(Screen.width / 2 + 100, 50, 50, 50), "Next"))
			{
				idSelectedCar++;
				if (idSelectedCar >= SGConfigManager.configCharacter.Records.Count)
					idSelectedCar = 0;
			}

			GUI.Label(new Rect(Screen.width / 2 - 50, 50, 100, 50), SGConfigManager.configCharacter.GetCharByID(idSelectedCar).carIcon, lbStyle);
		}
	}

	/// <summary>
	/// Also moves to the next enemy prefab and id. SpawnEnemy wraps curIdxPrefab only after this
	/// increment.
	/// </summary>
	public void AddEnemy(AIController ai_enemy)
	{
		listEnemyInScene.Add(ai_enemy);
		increEnemyId++;
		curIdxPrefab++;
	}

	public PlayerController SpawnPlayer(int _idCar)
	{
		if (isTutorial)
			PrepareBattleUI.skinId = 0;

		// Returns null and spawns nothing when the car id has no config. Position and rotation
		// come from the "Respawn"-tagged object when present.
		var configChar = SGConfigManager.configCharacter.GetCharByID(_idCar);
		if (configChar != null)
		{
			player = SGGameObjectUtils.LoadGameObject("Prefabs/Offline/Player/" + configChar.carPlayerPrefab).GetComponent<PlayerController>();
			player.carID = _idCar;
			player.tag = "Player";
			player.isTutorial = isTutorial;

			player.SetGunID(0);
			GameObject respawnPos = GameObject.FindGameObjectWithTag("Respawn");
			if (respawnPos != null)
			{
				player.transform.position = respawnPos.transform.position;
				player.transform.rotation = respawnPos.transform.rotation;
			}

			GameObject cameras = GameObject.Find("Cameras");
			// The cameras are retargeted to the player only when an object named "Cameras" exists.
			if (cameras != null)
			{
				Camera.main.GetComponent<SmoothFollow>().target = player.transform;
				Camera.main.transform.rotation = player.transform.rotation;
				if (Camera.main.GetComponent<CameraOrbit>() != null)
					Camera.main.GetComponent<CameraOrbit>().target = player.transform;

				GameObject camTarget = GameObject.FindGameObjectWithTag("CamTarget");
				if (camTarget != null)
				{
					camTarget.GetComponent<SmoothFollow>().target = player.transform;
					camTarget.transform.rotation = player.transform.rotation;
				}
			}

			isSpawnedPlayer = true;

			return player;
		}

		return null;
	}

	public void DestroyEnemy(AIController enemy)
	{
		listEnemyInScene.Remove(enemy);
		Destroy(enemy.gameObject);

		// Removing the last enemy starts the next wave, which shows its notice and then waits
		// timeNotifySpawn seconds.
		if (listEnemyInScene.Count <= 0)
		{
			StartCoroutine(SpawnEnemy());
		}
	}

	public IEnumerator SpawnEnemy()
	{
		if (wave <= 0)
			yield break;

		ManualSingletonMono<PracticeUI>.instance.NotifyWave(wave, timeNotifySpawn);

		yield return new WaitForSeconds(timeNotifySpawn);

		// Waves past the configured count reuse the last record. Example: wave 7 with 5 records
		// uses record 5.
		int _curWave = wave;
		if (_curWave > SGConfigManager.configWave.Records.Count)
			_curWave = SGConfigManager.configWave.Records.Count;
		ConfigWaveRecord config = SGConfigManager.configWave.GetWave(_curWave);
		if (config != null)
		{
			int numEnemies = config.numEnemies;
			float hPercent = isTutorial ? 1 : config.hPercent;
			float dmgPercent = config.damagePercent;
			bool canDrift = config.canDrift;
			bool canUseSpecialSkill = config.canUseSpecialSkill;

			// The prefab order is shuffled every wave, so the enemy types differ between waves.
			ReShuffleListCar();

			for (int i = 0; i < numEnemies; i++)
			{
				AIController _enemy = SGGameObjectUtils.LoadGameObject(listEnemyPrefab[curIdxPrefab]).GetComponent<AIController>();
				// The stats record is looked up by the prefab name with "_AI" removed; carID is
				// left unchanged if none matches.
				string name = listEnemyPrefab[curIdxPrefab].name.Replace("_AI", string.Empty);
				ConfigStatsRecord conStats = SGConfigManager.configStats.GetStatsByName(name);
				if (conStats != null)
				{
					_enemy.carID = conStats.id;
				}
				// Enemy i takes the i-th spawn point, so a wave places one enemy per spawn point
				// in order.
				_enemy.transform.position = listEnemySpawnPos[i].position;
				var aiComp = _enemy.GetComponent<CarAI>();
				aiComp.currentWaypoint = UnityEngine.Random.Range(0, waypointsContainer.transform.childCount);
				aiComp.canUseSpecialSkill = canUseSpecialSkill;
				aiComp.canUseSupportSkill = false;
				aiComp.canDrift = canDrift;
				CarProperties _carProp = _enemy.GetComponent<CarProperties>();
				if (isTutorial)
				{
					_enemy.maxHP = 650;
				}
				_enemy.hpPercent = hPercent;
				_enemy.damagePercent = dmgPercent;
				_enemy.carProps = _carProp;

				AddEnemy(_enemy);

				// Keeps the next index in range. Example: with 3 prefabs, index 2 becomes 3 in
				// AddEnemy and is reset here to 0.
				if (curIdxPrefab >= listEnemyPrefab.Length)
					curIdxPrefab = 0;

				_enemy.SetGunID(increEnemyId);
			}
		}
		else
		{
			Debug.LogError("Can't get config wave " + _curWave);
		}

		// The wave advances even when the config lookup fails.
		wave++;
	}

	IEnumerator SpawnItem(string itemName, Vector3 pos, BaseItem prefab, float timeDelay = 0)
	{
		// A zero delay still waits one frame before spawning.
		if (timeDelay == 0)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(timeDelay);
		}

		var item = PoolManager.Pools[DefinedPoolName.ITEM].Spawn(itemName);
		item.position = pos;
		item.GetComponent<BaseItem>().SetItemGeneralProperties(prefab);
		listItemTrans.Add(item);
	}

	public void DestroyItem(GameObject item)
	{
		// The position is saved before despawning so the replacement appears in the same place.
		Vector3 pos = item.transform.position;

		listItemTrans.Remove(item.transform);

		var poolWeapon = PoolManager.Pools[DefinedPoolName.ITEM];
		poolWeapon.Despawn(item.transform);

		BaseItem itemCom = item.GetComponent<BaseItem>();
		string itemPref = itemCom.SpawnPos.itemNamePrefab;

		// Random slots pick again on each respawn: support slots from the support list, all others
		// from the weapon list.
		if (itemCom.isRandom)
		{
			if (itemCom.itemType == ItemType.Support)
			{
				itemPref = listItemsSupport[UnityEngine.Random.Range(0, listItemsSupport.Count)];
			}
			else
			{
				itemPref = listItemsWeapon[UnityEngine.Random.Range(0, listItemsWeapon.Count)];
			}
		}

		StartCoroutine(SpawnItem(itemPref, pos, itemCom, itemCom.timeSpawn));
	}

	void ReShuffleListCar()
	{
		// Fisher–Yates shuffle in place: each slot t swaps with a random slot from t to the end.
		for (int t = 0; t < listEnemyPrefab.Length; t++)
		{
			GameObject tmp = listEnemyPrefab[t];
			int r = UnityEngine.Random.Range(t, listEnemyPrefab.Length);
			listEnemyPrefab[t] = listEnemyPrefab[r];
			listEnemyPrefab[r] = tmp;
		}
	}

	void Ping()
	{
		// Sends an empty "customPingPong" extension request while SFS exists.
		Sfs2X.Entities.Data.ISFSObject obj = new Sfs2X.Entities.Data.SFSObject();
		Sfs2X.Requests.ExtensionRequest request = new Sfs2X.Requests.ExtensionRequest("customPingPong", obj);

		if (OverloadSFS.Instance.SFS != null)
		{
			OverloadSFS.Instance.SFS.Send(request);
		}
	}
}
