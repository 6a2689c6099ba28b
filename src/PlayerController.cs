/*
 * Drives one combat car, whether tagged Player, Ally or Enemy, on top of BaseController. Awake
 * wires up the aim reticle, the HUD slots or a floating health bar, and the skin texture. Start
 * loads skills, parsed player skills and car chips. Each frame, Update picks the nearest living
 * enemy from the radar list into carTargeted, and the gun, item and support-skill methods read
 * that field. Damage arrives through the bullet, AOE and force handlers and always flows through
 * the CurrentHP or Guard setters, which refresh the UI and raise events. OnDie shuts the car down
 * and schedules the result screen for the player.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Thinksquirrel.Utilities;
using PathologicalGames;
using Pathfinding;

/// <summary>
/// Most behaviour branches on the GameObject tag: "Player" drives the HUD and camera, while "Enemy"
/// and "Ally" get a world-space health bar that follows the car.
/// </summary>
public class PlayerController : BaseController {

	/// <summary>
	/// Child named "AimTarget", found in Awake; Update moves it onto the chosen enemy and scales
	/// it, or puts it back at its resting pose.
	/// </summary>
	protected Transform aimTarget;
	protected SpriteRenderer aimSprite;
    /// <summary>
    /// First child of aimTarget; shown only while the radar list is non-empty, and its Animator
    /// receives the "OutOfSight" trigger when a targeted special skill fails.
    /// </summary>
    protected GameObject lockTargetParentObj;
	[HideInInspector] public Animator lockTarget;
	/// <summary>
	/// Set by the CurrentHP setter whenever HP is at or below zero, and forced true by OnDie.
	/// </summary>
	[HideInInspector] public bool isDestroy = false;
    /// <summary>
    /// Filled in Awake from the "SlotItem" objects sorted by name; the object at sorted position 2
    /// goes to listSlotGrenadeUI and all others go here, so item slots 0 and 1 match gun indices 0
    /// and 1.
    /// </summary>
    [HideInInspector] public List<Image> listSlotItemUI = new List<Image>();
    [HideInInspector] public List<Image> listSlotGrenadeUI = new List<Image>();
    /// <summary>
    /// Captured in Awake so Update can restore the reticle's resting position and scale when
    /// nothing is targeted.
    /// </summary>
    Vector3 originAimPos;
	Vector3 originAimScale;
    /// <summary>
    /// Loaded in Start from this car's voice list and played whenever a special skill fires
    /// successfully.
    /// </summary>
    AudioClip skillVoice;

    ushort countKilled = 0;
    ushort countDie = 0;

    /// <summary>
    /// The setter only acts while currentHP is nonzero and the value differs, so once HP reaches 0
    /// no later assignment changes it. For example, with maxHP 500 and currentHP 200, assigning -50
    /// clamps to 0 and sets isDestroy.
    /// </summary>
    public short CurrentHP { 
		get { return currentHP; } 
		set 
		{
            if (currentHP != value && currentHP != 0)
            {
                currentHP = value;
                // In the tutorial any value below 100 is raised to 100 before the clamp, so a
                // tutorial car never drops below 100 HP through this setter.
                if (isTutorial && value < 100)
                    currentHP = 100;
                
                currentHP = (short)Mathf.Clamp(currentHP, 0, maxHP);
                
                // Computed after the clamp, so the fill stays within 0 to 1; with currentHP 150
                // and maxHP 600 the bar fills 0.25.
                float hpPercent = (float)currentHP / (float)maxHP;
                if (ManualSingletonMono<PlayerInfoUI>.Instance != null)
                    ManualSingletonMono<PlayerInfoUI>.Instance.SetHP(currentHP, maxHP);
                // Only AI cars have a world-space health bar; the player's HP is shown through
                // PlayerInfoUI above.
                if(CompareTag("Enemy") || CompareTag("Ally"))
                {
	                if(carProps.healthBarTrans != null)
						carProps.healthBarTrans.GetChild(0).GetComponent<Image>().fillAmount = hpPercent;
                }

                carEvent.InvokeUpdateHPEvent(currentHP, maxHP);
            }
            // Recomputed on every assignment, even when the guarded block above is skipped.
            isDestroy = currentHP <= 0;
		}
	}

	/// <summary>
	/// The guard value is not clamped and may go negative. The shield object is visible only while
	/// guard is above zero.
	/// </summary>
	public short Guard {
		get { return guard; }
		set
		{
			guard = value;
			if (ManualSingletonMono<PlayerInfoUI>.Instance != null)
				ManualSingletonMono<PlayerInfoUI>.Instance.SetGuard(guard);
			
			var shieldState = guard <= 0 ? false : true;
			carProps.shield.SetActive(shieldState);
		}
	}

    /// <summary>
    /// The passive skill and the kill event fire only when the new count is above zero, so
    /// resetting to 0 triggers neither. The HUD count is updated only for a living Player.
    /// </summary>
    public ushort CountKilled
    {
        get { return countKilled; }
        set
        {
            countKilled = value;
            if (countKilled > 0)
            {
                carProps.skillManager.ActivePassiveSkill(SkillCondition.OnKilledEnemy, null);
                carEvent.InvokeKillEvent(countKilled);
            }
            if (CompareTag("Player") && !carProps.IsDie)
                ManualSingletonMono<PlayerInfoUI>.Instance.SetKillNumber(countKilled);
        }
    }

    /// <summary>
    /// Only the Player's HUD shows deaths; for AI cars the count is just stored.
    /// </summary>
    public ushort CountDie
    {
        get { return countDie; }
        set
        {
            countDie = value;
            if (CompareTag("Player"))
                ManualSingletonMono<PlayerInfoUI>.Instance.SetDeadNumber(countDie);
        }
    }

    /// <summary>
    /// Expects the hierarchy AimTarget, then its first child, then that child's first child
    /// carrying an Animator; a missing child fails here. Runs base.Awake first so carProps and
    /// carController are available to everything below.
    /// </summary>
    protected override void Awake() {
		base.Awake();
		
		aimTarget = transform.FindChild("AimTarget");
		aimSprite = aimTarget.GetComponent<SpriteRenderer>();
		lockTargetParentObj = aimTarget.GetChild(0).gameObject;
		lockTarget = aimTarget.GetChild(0).GetChild(0).GetComponent<Animator>();
		originAimPos = aimTarget.localPosition;
		originAimScale = aimTarget.localScale;
		
		if (CompareTag("Player"))
		{
			GameObject objPlayerInfo = GameObject.Find("PlayerInfo");
			if (objPlayerInfo != null)
				ManualSingletonMono<PlayerInfoUI>.Instance.SetAvatarByIdInfo(CarListComp.selectedIdxCar);
			
			// FindGameObjectsWithTag returns scene order, so the slots are sorted by name to get a
			// fixed order before positions are assigned.
			var listSlotItemObjs = GameObject.FindGameObjectsWithTag("SlotItem");
			Array.Sort(listSlotItemObjs, (go1, go2) =>
			{
				return go1.name.CompareTo(go2.name);
			});
			
			listSlotItemUI.Clear();
			listSlotGrenadeUI.Clear();
			// Each slot is blanked: no sprite, alpha 0 and empty ammo text, so an empty slot is
			// invisible until OnGetItem fills it. With four slots, sorted positions 0, 1 and 3
			// become item slots 0, 1 and 2.
			if (listSlotItemObjs != null && listSlotItemObjs.Length > 0)
			{
				for (var i = 0; i < listSlotItemObjs.Length; i++)
				{
					var itemUI = listSlotItemObjs[i].GetComponent<Image>();
					itemUI.sprite = null;
					itemUI.color = new Color(1, 1, 1, 0);
					listSlotItemObjs[i].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;
					
					if (i == 2) listSlotGrenadeUI.Add(itemUI);
					else listSlotItemUI.Add(itemUI);
				}
			}
			
			// The special-skill button takes the gunner's special skill icon, plus the same icon
			// name with "_off" appended for its disabled overlay.
			var objSlotSpecialSkill = GameObject.Find("SlotSpecialSkill");
			if (objSlotSpecialSkill != null)
			{
				objSlotSpecialSkill.GetComponent<Image>().sprite = SpriteRepository.GetSkillSprite(carProps.gunner.specialSkill.iconName);
	            objSlotSpecialSkill.transform.FindChild("imgDisableSkill").GetComponent<Image>().sprite = SpriteRepository.GetSkillSprite(carProps.gunner.specialSkill.iconName + "_off");
				objSlotSpecialSkill.GetComponent<Image>().color = new Color(1, 1, 1, 1);
			}
		}
		else
		{
			// AI cars hide the reticle. When a camera canvas exists they build a health bar under
			// it, with both images disabled until OnLockedTarget shows them for a car the player
			// has on radar.
			aimTarget.gameObject.SetActive(false);
            if(carProps.cameraCanvas != null)
			{
				carProps.healthBarTrans = SGGameObjectUtils.LoadGameObject("Prefabs/GameStuffs/HealthBar").transform;
				carProps.healthBarTrans.transform.SetParent(carProps.cameraCanvas.transform);
				carProps.healthBarTrans.transform.position = carProps.com.transform.position;
				carProps.healthBarTrans.localScale = Vector3.one;
				carProps.healthBarTrans.gameObject.SetActive(true);
				carProps.healthBarTrans.GetComponent<Image>().enabled = false;
				
				carProps.healthBarImage = carProps.healthBarTrans.GetChild(0).GetComponent<Image>();
				carProps.healthBarImage.enabled = false;
				
				// Allies get a green bar and the label "ALLY"; enemies get a red bar and "ENEMY";
				// any other tag keeps the prefab defaults.
				if (CompareTag("Ally"))
				{
					carProps.healthBarTrans.GetChild(0).GetComponent<Image>().color = Color.green;
					carProps.nicknameTrans.GetComponent<Text>().text = "ALLY";
					carProps.nickname = "ALLY";
				}
				else if (CompareTag("Enemy"))
				{
					carProps.healthBarTrans.GetChild(0).GetComponent<Image>().color = Color.red;
					carProps.nicknameTrans.GetComponent<Text>().text = "ENEMY";
					carProps.nickname = "ENEMY";
				}
			}
		}
        // The skin id comes from the static PrepareBattleUI.skinId whatever this car's tag is. The
        // skin index is rebuilt before the lookup.
        SGConfigManager.configSkin.RebuildSkinID();
		var record = SGConfigManager.configSkin.GetSkinByID(PrepareBattleUI.skinId);
		if (record != null)
		{
			// The one body texture is shared by the body, all four wheels, the extra rear wheels,
			// the wheel-driven parts, and only those gun meshes whose name contains "_skin".
			carProps.skinTexture = SpriteRepository.GetSkinTexture(record.skinBody);
			if (carProps.skinTexture != null)
			{
				carProps.bodyMesh.material.SetTexture("_MainTex", carProps.skinTexture);
				carController.FrontLeftWheelTransform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", carProps.skinTexture);
				carController.FrontRightWheelTransform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", carProps.skinTexture);
				carController.RearLeftWheelTransform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", carProps.skinTexture);
				carController.RearRightWheelTransform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", carProps.skinTexture);

				for (int i = 0; i < carController.ExtraRearWheelsTransform.Length; i++)
				{
					carController.ExtraRearWheelsTransform[i].GetComponent<MeshRenderer>().material.SetTexture("_MainTex", carProps.skinTexture);
				}

				for (int i = 0; i < carController.ExtraRotateTransformByWheel.Length; i++)
				{
					carController.ExtraRotateTransformByWheel[i].GetComponent<MeshRenderer>().material.SetTexture("_MainTex", carProps.skinTexture);
				}
				
				for (int i = 0; i < carProps.listGunMesh.Count; i++)
				{
					if (carProps.listGunMesh[i].name.Contains("_skin"))
					{
						carProps.listGunMesh[i].material.SetTexture("_MainTex", carProps.skinTexture);
					}
				}
			}
			else
				Debug.LogErrorFormat("Skin {0} not found", record.skinBody);
		}
    }

	/// <summary>
	/// AssignConfigs runs first so that maxHP and the other stats are set before skills, chips and
	/// the final HP fill depend on them.
	/// </summary>
	void Start()
	{
		AssignConfigs();
		//----SKILL---------------------------------------
        carEvent.OnKillEvent += (int countKill) => {
            var record = SGConfigManager.configCharacter.GetCharByID(carID);
            if (record != null && record.charClass.Equals("Tanker"))
            {
                CurrentHP += (short)SGConfigManager.configUtility.record.recoverHpOnKill;
            }
        };

        // Support skill ids 0 to 3 are all registered and then one is chosen by
        // SkillListComp.idSkillChosen. Apply runs only after the passive skill and the chosen
        // support skill are in place.
        carProps.skillManager.AddSupportSkillByID(0, gameObject);
        carProps.skillManager.AddSupportSkillByID(1, gameObject);
		carProps.skillManager.AddSupportSkillByID(2, gameObject);
		carProps.skillManager.AddSupportSkillByID(3, gameObject);
        carProps.skillManager.AddPassiveSkillByID((int)carProps.typePassiveSkill, gameObject);
        carProps.skillManager.SetSupportSkillByID(SkillListComp.idSkillChosen, gameObject);
        carProps.skillManager.Apply();

		//----EMOTICON--------------------------------------
        if (!isTutorial)
        {
            // Outside the tutorial, any emoticon picked in EmoticonUI is shown on the player's own
            // emoticon display.
            ManualSingletonMono<EmoticonUI>.Instance.OnShowEmoticon += OnShowEmoticon;
        }

		carProps.skinManager.ApplySkin(PrepareBattleUI.skinId);

        //----PLAYER SKILL--------------------------------------
        if (SGPlayersManager.Instance != null && SGPlayersManager.Instance.PlayerMe != null)
        {
	        // Reads the skill group selected by the local player. For "1:2-3:4" the split on '-'
	        // gives "1:2" and "3:4", and the dictionary becomes {1:2, 3:4}.
	        int idxGroupSkill = SGPlayersManager.Instance.PlayerMe.selectedTableSkill;
	        if (SGPlayersManager.Instance.PlayerMe.ListPlayerSkills.ContainsKey(idxGroupSkill))
	        {
		        //--1:2-3:4---
		        string listSkillString = SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[idxGroupSkill];
		        Dictionary<int, int> dictListSkill = new Dictionary<int, int>();

		        if (listSkillString != string.Empty)
		        {
			        string[] skillSet = listSkillString.Split('-');
			        for (int i = 0; i < skillSet.Length; i++)
			        {
				        // Blank segments, such as the one after a trailing '-', are skipped; a
				        // segment without ':' is ignored.
				        if (skillSet[i].Trim() == string.Empty)
					        continue;

				        var item = skillSet[i].Split(':');
				        if (item.Length >= 2)
				        {
					        // TryParse leaves 0 for text that is not a number. Dictionary.Add
					        // throws on a repeated key, so each key must appear only once in the
					        // string.
					        int key = 0;
					        int.TryParse(item[0], out key);
					        int value = 0;
					        int.TryParse(item[1], out value);

					        dictListSkill.Add(key, value);
				        }
			        }

			        // Called whenever the string is non-empty, even if every segment was skipped
			        // and the dictionary is empty.
			        carProps.skillManager.ApplyPlayerSkill(this, dictListSkill);
		        }
	        }
        }
		//----CAR-CHIP--------------------------------------
		string listChipString = string.Empty;
		if (SGPlayersManager.Instance != null && SGPlayersManager.Instance.PlayerMe != null && SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(CarListComp.selectedIdxCar))
		{
			//body:12;specific:34;weapon:56;
			var carChip = SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[CarListComp.selectedIdxCar];
			var i = 0;
			foreach (KeyValuePair<int, int> item in carChip.dictBodyChip)
			{
				listChipString += string.Format("{0}:{1};", item.Key, item.Value);
				i++;
			}

			foreach (KeyValuePair<int, int> item in carChip.dictWeaponChip)
			{
				listChipString += string.Format("{0}:{1};", item.Key, item.Value);
				i++;
			}

			foreach (KeyValuePair<int, int> item in carChip.dictSpecificChip)
			{
				listChipString += string.Format("{0}:{1};", item.Key, item.Value);
				i++;
			}
		}
		if (listChipString != string.Empty)
		{
			string[] chipSet = listChipString.Split(';');
			for (int i = 0; i < chipSet.Length; i++)
			{
				// The split leaves an empty last entry after the final ';', and that entry is
				// skipped here.
				if (chipSet[i].Trim() == string.Empty)
					continue;

				var item = chipSet[i].Split(':');
				if (item.Length >= 2)
				{
					int idxChipType = 0;
					int.TryParse(item[0], out idxChipType);
					int value = 0;
					int.TryParse(item[1], out value);

					// A chip whose type or value parses to 0 is not applied.
					if (idxChipType != 0 && value != 0)
						carProps.chipManager.ApplyChip(idxChipType, value);
				}
			}
		}

		// HP is filled to maxHP after skills and chips are applied, so it uses the final maxHP.
		CurrentHP = maxHP;
		// The voice index is 1 for every car except carID 5, which uses 4; it indexes this car's
		// voice path list.
		int skillVoiceIndex = 1;
		if (carID == 5)
			skillVoiceIndex = 4;
		skillVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(carID)[skillVoiceIndex]]);

		// UseBoost is reached through the MainUI type, so the subscription outlives this object
		// unless OnDestroy removes it.
		MainUI.UseBoost += UseSupportSkill;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Unsubscribing stops later boosts from calling UseSupportSkill on a destroyed car.
		MainUI.UseBoost -= UseSupportSkill;
	}

    /// <summary>
    /// Cycle position shared by the Tab/Menu key in Update and TestChangeSupportSkill.
    /// </summary>
    int idxSkill = 0;
	/// <summary>
	/// A dead car does nothing each frame. Otherwise the order is: skill cycling, skill and status
	/// ticks, HUD or health bar, radar targeting and firing, reticle facing, then hotkeys.
	/// </summary>
	void Update()
	{
		if (carProps.IsDie)
			return;

        // Cycling is allowed only when OverloadSFS.Instance is null. With 4 support skills the
        // index wraps 3 to 0.
        if (Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(KeyCode.Menu))
        {
            if (OverloadSFS.Instance == null)
            {
                idxSkill++;
                if (idxSkill >= carProps.skillManager.supportSkills.Count)
                    idxSkill = 0;
                carProps.skillManager.SetSupportSkillByID(idxSkill, gameObject);
            }
        }

        carProps.skillManager.Update();
		carProps.statusEffectManager.Update();

		if (CompareTag("Player") && supportSkill != null)
		{
			//Support Skill cooldown
			ManualSingletonMono<MainUI>.Instance.MakeCooldownSupportSkill(supportSkill.GetSkillCoolDown);
        }
		else if (CompareTag("Enemy") || CompareTag("Ally"))
		{
			// Keeps the floating bar 1.5 units above the car's centre of mass.
			if(carProps.healthBarTrans != null)
			{
				//Update health bar position
				carProps.healthBarTrans.position = carProps.com.position + new Vector3(0, 1.5f, 0);
			}
		}
		
		//resolve radar
        if (carProps.listRadarTarget.Count > 0)
        {
            // Sentinel far point, so the first living enemy checked always wins the distance
            // comparison.
            Vector3 nearestPos = new Vector3(100000f, 0f, 0f);
            // Iterates backwards so that removing entries does not skip indices still to be
            // visited. Only Enemy-tagged targets can become carTargeted. If none is alive,
            // nearestPos stays at the sentinel and carTargeted keeps its previous value.
            for (int i = carProps.listRadarTarget.Count - 1; i >= 0; i--)
            {
                Transform target = carProps.listRadarTarget[i];
                //remove ngầm
                if (target == null)
                {
                    // Entries whose object has been destroyed are dropped here without going
                    // through OnLockedTarget.
                    carProps.listRadarTarget.RemoveAt(i);
                    continue;
                }
                var targetController = target.GetComponent<BaseController>();
                //ai đó chết
                if (target.CompareTag("Enemy"))
                {
	                if (targetController.GetCurrentHP <= 0)
	                {
		                carProps.listRadarTarget.Remove(target);
	                }
	                else
	                {
						//close to you
						if (carProps.gunner != null && Vector3.Distance(carProps.gunner.transform.position, target.position) < Vector3.Distance(carProps.gunner.transform.position, nearestPos))
	                    {
							// The aim point is the centre of the target's collider bounds, while
							// carTargeted holds its centre-of-mass transform for firing.
							var targetBounds = targetController.carProps.refColliders.bounds;
		                    nearestPos = targetBounds.center;
	                        carTargeted = targetController.carProps.com;
	                    }
	                }
                }
            }

            aimTarget.position = nearestPos;

            if (!lockTargetParentObj.activeSelf)
                lockTargetParentObj.SetActive(true);
            
            aimSprite.enabled = false;

	        // Distance from the camera-target plane to the aim point, floored at 12, scales the
	        // reticle by a quarter: at 20 the scale is 5, and at 4 it becomes 12, giving 3.
	        var plane = new Plane(carProps.camTarget.transform.forward, carProps.camTarget.transform.position);
            var dist = plane.GetDistanceToPoint(nearestPos);
            if (dist < 12)
                dist = 12;
			aimTarget.localScale = Vector3.one * dist * 0.25f;
            
			// Main guns fire automatically only while the main UI is active and enabled; otherwise
			// any ongoing fire is cancelled.
			if (ManualSingletonMono<MainUI>.Instance.isActiveAndEnabled)
                FireMainGun();
            else
                CancelFireMainGun();
        }
		else
		{
			// No targets: the reticle returns to its resting pose, and each main gun eases 10
			// percent per frame toward facing the reticle's local position.
			carTargeted = null;
            aimTarget.localPosition = originAimPos;

            aimTarget.localScale = originAimScale;
            aimSprite.enabled = true;

			if (lockTargetParentObj.activeSelf)
                lockTargetParentObj.SetActive(false);
			
			//return default rotation
			for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
			{
                carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.Slerp(carProps.gunner.mainGuns[i].transform.localRotation, Quaternion.LookRotation(aimTarget.transform.localPosition - carProps.gunner.mainGuns[i].transform.localPosition), 0.1f);
			}

            CancelFireMainGun();
		}

		//Auto look to camera
		if (carProps.camTarget != null)
			aimTarget.LookAt (carProps.camTarget.transform.position);

		CheckHotKey();
	}
    
    /// <summary>
    /// Runs from Update for every living instance whatever its tag. K, L and E map to item indices
    /// 0, 1 and 2, and index 2 is the grenade slot in FireWeaponItem.
    /// </summary>
    void CheckHotKey()
    {
        // Fire special skill
        if (Input.GetKeyDown(KeyCode.J))
        {
            FireSpecialGun();
        }

        //Fire weapon item
        if (Input.GetKeyDown(KeyCode.K))
        {
            FireWeaponItem(0);
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            FireWeaponItem(1);
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            FireWeaponItem(2);
        }
        
        //use support skill
        if (Input.GetKeyDown(KeyCode.Q))
        {
            UseSupportSkill();
        }
    }
	
	/// <summary>
	/// Aims every main gun at the collider centre of the target's root CarProperties, so the
	/// targeted transform's root must carry CarProperties. base.FireMainGun runs even when there is
	/// no target.
	/// </summary>
	public override void FireMainGun()
	{
		base.FireMainGun();

        if (carTargeted == null)
            return;
        	
		for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
		{
            carProps.gunner.mainGuns[i].transform.LookAt(carTargeted.root.GetComponent<CarProperties>().refColliders.bounds.center);
		}

		carProps.gunner.FireMainGun (carTargeted, carProps.listIgnoreCol);
	}

	public override void CancelFireMainGun()
	{
		base.CancelFireMainGun();
		
		for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
		{
			carProps.gunner.mainGuns[i].CancelFire();
		}
	}

	public override void FireSpecialGun()
	{
		if (carProps.IsDie)
			return;
        
		base.FireSpecialGun();
		
		// The crit roll compares a uniform value in 0 to 1 with criticalRate, so a rate of 0.25
		// crits about a quarter of the time and a rate of 1 always crits.
		var target = carTargeted != null ? carTargeted.gameObject : null;
		Transform targetT = target != null ? target.transform : null;
		var isCritical = false;
        var randomValue = UnityEngine.Random.Range(0f, 1f);
        if (randomValue <= carProps.criticalRate)
            isCritical = true;

        if (targetT != null)
        {
	        // With a target, the skill is aimed from the special skill's own position. A failed
	        // use plays "OutOfSight" on the lock marker instead of the voice line.
	        var targetRot = Quaternion.LookRotation(targetT.position - carProps.gunner.specialSkill.transform.position);
	        if (carProps.gunner.UseSpecialSkill(targetT.root, targetRot, carProps.listIgnoreCol, isCritical))
	            CustomMusicController.instance.Play3DSFX(skillVoice, transform.position, 0f, true, CustomMusicController.VOLUME_SFX);
	        else
	            lockTargetParentObj.GetComponent<Animator>().SetTrigger("OutOfSight");
        }
		else
		{
            // Without a target, the untargeted overload is used, and a failure has no feedback.
            if(carProps.gunner.UseSpecialSkill(carProps.listIgnoreCol, isCritical))
				CustomMusicController.instance.Play3DSFX(skillVoice, transform.position, 0f, true, CustomMusicController.VOLUME_SFX);
		}
	}
	
	/// <summary>
	/// Fires the weapon item.
	/// </summary>
	/// <param name="idxWeaponItem">Index weapon item (0, 1, 2)</param>
	public override bool FireWeaponItem(int idxWeaponItem)
	{
		// Returns false only when the car is dead or the slot has no weapon. Once a weapon exists
		// it returns true, even if Fire reported that nothing was fired.
		if (carProps.IsDie)
			return false;
		
		// Indices 0 and 1 select the guns by their position in ListGuns. Index 2 and above are
		// shifted down by 2 into ListGrenadeItem, so key E (2) fires grenade 0.
		if (idxWeaponItem < 2)
		{
			if (carProps.gunner.ListGuns.Count > idxWeaponItem)
			{
				var target = carTargeted != null ? carTargeted.gameObject : null;
				Transform targetT = target != null ? target.transform : null;
				var itemWeaponRot = trans.rotation;
	            var isCritical = false;
                var randomValue = UnityEngine.Random.Range(0f, 1f);
                // Guns add criticalRateMissile to the base rate: 0.1 plus 0.15 gives about a 25
                // percent chance. Grenades below always fire without a crit.
                if (randomValue <= (carProps.criticalRate + carProps.criticalRateMissile)) //add them 1 chut danh cho rocket
                    isCritical = true;

				var isFired = carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.Fire(carProps.itemWeaponTrans.position, itemWeaponRot, targetT, carProps.listIgnoreCol, isCritical);
				
				//charac UI (slot 0, 1)
				if (isFired)
				{
					//Neu het dan an
					if (carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.CurrentAmmo == 0)
					{
						// When the last round is used, the slot is blanked like an empty slot in
						// Awake and the weapon's cooldown is restored; otherwise the slot shows
						// the remaining ammo.
						listSlotItemUI[idxWeaponItem].sprite = null;
						listSlotItemUI[idxWeaponItem].color = new Color(1, 1, 1, 0);
						listSlotItemUI[idxWeaponItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;

                        //Cooldown
                        carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.RestoreCooldown();
                    }
					else
						listSlotItemUI[idxWeaponItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.CurrentAmmo.ToString();
				}
				
				return true;
			}
		}
		else
		{
			idxWeaponItem -= 2;
			
			if (carProps.gunner.ListGrenadeItem.Count > idxWeaponItem)
			{
				var target = carTargeted != null ? carTargeted.gameObject : null;
				Transform targetT = target != null ? target.transform : null;
				var itemWeaponRot = trans.rotation;
				// Uses the same launch point and car rotation as the guns; the grenade list is
				// indexed after the shift by 2.
				var isFired = carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.Fire(carProps.itemWeaponTrans.position, itemWeaponRot,
                                        targetT, carProps.listIgnoreCol, false);

				//charac UI (slot 2)
				if (isFired)
				{
					//Neu het dan an
					if (carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.CurrentAmmo == 0)
					{
						listSlotGrenadeUI[idxWeaponItem].sprite = null;
						listSlotGrenadeUI[idxWeaponItem].color = new Color(1, 1, 1, 0);
						listSlotGrenadeUI[idxWeaponItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;

                        //Cooldown
                        carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.RestoreCooldown();
                    }
					else
						listSlotGrenadeUI[idxWeaponItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.CurrentAmmo.ToString();
				}
				
				return true;
			}
		}
		
		return false;
	}

    /// <summary>
    /// With isNitro, the skill registered as id 1 is installed for this one activation, and then
    /// the previous skill is reinstalled by its id.
    /// </summary>
    public void UseSupportSkill(bool isNitro = false)
    {
        BaseSkill skillBackup = null;
        if (isNitro)//Change to nitro support skill
        {
            skillBackup = supportSkill;
            carProps.skillManager.SetSupportSkillByID(1, gameObject);
        }


        // Self skills activate with no target. CurrentTarget skills activate only when carTargeted
        // is set, and do nothing silently otherwise. Other targeting kinds do nothing here.
        if (supportSkill.skillTarget == SkillTargeting.Self)
		{
			supportSkill.Active(null);
		}
		else if (supportSkill.skillTarget == SkillTargeting.CurrentTarget)
        {
            var target = carTargeted != null ? carTargeted.gameObject : null;
            if (target != null)
			{
				supportSkill.Active(target);
            }
		}

        if (isNitro)//Change to nitro support skill
        {
            carProps.skillManager.SetSupportSkillByID(skillBackup.id, gameObject);
        }
    }

	/// <summary>
	/// The merciless bonus applies when this car's HP ratio is at or below the projectile's
	/// threshold, for example 150/600 = 0.25 against a threshold of 0.3.
	/// </summary>
	public override void OnCarDamageByBullet(BaseProjectile projectile, bool isAOEDamage = false)
	{
		var totalDamage = (short)0;
		bool active = false;
		if (projectile.mercilessSkill != null)
        {
            var rateHP = (float)currentHP / (float)maxHP;
			var mercilessSkill = (MercilessSkillProp)projectile.mercilessSkill;
            if (rateHP <= mercilessSkill.belowHPCondition)
            {
                active = true;
            }
        }

        // Any active status effect turns on the projectile's opportunist bonus.
        bool checkEffect = carProps.statusEffectManager.dictEffects.Count > 0;

		if (projectile.kineticDamage > 0)
        {
            // Each bonus is a fraction of the base damage, truncated to short separately. For
            // example, kinetic 100 on a burning car with a burning rate of 0.2 and an opportunist
            // value of 0.1 gives 100 + 20 + 10 = 130.
            totalDamage += (short)(projectile.kineticDamage +
										(short)(carProps.isBurning ? projectile.kineticDamage * projectile.rateBurningDamage : 0) +
										(short)(projectile.isSneakDamage ? projectile.kineticDamage * projectile.rateSneakDamage : 0) +
										(short)(active ? projectile.kineticDamage * ((MercilessSkillProp)projectile.mercilessSkill).value : 0) +
										(short)(checkEffect ? projectile.kineticDamage * projectile.opportunistDamage : 0));

			if (projectile is MachineProjectile)
			{
				// Machine projectiles also deal a share of this car's maxHP: 0.02 of 1000 adds 20.
				totalDamage += (short)(maxHP * ((MachineProjectile)projectile).percentDamage);
			}
        }

		// Explosive damage uses the same bonus terms, and also pushes the car and, for the Player
		// unless immuneShock is set, shakes the camera.
		if (projectile.explosiveDamage > 0) {
			totalDamage += (short)(
										projectile.explosiveDamage + 
										(short)(carProps.isBurning ? projectile.explosiveDamage * projectile.rateBurningDamage : 0) +
										(short)(projectile.isSneakDamage ? projectile.explosiveDamage * projectile.rateSneakDamage : 0) +
										(short)(active ? projectile.explosiveDamage * ((MercilessSkillProp)projectile.mercilessSkill).value : 0) +
										(short)(checkEffect ? projectile.explosiveDamage * projectile.opportunistDamage : 0)
				                  );
			
			//force impact
			OnTakeForceImpact(projectile, trans.position);

            //flicker screen
            if (CompareTag("Player") && !carProps.immuneShock)
            {
                Camera.main.GetComponent<CameraShake>().Shake();
            }
        }

		
		// Extra damage is added last, and the total is clamped to 0 through 9999 before going
		// through the CurrentHP setter, so the tutorial floor and the lock at zero still apply.
		totalDamage += projectile.totalExtraDamage;
		totalDamage = (short)Mathf.Clamp(totalDamage, 0, 9999);
		CurrentHP -= totalDamage;

        // Machine projectile hits show no floating damage number.
        if(!(projectile is MachineProjectile))
            ManualSingletonMono<SGHUDTextManager>.Instance.AddText(totalDamage.ToString(), carProps.refColliders.transform, Color.red);
    }

	/// <summary>
	/// Same damage formula as the car hit, minus the machine-projectile maxHP share, the force
	/// impact, the shake and the floating text. The whole total comes off Guard, and damage beyond
	/// the remaining guard is not passed on to HP.
	/// </summary>
	public override void OnShieldDamageByBullet(BaseProjectile projectile)
	{
        var totalDamage = (short)0;
		var active = false;
		if (projectile.mercilessSkill != null)
        {
            var rateHP = (float)currentHP / (float)maxHP;
            var mercilessSkill = (MercilessSkillProp)projectile.mercilessSkill;
            if (rateHP <= mercilessSkill.belowHPCondition)
            {
                active = true;
            }
        }
		
		var checkEffect = carProps.statusEffectManager.dictEffects.Count > 0;
		
		if (projectile.kineticDamage > 0)
        {
            totalDamage += (short)(projectile.kineticDamage + 
										(short)(carProps.isBurning ? projectile.kineticDamage * projectile.rateBurningDamage : 0) +
										(short)(projectile.isSneakDamage ? projectile.kineticDamage * projectile.rateSneakDamage : 0) +
										(short)(active ? projectile.kineticDamage * ((MercilessSkillProp)projectile.mercilessSkill).value : 0) +
										(short)(checkEffect ? projectile.kineticDamage * projectile.opportunistDamage : 0));
        }

		if (projectile.explosiveDamage > 0)
		{
			totalDamage += (short)(projectile.explosiveDamage + 
										(short)(carProps.isBurning ? projectile.explosiveDamage * projectile.rateBurningDamage : 0) +
										(short)(projectile.isSneakDamage ? projectile.explosiveDamage * projectile.rateSneakDamage : 0) +
										(short)(active ? projectile.explosiveDamage * ((MercilessSkillProp)projectile.mercilessSkill).value : 0) +
										(short)(checkEffect ? projectile.explosiveDamage * projectile.opportunistDamage : 0)
			);
		}
		
		totalDamage += projectile.totalExtraDamage;
		totalDamage = (short)Mathf.Clamp(totalDamage, 0, 9999);
		Guard -= totalDamage;
	}

	protected override void OnTakeDamageAOE(BaseProjectile projectile)
	{
		// AOE hits go entirely to the shield while any guard remains, otherwise entirely to HP.
		if (guard > 0)
		{
			OnShieldDamageByBullet(projectile);
		}
		else
		{
			OnCarDamageByBullet(projectile);
		}
	}
	
	/// <summary>
	/// After the base push, the raw damage is taken from HP through the setter and always shown as
	/// a floating number.
	/// </summary>
	public override void OnTakeForceImpact(short damage, Vector3 posExplosion, float powerImpact, float radiusImpact, float upwardsModifier = 3f, uint ownerId = 0)
	{
		base.OnTakeForceImpact(damage, posExplosion, powerImpact, radiusImpact, upwardsModifier, ownerId);

		CurrentHP -= damage;

        ManualSingletonMono<SGHUDTextManager>.Instance.AddText(damage.ToString(), carProps.refColliders.transform, Color.red);

    }

	public override void OnDie()
	{
		// The shutdown order is: sounds, then input and car control, then guns, colliders, wheels,
		// reticle, shield and radar. The rigidbody is then stopped and made kinematic so the wreck
		// stays in place.
		isDestroy = true;
		carController.SoundOff ();
        GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
		if (explosionSound != null)
			GetComponent<AudioSource>().PlayOneShot(explosionSound, CustomMusicController.VOLUME_SFX);

		GetComponent<CarUserControl> ().enabled = false;
		carController.skidSound.enabled = false;
		carController.enabled = false;
		
		carProps.gunner.gameObject.SetActive(false);

		carProps.refColliders.enabled = false;

		carProps.refWheelHubs.SetActive (false);
		aimTarget.gameObject.SetActive (false);
		carProps.shield.SetActive (false);
		carProps.radarCol.enabled = false;
		
		carController.rigid.velocity = Vector3.zero;
        carController.antiRoll = 0f;
		carController.rigid.isKinematic = true;

        //Explosion vfx
		var explosionObj = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn("CW_carExplosion");
		explosionObj.position = trans.position;
        carProps.particleBurning.SetActive(true);
        //For multiple skin effect
        if (carProps.bodyMesh != null)
        {
            carProps.particleBurning.transform.SetParent(carProps.bodyMesh.transform);
            carProps.particleBurning.transform.position = carProps.bodyMesh.transform.position;
        }
        carProps.particleBurning.transform.localScale = Vector3.one;

        carController.brakeLightGameObj.SetActive (false);

        // Each car mesh gets a rigidbody (added only if missing) and a slightly shrunk box
        // collider, and is blown outward with acceleration 400, radius 5 and upward modifier 3.
        if (carProps.carMeshes != null && carProps.carMeshes.Length > 0)
		{
			for (int i = 0; i < carProps.carMeshes.Length; i++) 
			{
                if (carProps.carMeshes[i] != null)
                {
                    var rigid = carProps.carMeshes[i].GetComponent<Rigidbody>();
                    if (rigid == null)
                    {
                        rigid = carProps.carMeshes[i].gameObject.AddComponent<Rigidbody>();
                        rigid.interpolation = RigidbodyInterpolation.Interpolate;
                    }
                    rigid.mass = 1;
                    rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    carProps.carMeshes[i].gameObject.AddComponent<BoxCollider>().size /= 1.2f;
                    rigid.AddExplosionForce(400f, this.transform.position, 5f, 3f, ForceMode.Acceleration);
                }
			}
        }
		
		if (carProps.bodyMesh != null && carProps.swiftShadowComp != null)
		{
			if (carProps.checkRenderSwiftComp != null)
				carProps.checkRenderSwiftComp.enabled = false;
			carProps.swiftShadowComp.enabled = false;
		}

		// The Player hears voice index 3, loses camera follow, and sees the result screen 4
		// seconds later. Invoke finds InvokeShowResult by name, so renaming that method breaks
		// this call.
		if(CompareTag("Player"))
		{
			var dieSound = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(carID)[3]]);
			CustomMusicController.instance.Play3DSFX(dieSound, transform.position, 0f, true, CustomMusicController.VOLUME_SFX);
			Camera.main.GetComponent<SmoothFollow>().enabled = false;
			carProps.camTarget.gameObject.SetActive(false);
			Invoke("InvokeShowResult", 4);
		}
	}

	/// <summary>
	/// Only the Player picks up items; AI cars leave them untouched.
	/// </summary>
	protected override void OnGetItem(BaseItem item)
	{
		var itemNamePrefab = item.itemNamePrefab;
		var itemType = item.itemType;

		//target is player
		if (CompareTag("Player"))
		{
			switch (itemType) 
			{
				case ItemType.Weapon:
					// AddGunItemPrefab returns -1 when no slot is free. In that case nothing else
					// happens and the item stays in the world.
					var slot = AddGunItemPrefab (itemNamePrefab, 0, item.amount);
					//cant full gun
					if(slot != -1)
					{
						//Weapon UI
						//Thay icon
						if (slot < 2)
						{
							listSlotItemUI [slot].sprite = item.GetComponent<SpriteRenderer> ().sprite;
							// Setting alpha to 1 makes the slot visible again after Awake or
							// emptying hid it.
							listSlotItemUI [slot].color = new Color 
							(
								(float)255 / 255,
								(float)255 / 255,
								(float)255 / 255,
								(float)255 / 255
							);
							// The pickup sound and ammo text need the slot to exist both in the UI
							// list and in the gun list.
							if (slot < listSlotItemUI.Count && slot < carProps.gunner.ListGuns.Count)
							{
                                if (getItemSound != null)
                                 {
									GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
                                    GetComponent<AudioSource>().PlayOneShot(getItemSound, CustomMusicController.VOLUME_GET_ITEM);
                                 }
								listSlotItemUI[slot].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = carProps.gunner.ListGuns.ElementAt(slot).Value.CurrentAmmo.ToString();
							}
						}
						else
						{
							// Slot 2 and above map to the grenade UI list from index 0, matching
							// FireWeaponItem.
							slot -= 2;
							
							listSlotGrenadeUI [slot].sprite = item.GetComponent<SpriteRenderer> ().sprite;
							listSlotGrenadeUI [slot].color = new Color 
							(
								(float)255 / 255,
								(float)255 / 255,
								(float)255 / 255,
								(float)255 / 255
							);
							if (slot < listSlotGrenadeUI.Count && slot < carProps.gunner.ListGrenadeItem.Count)
							{
								listSlotGrenadeUI[slot].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = carProps.gunner.ListGrenadeItem.ElementAt(slot).Value.CurrentAmmo.ToString();

                                if (getItemSound != null)
                                {
									GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
                                    GetComponent<AudioSource>().PlayOneShot(getItemSound, CustomMusicController.VOLUME_GET_ITEM);
                                }
							}
						}
				
                        //Collide FX
                        var colledFXItem = PoolManager.Pools[DefinedPoolName.GET_ITEM_FX].Spawn(item.collideFx);
                        colledFXItem.SetParent(trans);
                        colledFXItem.localPosition = new Vector3(0, 2f, 0);

                        var weaponRecord = SGConfigManager.configItem.GetItemById(item.id);
                        if (weaponRecord != null)
                            ManualSingletonMono<SGHUDTextManager>.Instance.AddTextGetItem(weaponRecord.itemName);

                        // ẩn bạn
                        ManualSingletonMono<SpawnManager>.Instance.DestroyItem(item.gameObject);
					}
					break;
					
				// Support items are always consumed, even if neither HP nor damage is boosted.
				case ItemType.Support:

                    //Sound
                    if (getItemSound != null)
                    {
						GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
                        GetComponent<AudioSource>().PlayOneShot(getItemSound, CustomMusicController.VOLUME_GET_ITEM);
                    }
                    //Collide FX
                    var collFXItem = PoolManager.Pools[DefinedPoolName.GET_ITEM_FX].Spawn(item.collideFx);
                    collFXItem.SetParent(trans);
                    collFXItem.localPosition = new Vector3(0, 2f, 0);

                    if (item.recoverHP_Percent > 0)
					{
						// The heal is the larger of the item's own amount and the configured share
						// of maxHP. For example, with maxHP 1000, a share of 0.3 and an item value
						// of 50, the heal is 300, plus moreSupport, clamped to maxHP.
						var hpPlus = Mathf.Max((int)item.recoverHP_Percent, (int)(maxHP * SGConfigManager.configUtility.record.medkitHpPercent));

                        CurrentHP = (short)Mathf.Clamp((currentHP + hpPlus + carProps.moreSupport), 0, maxHP);
					}
					
					if (item.highDamage > 0)
					{
						//High damage for normal guns only
						//guns and rockets
						carProps.gunner.OnBuffDamageByItem(item.highDamage);

						// The power-up effect is created once, under the mesh particle holder if
						// there is one, and reused on later pickups.
						if(carProps.highDamage == null)
						{
                            if (carProps.meshParticle != null)
                            {
                                carProps.highDamage = SGGameObjectUtils.LoadGameObject(carProps.meshParticle.transform, "Prefabs/Effects/Power_Up");
                            }
                            else
                            {
                                carProps.highDamage = SGGameObjectUtils.LoadGameObject(carProps.particlesContainer, "Prefabs/Effects/Power_Up");
                            }
                        }
                        //For change skin mesh (include guard effect?)
                        if (carProps.meshParticle != null)
                        {
                            carProps.meshParticle.SetActive(true);
                        }
                        carProps.highDamage.SetActive(true);

						// Cancelling first means a second pickup restarts the buff timer instead
						// of leaving the earlier timer to end it early.
						CancelInvoke("InvokeDisableBuffDamage");
						Invoke("InvokeDisableBuffDamage", item.duration);
						
					}

                    var record = SGConfigManager.configItem.GetItemById(item.id);
                    if (record != null)
                        ManualSingletonMono<SGHUDTextManager>.Instance.AddTextGetItem(record.itemName);

                    // ẩn bạn
                    ManualSingletonMono<SpawnManager>.Instance.DestroyItem(item.gameObject);
					
					break;
			}
		}
	}

	/// <summary>
	/// Keeps the radar list in step with lock changes. A target is added only if it is alive and
	/// not already listed, and its health bar is shown; removal hides the bar again.
	/// </summary>
	protected override void OnLockedTarget(bool isLock, Transform targetObj)
	{
		var targetController = targetObj.GetComponent<BaseController>();
		
		if (isLock)
		{
			if (!carProps.listRadarTarget.Contains(targetObj) && targetController.GetCurrentHP > 0)
			{
				carProps.listRadarTarget.Add(targetObj);
				
				if (targetController.carProps.healthBarTrans != null)
				{
					targetController.carProps.healthBarTrans.GetComponent<Image>().enabled = true;
					targetController.carProps.healthBarTrans.transform.GetChild(0).GetComponent<Image>().enabled = true;
				}
			}
		}
		else
		{
			if (carProps.listRadarTarget.Contains(targetObj))
			{
				carProps.listRadarTarget.Remove(targetObj);
				
				if (targetController.carProps.healthBarTrans != null)
				{
					targetController.carProps.healthBarTrans.GetComponent<Image>().enabled = false;
					targetController.carProps.healthBarTrans.transform.GetChild(0).GetComponent<Image>().enabled = false;
				}
			}
		}
	}

	void OnShowEmoticon(int id)
	{
		// Shows the chosen emoticon id on the local player's emoticon display.
		ManualSingletonMono<EmoticonUI>.Instance.emoPlayerMe.ID = id;
		ManualSingletonMono<EmoticonUI>.Instance.emoPlayerMe.gameObject.SetActive(true);
	}

	// out match instantly
	void InvokeShowResult()
	{
		//Lose
		ManualSingletonMono<PracticeUI>.Instance.ShowResult (countKilled);
	}
	
	// disable buff item
	void InvokeDisableBuffDamage()
	{
		// Run by Invoke from OnGetItem after the item's duration; reverses the gun damage buff and
		// hides both power-up effects.
		carProps.gunner.OnResetBuffDamageItem();
		
		if (carProps.meshParticle != null)
			carProps.meshParticle.SetActive(false);
		
		if (carProps.highDamage != null)
			carProps.highDamage.SetActive(false);
	}
	
	/// <summary>
	/// Assigns the configs.
	/// </summary>
	public override void AssignConfigs() 
	{
		base.AssignConfigs();
		// Goes through the CurrentHP setter, so HP is filled only while currentHP is nonzero, and
		// the UI and HP event are refreshed.
		CurrentHP = maxHP;
	}

	/// <summary>
	/// Same wrap-around cycling as the Tab key, sharing idxSkill: with 4 skills it goes 3 to 0.
	/// </summary>
	public void TestChangeSupportSkill()
	{
		idxSkill++;
        if (idxSkill >= carProps.skillManager.supportSkills.Count)
			idxSkill = 0;
        carProps.skillManager.SetSupportSkillByID(idxSkill, gameObject);
	}

	public void AutoRegenHP(float intervalRegen)
    {
        // The first tick comes after 5 seconds and then every intervalRegen seconds. Each call
        // adds another repeating invoke, and nothing shown here cancels it.
        InvokeRepeating("InvokeAutoRegenHP", 5f, intervalRegen);
    }

    void InvokeAutoRegenHP()
    {
        // Uses the setter, so regen stops at maxHP and never revives a car at 0 HP.
        CurrentHP += carProps.autoRegenHP;
    }
}
