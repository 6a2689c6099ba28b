/*
 * Runs a computer-controlled car in two modes, chosen in Awake by whether a MainGameObserver
 * exists (isBotOnline). Awake builds the floating health bar and the skills, and Start scales
 * weapon damage and max HP by damagePercent and hpPercent. Each Update picks the nearest live
 * target from listRadarTarget and fires the main gun and the skill guns at it. OnLockedTarget
 * keeps that list in step with the radar. Hits go through one damage formula: offline they lower
 * CurrentHP, while online they are only added to lastHitId and totalDamage. OnDie wrecks the car
 * and schedules InvokeRespawn three seconds later to remove it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PathologicalGames;

public class AIController : BaseController
{
    /// <summary>
    /// When true, Update's locked-target branch cancels main-gun fire instead of firing.
    /// </summary>
    [HideInInspector]
    public bool isStunned;
    /// <summary>
    /// Blocks both the per-frame ListGuns firing in Update and FireSpecialGun.
    /// </summary>
    [HideInInspector]
    public bool isDisableSkill;

    public ushort countKill;
    public ushort countDead;
    public ushort countAssist;
    /// <summary>
    /// OnDie compares this with the killer's curKillStreak: at 3 or more, with the killer's streak
    /// below it, the kill notice gets its flag set.
    /// </summary>
    public ushort maxKillStreak;
    public ushort curKillStreak;
    public byte team;

    /// <summary>
    /// Read in OnDie to find the killer, first among unetPlayers and then among the online bots.
    /// </summary>
    public uint killerId;
    /// <summary>
    /// Online mode records the hitter here, and adds to totalDamage, instead of lowering CurrentHP.
    /// </summary>
    public uint lastHitId;
    /// <summary>
    /// Set only when the locked target is the local player's PlayerControllerNetwork.
    /// </summary>
    public uint targetId;
    public short totalDamage;

    /// <summary>
    /// Shown in the nickname text in Start and passed as the victim name in kill notices.
    /// </summary>
    public string nickName = "ENEMY";
	/// <summary>
	/// Filled in Start from the character config, in lowercase; it stays empty when carID has no
	/// config record.
	/// </summary>
	public string charName = string.Empty;
    public byte level = 1;

    [HideInInspector]
    public CarAI carAI;

    /// <summary>
    /// Multiplier on weapon damage. Start applies it to each main gun's kinetic damage, and
    /// HandleOnAddedWeaponItem applies it to guns picked up later. With 1.5, a kinetic damage of
    /// 100 becomes 150.
    /// </summary>
    [HideInInspector]
    public float damagePercent = 1;
    /// <summary>
    /// Multiplier on maxHP, applied in Start after AssignConfigs. With maxHP 650 and 0.8, the
    /// result is 520.
    /// </summary>
    [HideInInspector]
    public float hpPercent = 1;

    /// <summary>
    /// Set once in Awake. It decides whether damage lowers HP locally or is only recorded, and how
    /// items and the dead car are removed.
    /// </summary>
    bool isBotOnline;

    /// <summary>
    /// The setter clamps to [0, maxHP] and mirrors the ratio into the bar fill. With maxHP 400,
    /// setting 500 stores 400 (fill 1), and setting -20 stores 0 (fill 0). Reaching 0 here does not
    /// call OnDie. A value equal to the stored one skips the update.
    /// </summary>
    public short CurrentHP
    {
        get { return currentHP; }
        set 
        {
            if(currentHP != value)
            {
                currentHP = value;
                currentHP = (short)Mathf.Clamp(currentHP, 0, maxHP);
                float per = (float)currentHP / (float)maxHP;
                if(carProps.healthBarTrans != null)
                {
                    carProps.healthBarImage.fillAmount = per;
                }
            }
        }
    }
    /// <summary>
    /// Shield visibility follows the sign of guard: any value at or below 0, including negative
    /// leftovers from damage, hides it.
    /// </summary>
    public short Guard
    {
        get { return guard; }
        set 
        { 
            guard = value;
            if(guard <= 0)
            {
                carProps.shield.SetActive(false);
            }else
            {
                carProps.shield.SetActive(true);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Fixed for the object's lifetime, so a car spawned before the observer exists stays in
        // offline mode.
        isBotOnline = MainGameObserver.Instance != null;
        carAI = GetComponent<CarAI>();
        id = 1;
        // Each car gets its own manager instances, which Update ticks by hand while the car is
        // alive.
        carProps.skillManager = ScriptableObject.CreateInstance<SkillManager>();
        carProps.statusEffectManager = ScriptableObject.CreateInstance<StatusEffectManager>();
		// The bar exists only when an object tagged CameraCanvas is present. Otherwise
		// healthBarTrans stays null, and every later UI step checks it and skips.
		carProps.cameraCanvas = GameObject.FindGameObjectWithTag("CameraCanvas");
        if(carProps.cameraCanvas != null)
        {
            carProps.healthBarTrans = SGGameObjectUtils.LoadGameObject("Prefabs/GameStuffs/HealthBar").transform;
            // The bar is parented to the camera canvas, not to the car, so it does not go away
            // with the car; OnDestroy and OnDie destroy it explicitly.
            carProps.healthBarTrans.SetParent(carProps.cameraCanvas.transform);
            carProps.healthBarTrans.position = carProps.com.transform.position;
            carProps.healthBarTrans.localScale = Vector3.one;
            carProps.healthBarTrans.gameObject.SetActive(true);
            // Both the background and the fill image start disabled, so the bar object is active
            // but not drawn.
            carProps.healthBarTrans.GetComponent<Image>().enabled = false;
            carProps.healthBarImage = carProps.healthBarTrans.GetChild(0).GetComponent<Image>();
			carProps.healthBarImage.enabled = false;
			// The nickname text and emoji sit under the bar, so they follow its per-frame
			// position.
			carProps.nicknameTrans = carProps.healthBarTrans.FindChild("TextNickname");
			carProps.emojiOnNickname = carProps.nicknameTrans.FindChild("emoji").GetComponent<EmoticonController>();
        }

        // All support and passive skills are added before Apply, which runs once after them.
        carProps.skillManager.AddSupportSkillByID(0, this.gameObject);
    	carProps.skillManager.AddSupportSkillByID(2, this.gameObject);
        carProps.skillManager.AddSupportSkillByID(3, this.gameObject);
        // The passive skill is chosen by casting typePassiveSkill to its integer ID.
        carProps.skillManager.AddPassiveSkillByID((int)carProps.typePassiveSkill, this.gameObject);

        carProps.skillManager.Apply();

        // Guns added later through items receive the same damagePercent scaling as the starting
        // guns.
        carProps.gunner.OnAddedWeaponItem += HandleOnAddedWeaponItem;
    }


    /// <summary>
    /// Runs as a coroutine. AssignConfigs must come first because it can overwrite maxHP (tutorial
    /// or bot property), and hpPercent is then applied on top of that value.
    /// </summary>
    IEnumerator Start ()
	{
        AssignConfigs();
        // Only kinetic damage of the starting main guns is scaled here; picked-up guns are scaled
        // in HandleOnAddedWeaponItem.
        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            carProps.gunner.mainGuns[i].bullet.kineticDamage = (short)(carProps.gunner.mainGuns[i].bullet.kineticDamage * damagePercent);
        }
        maxHP = (short)(maxHP * hpPercent);
        // Fills HP after scaling, so the bar starts full.
        CurrentHP = maxHP;

        // Waits one frame, so the nickname, tag-based colours and bar position use the values as
        // they stand after that frame.
        yield return null;

        carProps.nickname = nickName;
        if(carProps.nicknameTrans != null)
        {
            carProps.nicknameTrans.GetComponent<Text>().text = nickName;
        }
        // Ally bars turn green, and Enemy bars and names turn red. Cars with any other tag keep
        // the prefab colours.
        if (CompareTag("Ally"))
        {
			if(carProps.healthBarTrans != null)
			{
            	carProps.healthBarImage.color = Color.green;
			}
        }
        else if (CompareTag("Enemy"))
        {
			if(carProps.healthBarTrans != null)
			{
            	carProps.healthBarImage.color = ColorUtils.ColorRegenRed;
			}
			if(carProps.nicknameTrans != null)
			{
	            carProps.nicknameTrans.GetComponent<Text>().color = ColorUtils.ColorRegenRed;
			}
        }
        if (carProps.healthBarTrans != null)
        {
            // Places the bar 1.5 units above the car's com point; Update repeats this every frame.
            carProps.healthBarTrans.position = carProps.com.transform.position + new Vector3(0, 1.5f, 0);
        }

		ConfigCharacterRecord conf = SGConfigManager.configCharacter.GetCharByID(carID);
		if(conf != null)
		{
			charName = conf.characterName.ToLower();
		}
    }


    /// <summary>
    /// Needed because the bar and nickname live under the camera canvas. After OnDie has destroyed
    /// them, Unity's overloaded null check treats them as null, so these branches are skipped.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (carProps.healthBarTrans != null)
        {
            Destroy(carProps.healthBarTrans.gameObject);
        }
		if (carProps.nicknameTrans != null)
		{
			Destroy(carProps.nicknameTrans.gameObject);
		}
    }

    /// <summary>
    /// A dead car does nothing, not even skill or status-effect ticks.
    /// </summary>
    void Update()
    {
        if (carProps.IsDie)
        {
            return;
        }

        carProps.skillManager.Update();
        carProps.statusEffectManager.Update();

        if (carProps.healthBarTrans != null)
        {
            carProps.healthBarTrans.position = carProps.com.transform.position + new Vector3(0, 1.5f, 0);
        }


        // Target selection: drop stale or dead entries, then lock onto the closest remaining one.
        if (carProps.listRadarTarget.Count > 0)
        {
            // A far-away seed, so the first valid target always beats it. Later candidates are
            // measured against the previous winner's collider centre.
            Vector3 posNearest = new Vector3(1000000f, 0, 0);

            // This becomes true only when a valid target is chosen this frame; otherwise the else
            // branch clears carTargeted.
            bool isLocked = false;
            // Iterates backwards so that RemoveAt(i) does not shift entries that are still to be
            // visited.
            for (int i = carProps.listRadarTarget.Count - 1; i >= 0; i--)
			{
				if(carProps.listRadarTarget[i] == null)
				{
					carProps.listRadarTarget.RemoveAt(i);
					continue;
				}

                if (carProps.listRadarTarget[i].GetComponent<BaseController>() != null)
                {
                    var target = carProps.listRadarTarget[i].GetComponent<BaseController>();
					// BaseController targets count online, or offline only when tagged Player, so
					// other offline AI cars are never chosen.
					if(isBotOnline || target.CompareTag("Player"))
					{
						// Targets that are dead or whose position has left the radar collider's
						// bounds are dropped from the list.
						if(target == null || target.GetCurrentHP <= 0
						   || !carProps.radarCol.bounds.Contains(target.transform.position))
						{
							carProps.listRadarTarget.Remove(target.transform);
							continue;
						}
	                    
	                    // Keeps the closest target seen so far. With the gunner at the origin, A
	                    // at distance 10 beats the seed, then B at 6 beats A's centre at about 10,
	                    // so B is locked.
	                    if (carProps.gunner != null && Vector3.Distance(carProps.gunner.transform.position, target.transform.position) 
	                        < Vector3.Distance(carProps.gunner.transform.position, posNearest))
	                    {
	                        posNearest = target.carProps.refColliders.bounds.center;
	                        carTargeted = target.carProps.com;
	                        isLocked = true;
	                    }
					}
                }
                else if (carProps.listRadarTarget[i].GetComponent<BaseControllerNetwork>() != null)
                {
                    var target = carProps.listRadarTarget[i].GetComponent<BaseControllerNetwork>();
                    if (target == null || target.currentHP <= 0
                        || !carProps.radarCol.bounds.Contains(target.transform.position))
                    {
                        carProps.listRadarTarget.Remove(target.transform);
                        continue;
                    }

                    if (carProps.gunner != null && Vector3.Distance(carProps.gunner.transform.position, target.transform.position)
                        < Vector3.Distance(carProps.gunner.transform.position, posNearest))
                    {
                        posNearest = target.carProps.refColliders.bounds.center;
                        carTargeted = target.carProps.com;
                        isLocked = true;
                    }
                }
            }

            if (isLocked)
            {
                if (!isStunned && carTargeted != null)
                {
                    // Records targetId only when the chosen car is the local player's network car.
                    if (carTargeted.root.GetComponent<PlayerControllerNetwork>() != null)
                    {
                        var target = carTargeted.root.GetComponent<PlayerControllerNetwork>();
                        if (target.isLocalPlayer)
                        {
                            targetId = target.unetId;
                        }
                    }
                    FireMainGun();
                    if (!isDisableSkill)
                    {
                        // Every gun in ListGuns that can fire does so. The direction is the car's
                        // own rotation; the target transform is passed separately.
                        var _target = carTargeted == null ? null : carTargeted.gameObject;
                        var _targetTrans = _target == null ? null : _target.transform;
                        var dirShoot = this.trans.rotation;
                        foreach (var gun in carProps.gunner.ListGuns)
                        {
                            if (gun.Value.isCanFire())
                            {
                                gun.Value.Fire(carProps.itemWeaponTrans.position, dirShoot, _targetTrans, carProps.listIgnoreCol, false);
                            }
                        }
                    }
                }
                else
                {
                    // A stunned car, or a lost target, stops main-gun fire while keeping its lock.
                    CancelFireMainGun();
                }
            }
            else
            {
                // No valid target was found this frame, so the lock is cleared and fire stops.
                carTargeted = null;
                CancelFireMainGun();
            }
        }
        else
        {
            // With an empty radar list, the main guns are turned back to face along trans.forward.
            carTargeted = null;
            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.LookRotation(trans.forward);
            }
        }
    }

    /// <summary>
    /// Requires carTargeted to be non-null, with CarProperties on its root; Update calls this only
    /// after a lock. Each main gun is aimed at the target's collider centre, then the gunner fires.
    /// </summary>
    public override void FireMainGun()
    {
        base.FireMainGun();

        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            carProps.gunner.mainGuns[i].transform.LookAt(carTargeted.root.GetComponent<CarProperties>().refColliders.bounds.center);
        }
        carProps.gunner.FireMainGun(carTargeted, carProps.listIgnoreCol);
    }

    public override void CancelFireMainGun()
    {
        base.CancelFireMainGun();

        // Every main gun cancels separately, as well as the base behaviour.
        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            carProps.gunner.mainGuns[i].CancelFire();
        }
    }

    /// <summary>
    /// Aims from the special skill's position toward the target when there is one, and otherwise
    /// uses the untargeted overload.
    /// </summary>
    public override void FireSpecialGun()
    {
        if (isDisableSkill)
        {
            return;
        }
        base.FireSpecialGun();
        var _target = carTargeted == null ? null : carTargeted.gameObject;
        var _targetTrans = _target == null ? null : _target.transform;
        if (_targetTrans != null)
        {
            var dirShoot = Quaternion.LookRotation(_targetTrans.position - carProps.gunner.specialSkill.transform.position);
            carProps.gunner.UseSpecialSkill(_targetTrans.root, dirShoot, carProps.listIgnoreCol, false);
        }else
        {
            carProps.gunner.UseSpecialSkill(carProps.listIgnoreCol, false);
        }
    }

    /// <summary>
    /// Weapons are consumed only if AddGunItemPrefab accepted them (gunId not -1), while support
    /// items are always consumed. Online, removal goes through the local player's network command
    /// by netId; otherwise SpawnManager destroys the item.
    /// </summary>
    protected override void OnGetItem (BaseItem item)
	{
		var prefabName = item.itemNamePrefab;
		var itemType = item.itemType;

		switch(itemType)
		{
		case ItemType.Weapon:
			int gunId = AddGunItemPrefab(prefabName, id, item.amount);
			if(gunId != -1)
			{
                if (isBotOnline && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.CallCmdDestroyItem(item.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId.Value);
                }else
                {
			        ManualSingletonMono<SpawnManager>.Instance.DestroyItem(item.gameObject);
                }
			}
			break;
        case ItemType.Support:
            if (item.recoverHP_Percent > 0)
            {
                // Adds the value directly as HP points, clamped to maxHP. With maxHP 400: 300 plus
                // 50 gives 350, and 380 plus 50 gives 400.
                CurrentHP = (short)Mathf.Clamp(currentHP + item.recoverHP_Percent, 0, maxHP);
            }
            if (item.highDamage > 0f)
            {
                carProps.gunner.OnBuffDamageByItem(item.highDamage);
                if (carProps.highDamage == null)
                {
                    if(carProps.meshParticle != null)
                    {
                        carProps.highDamage = SGGameObjectUtils.LoadGameObject(carProps.meshParticle.transform, "Prefabs/Effects/Power_Up");
                    }else
                    {
                        carProps.highDamage = SGGameObjectUtils.LoadGameObject(carProps.particlesContainer, "Prefabs/Effects/Power_Up");
                    }
                }
                if (carProps.meshParticle != null)
                {
                    carProps.meshParticle.SetActive(true);
                }
                carProps.highDamage.SetActive(true);

                // Restarting the timer means a second buff picked up during the first lasts its
                // own full duration. Without the cancel, the earlier timer would end it early.
                CancelInvoke("InvokeDisableBuffDamage");
                Invoke("InvokeDisableBuffDamage", item.duration);
            }
            if (isBotOnline && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.CallCmdDestroyItem(item.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId.Value);
            }else
            {
                ManualSingletonMono<SpawnManager>.Instance.DestroyItem(item.gameObject);
            }
            break;
		}
	}
	
    /// <summary>
    /// Damage is the kinetic part plus the explosive part plus totalExtraDamage, clamped to [0,
    /// 9999]. Each part is the base value plus per-bonus extras of base times rate.
    /// </summary>
    public override void OnCarDamageByBullet(BaseProjectile projectile, bool isAOEDamage = false)
    {
        short damage = 0;
        #region check BonusDamage
        bool checkMercilessDamage = false;
        // The merciless bonus applies when the current HP fraction is at or below
        // belowHPCondition. For example, 80 of 400 gives 0.2, which passes a 0.25 condition.
        if (projectile.mercilessSkill.HasValue)
        {
            float percentHP_tmp = (float)currentHP / (float)maxHP;
            MercilessSkillProp tmp = (MercilessSkillProp)projectile.mercilessSkill;
            if (percentHP_tmp <= tmp.belowHPCondition)
            {
                checkMercilessDamage = true;
            }
        }
        bool checkOpportunistDamage = false;
        // The opportunist bonus applies whenever any status effect is active on this car.
        if (carProps.statusEffectManager.dictEffects.Count > 0)
        {
            checkOpportunistDamage = true;
        }
        #endregion
        if (projectile.kineticDamage > 0)
        {
            // Each bonus is truncated to short separately before summing. Take kinetic 100,
            // burning rate 0.5, no sneak, merciless 0.3 and opportunist 0.2: the total is 100 + 50
            // + 0 + 30 + 20 = 200.
            damage += (short)(projectile.kineticDamage
                            + (short)(carProps.isBurning ? projectile.kineticDamage * projectile.rateBurningDamage : 0)
                            + (short)(projectile.isSneakDamage ? projectile.kineticDamage * projectile.rateSneakDamage : 0)
                            + (short)(checkMercilessDamage ? projectile.kineticDamage * ((MercilessSkillProp)projectile.mercilessSkill).value : 0f)
                            + (short)(checkOpportunistDamage ? projectile.kineticDamage * projectile.opportunistDamage : 0));

            if (projectile is MachineProjectile)
            {
                // MachineProjectile adds a share of this car's maxHP: percentDamage 0.02 on maxHP
                // 400 adds 8.
                damage += (short)(maxHP * ((MachineProjectile)projectile).percentDamage);
            }
        }

        if (projectile.explosiveDamage > 0)
        {
            damage += (short)(projectile.explosiveDamage
                            + (short)(carProps.isBurning ? projectile.explosiveDamage *projectile.rateBurningDamage : 0)
                            + (short)(projectile.isSneakDamage ? projectile.explosiveDamage * projectile.rateSneakDamage : 0)
                            + (short)(checkMercilessDamage ? projectile.explosiveDamage * ((MercilessSkillProp)projectile.mercilessSkill).value : 0f) 
                            + (short)(checkOpportunistDamage ? projectile.explosiveDamage * projectile.opportunistDamage : 0));
            // Only explosive damage pushes the car, through the base overload that takes the
            // projectile.
            OnTakeForceImpact(projectile, trans.position);
        }

        damage += projectile.totalExtraDamage;

        // Caps the shown and applied number; negative totals become 0.
        damage = (short)Mathf.Clamp(damage, 0, 9999);
        // Machine projectiles show no floating damage number.
        if (!(projectile is MachineProjectile))
        {
            SGHUDTextManager.Instance.AddText(damage.ToString(), carProps.refColliders.transform);
        }

        // Online, HP is left unchanged here. A hit is recorded only when its owner is the local
        // player or a known bot; hits from other players are not recorded.
        if (isBotOnline)
        {
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(projectile.OwnerId))
            {
                if (projectile.OwnerId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId)
                {
                    lastHitId = Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId;
                    totalDamage += damage;
                }
            }
            else
            {
                var foundBot = BotUnetManager.Instance.listBotCarController.Find(r => r.id == projectile.OwnerId);
                if (foundBot != null)
                {
                    lastHitId = foundBot.id;
                    totalDamage += damage;
                }
            }
        }else
        {
            // Offline, the setter clamps HP at 0. A projectile with OwnerId 0 is handled through
            // SpawnManager's player, whose lock-target animation restarts from its first frame.
            CurrentHP = (short)(CurrentHP - damage);
            if (projectile.OwnerId == 0 && ManualSingletonMono<SpawnManager>.Instance != null)
            {
                if (!ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.enabled)
                {
                    ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.enabled = true;
                }
                ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.Play("target_anim", -1, 0);

                // Ambulance passive: a direct (non-AOE) missile hit heals the player by damage
                // times hpAbsorb, so 120 times 0.25 heals 30.
                if (projectile.isMissileType() && !isAOEDamage && ManualSingletonMono<SpawnManager>.Instance.player.carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                {
                    var skill = ManualSingletonMono<SpawnManager>.Instance.player.carProps.skillManager.passiveSkill;
                    if (skill is AmbulancePassiveSkill)
                    {
                        float hpAbsorb = ((AmbulancePassiveSkill)skill).hpAbsorb;
                        if (hpAbsorb > 0)
                        {
                            ManualSingletonMono<SpawnManager>.Instance.player.CurrentHP = (short)(ManualSingletonMono<SpawnManager>.Instance.player.CurrentHP + (short)(damage * hpAbsorb));
                            ((AmbulancePassiveSkill)skill).fx.GetComponent<ParticleSystem>().Play();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Uses the same bonus formula, without the MachineProjectile share, the force impact or the
    /// HUD number, and subtracts the result from Guard. Damage beyond the remaining guard is not
    /// passed on to HP here.
    /// </summary>
    public override void OnShieldDamageByBullet(BaseProjectile projectile)
    {
        short damage = 0;
        #region check BonusDamage
        bool checkMercilessDamage = false;
        if (projectile.mercilessSkill.HasValue)
        {
            float percentHP_tmp = (float)currentHP / (float)maxHP;
            MercilessSkillProp tmp = (MercilessSkillProp)projectile.mercilessSkill;
            if (percentHP_tmp <= tmp.belowHPCondition)
            {
                checkMercilessDamage = true;
            }
        }
        bool checkOpportunistDamage = false;
        if (carProps.statusEffectManager.dictEffects.Count > 0)
        {
            checkOpportunistDamage = true;
        }
        #endregion
        if (projectile.kineticDamage > 0)
        {
            damage += (short)(projectile.kineticDamage
                            + (short)(carProps.isBurning ? projectile.kineticDamage * projectile.rateBurningDamage : 0)
                            + (short)(projectile.isSneakDamage ? projectile.kineticDamage * projectile.rateSneakDamage : 0)
                            + (short)(checkMercilessDamage ? projectile.kineticDamage * ((MercilessSkillProp)projectile.mercilessSkill).value : 0f)
                            + (short)(checkOpportunistDamage ? projectile.kineticDamage * projectile.opportunistDamage : 0));
        }

        if (projectile.explosiveDamage > 0)
        {
            damage += (short)(projectile.explosiveDamage
                            + (short)(carProps.isBurning ? projectile.explosiveDamage * projectile.rateBurningDamage : 0)
                            + (short)(projectile.isSneakDamage ? projectile.explosiveDamage * projectile.rateSneakDamage : 0)
                            + (short)(checkMercilessDamage ? projectile.explosiveDamage * ((MercilessSkillProp)projectile.mercilessSkill).value : 0f)
                            + (short)(checkOpportunistDamage ? projectile.explosiveDamage * projectile.opportunistDamage : 0));
        }

        damage += projectile.totalExtraDamage;

        damage = (short)Mathf.Clamp(damage, 0, 9999);

        Guard -= damage;

        if (isBotOnline)
        {
			// Online, the lock-target animation plays only when the local player fired and has a
			// network car.
			if(projectile.OwnerId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId
               && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.enabled = true;
                Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.Play("target_anim", -1, 0);
            }
        }else
        {
            if (projectile.OwnerId == 0)
            {
                ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.enabled = true;
                ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.Play("target_anim", -1, 0);
            }
        }
    }

    /// <summary>
    /// The shield absorbs the whole AOE hit while guard is positive; otherwise the hit goes to HP,
    /// flagged as AOE so the Ambulance heal is skipped.
    /// </summary>
    protected override void OnTakeDamageAOE(BaseProjectile projectile)
    {
        if (guard > 0)
        {
            OnShieldDamageByBullet(projectile);
        }else
        {
            OnCarDamageByBullet(projectile, true);
        }
    }

    /// <summary>
    /// Unlike the bullet path, online mode records _ownerId as lastHitId without checking who the
    /// owner is. The HUD number shows whenever damage is positive.
    /// </summary>
    public override void OnTakeForceImpact(short _damage, Vector3 posExplosion, float powerImpact, float radiusImpact, float upwardsModifier, uint _ownerId)
    {
        base.OnTakeForceImpact(_damage, posExplosion, powerImpact, radiusImpact, upwardsModifier, _ownerId);
        if (_damage > 0)
        {
            if (isBotOnline)
            {
                lastHitId = _ownerId;
                totalDamage += _damage;
            }else
            {
                CurrentHP = (short)(CurrentHP - _damage);
            }
            SGHUDTextManager.Instance.AddText(_damage.ToString(), carProps.refColliders.transform);
        }
    }

    public override void OnDie()
    {
        // Set first, so Update stops immediately.
        carProps.IsDie = true;
        if (isBotOnline)
        {
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId))
            {
                var player = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet;
                bool isBotShow = false;
                // In team modes (gameMode above SoloDeathMatch), the notice is shown when the
                // killer is on the local player's team; otherwise only when the local player is
                // the killer.
                if (MainGameObserver.gameMode > GameMode.SoloDeathMatch)
                {
                    isBotShow = player.team == Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.team;
                }else
                {
                    isBotShow = killerId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId;
                }
				ManualSingletonMono<MainGameNotification>.Instance.AddNotificationObject(MainGameNotification.TypeNotice.KILL,
				                                                                         player.nickName, player.charName, null, nickName, charName, isBotShow);
                bool checkKilledNotice = false;
                // Example: a victim with maxKillStreak 5, killed by a player on a streak of 1,
                // gives a notice with the flag true.
                if (maxKillStreak >= 3 && player.curKillStreak < maxKillStreak)
                {
                    checkKilledNotice = true;
                }
                if (checkKilledNotice)
                {
                    ManualSingletonMono<MainGameNotification>.Instance.AddKillNotice(killerId, player.curKillStreak, player.nickName, nickName, player.charName, null, charName, true, isBotShow);
                }else
                {
                    ManualSingletonMono<MainGameNotification>.Instance.AddKillNotice(killerId, player.curKillStreak, player.nickName, nickName, player.charName, null, charName, false, isBotShow);
                }
            }
            else
            {
                var botController = BotUnetManager.Instance.listBotCarController.Find(r => r.id == killerId);
                if (botController != null)
                {
                    bool isBotShow = false;
                    if (MainGameObserver.gameMode > GameMode.SoloDeathMatch)
                    {
                        isBotShow = botController.team == Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.team;
                    }
                    else
                    {
                        isBotShow = killerId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId;
                    }
                    ManualSingletonMono<MainGameNotification>.Instance.AddNotificationObject(MainGameNotification.TypeNotice.KILL,
                                                                                             botController.nickName, botController.charName, null, nickName, charName, isBotShow);
                    bool checkKilledNotice = false;
                    if (maxKillStreak >= 3 && botController.curKillStreak < maxKillStreak)
                    {
                        checkKilledNotice = true;
                    }
                    if (checkKilledNotice)
                    {
                        ManualSingletonMono<MainGameNotification>.Instance.AddKillNotice(killerId, botController.curKillStreak, botController.nickName, nickName, botController.charName, null, charName, true, isBotShow);
                    }
                    else
                    {
                        ManualSingletonMono<MainGameNotification>.Instance.AddKillNotice(killerId, botController.curKillStreak, botController.nickName, nickName, botController.charName, null, charName, false, isBotShow);
                    }
                }else
                {
                    // A killerId that matches neither a player nor a bot produces no notice, only
                    // a logged error.
                    Debug.LogErrorFormat("Cannot find killerID = {0}", killerId);
                }
            }
        }else
        {
			// Offline, the kill is credited to SpawnManager's player, and the voice clip is loaded
			// once and then kept.
			var player = ManualSingletonMono<SpawnManager>.Instance.player;
            if (player != null)
            {
                player.CountKilled ++;
                if (voice == null)
                {
                    voice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(player.carID)[2]]);
                }
                CustomMusicController.instance.Play3DSFX(voice, player.transform.position, 0, true, CustomMusicController.VOLUME_SFX);    
            }
        }
        if(explosionSound != null)
        {
            GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
            GetComponent<AudioSource>().PlayOneShot(explosionSound, CustomMusicController.VOLUME_SFX);    
        }

        // Turns off driving, weapons, AI, collisions, wheels, shield and radar, so the wreck
        // neither acts nor is targeted.
        carController.enabled = false;

        carProps.gunner.gameObject.SetActive(false);
        if (carAI != null)
        {
            carAI.enabled = false;
        }
        carProps.refColliders.enabled = false;
        carProps.refWheelHubs.SetActive(false);
        carProps.shield.SetActive(false);
        carProps.radarCol.enabled = false;

        carController.rigid.velocity = Vector3.zero;
        carController.antiRoll = 0;
        // Stopped and made kinematic, so the body stays in place while the pieces fly off.
        carController.rigid.isKinematic = true;
        // The explosion effect comes from the COLLIDE_HIT pool rather than a fresh instance.
        var fx = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn("CW_carExplosion");
        fx.position = trans.position;

        // Removed now rather than at OnDestroy, so the bar disappears when the car dies.
        if (carProps.healthBarTrans != null)
        {
            Destroy(carProps.healthBarTrans.gameObject);
        }
        if (carProps.nicknameTrans != null)
        {
            Destroy(carProps.nicknameTrans.gameObject);
        }

        carProps.particleBurning.SetActive(true);

        if (carProps.bodyMesh != null)
        {
            carProps.particleBurning.transform.SetParent(carProps.bodyMesh.transform);
            carProps.particleBurning.transform.position = carProps.bodyMesh.transform.position;         
        }
        carProps.particleBurning.transform.localScale = Vector3.one;

        // Each mesh piece gets a rigidbody, reusing any existing one, and a box collider. It is
        // then thrown outward with force 400 from the car's position, radius 5 and upward modifier
        // 3.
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
                    rigid.mass = 1f;
                    rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    // Divides the fitted collider size by 1.2, so a size of 1.2 becomes 1.0.
                    carProps.carMeshes[i].gameObject.AddComponent<BoxCollider>().size /= 1.2f;
                    rigid.AddExplosionForce(400, trans.position, 5f, 3, ForceMode.Acceleration);
                }
            }
        }

        if (carProps.bodyMesh != null && carProps.swiftShadowComp != null)
        {
            if (carProps.checkRenderSwiftComp != null)
            {
                carProps.checkRenderSwiftComp.enabled = false;
            }
            carProps.swiftShadowComp.enabled = false;
        }

        // Removal, not a respawn of this car, happens three seconds after death.
        Invoke("InvokeRespawn", 3f);
    }

    /// <summary>
    /// Lock adds a target only if it is new and alive, but informs carAI on every lock. Unlock
    /// removes the target and calls ExitTarget only if it was listed.
    /// </summary>
    protected override void OnLockedTarget(bool isLock, Transform targetObj)
    {
        if (isLock)
        {
            if (!carProps.listRadarTarget.Contains(targetObj))
            {
                if (targetObj.GetComponent<BaseController>() != null)
                {
                    if (targetObj.GetComponent<BaseController>().GetCurrentHP > 0)
                    {
                        carProps.listRadarTarget.Add(targetObj);
                    }
                }
                else if (targetObj.GetComponent<PlayerControllerNetwork>() != null)
                {
                    if (targetObj.GetComponent<PlayerControllerNetwork>().currentHP > 0)
                    {
                        carProps.listRadarTarget.Add(targetObj);
                    }
                }
            }
            if (targetObj != null)
                carAI.DetectedTarget(targetObj, false);
        }else
        {
            if (carProps.listRadarTarget.Contains(targetObj))
            {
                carProps.listRadarTarget.Remove(targetObj);
                carAI.ExitTarget(targetObj);
            }
        }
    }

    /// <summary>
    /// Unlike Start, this scales both kinetic and explosive damage.
    /// </summary>
    void HandleOnAddedWeaponItem(BaseGun gun)
    {
        gun.bullet.kineticDamage = (short)(gun.bullet.kineticDamage * damagePercent);
        gun.bullet.explosiveDamage = (short)(gun.bullet.explosiveDamage * damagePercent);
    }


    void InvokeRespawn()
    {
        // Online, the car is destroyed and dropped from the bot list; offline, SpawnManager's
        // DestroyEnemy handles it.
        if (isBotOnline)
        {
            Destroy(this.gameObject);
            BotUnetManager.Instance.listBotCarController.Remove(this);
        }else
        {
            ManualSingletonMono<SpawnManager>.Instance.DestroyEnemy(this);            
        }
    }

    /// <summary>
    /// Ends the item damage buff and hides its effects; it runs from the Invoke timer started in
    /// OnGetItem.
    /// </summary>
    void InvokeDisableBuffDamage()
    {
        carProps.gunner.OnResetBuffDamageItem();
        if (carProps.meshParticle != null)
        {
            carProps.meshParticle.SetActive(false);
        }
        if (carProps.highDamage != null)
        {
            carProps.highDamage.SetActive(false);
        }
    }

    /// <summary>
    /// The base values are loaded first. Tutorial mode then sets maxHP to 650, and online bots take
    /// maxHP from listBotProperty at the index found for id. The online branch is checked after the
    /// tutorial one, so it wins when both apply. Start later multiplies the result by hpPercent.
    /// </summary>
    public override void AssignConfigs()
    {
        base.AssignConfigs();
        if (isTutorial)
        {
            maxHP = 650;
        }
        if (isBotOnline)
        {
            int indexCar = BotUnetManager.Instance.GetBotIndexByUnetID(id);
            if (indexCar < BotUnetManager.Instance.listBotProperty.Count)
            {
                maxHP = BotUnetManager.Instance.listBotProperty[indexCar].maxHP;
                CurrentHP = maxHP;
            }
        }
    }
}
