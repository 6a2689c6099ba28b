/*
 * Handles combat for a networked car on the client side. It covers firing weapon and grenade
 * items, triggering the support skill, working out damage from incoming projectiles against health
 * or shield, keeping the radar target list, picking up items, and taking the car down on death.
 * Input methods first check local state: whether the car is dead, whether the slot exists, and
 * whether it has ammo. They then call server commands, which roll critical hits and spend synced
 * ammo before RPCs make the car fire on every client. Slot bytes 0 and 1 always mean guns and 2
 * upward mean grenades, in every fire path. Death runs from OnDie into DisablePlayerCar.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using TMPro;
using Thinksquirrel.Utilities;
using System.Linq;
using DG.Tweening;
using PathologicalGames;
using UnityEngine.UI;

public partial class PlayerControllerNetwork : BaseControllerNetwork
{
	/// <summary>
	/// Asks the server to fire one item slot. Bytes 0 and 1 index ListGuns by position and anything
	/// higher indexes ListGrenadeItem at idxWeapon minus 2, so 3 selects the second grenade.
	/// Nothing is sent when the car is dead, the slot has no item, or local ammo is zero. This ammo
	/// check is only a client-side filter, because CmdFireWeaponItem decrements the synced count
	/// itself.
	/// </summary>
	public void FireWeaponItem(byte idxWeapon)
	{
		if(carProps.IsDie)
			return;

		if(idxWeapon < 2)
		{
			if(idxWeapon < carProps.gunner.ListGuns.Count)
			{
				if(carProps.gunner.ListGuns.ElementAt(idxWeapon).Value.CurrentAmmo > 0)
				{
					// The shot starts half a unit ahead of itemWeaponTrans, and the car rotation
					// is packed by DataCompression, which RpcFireWeaponItem unpacks again before
					// firing.
					CallCmdFireWeaponItem(idxWeapon, targetId, carProps.itemWeaponTrans.position + carProps.itemWeaponTrans.forward * 0.5f, DataCompression.WriteCompressedRotation(trans.rotation));
				}
			}
		}
		else
		{
			idxWeapon -= 2;
			if(idxWeapon < carProps.gunner.ListGrenadeItem.Count)
			{
				if(carProps.gunner.ListGrenadeItem.ElementAt(idxWeapon).Value.CurrentAmmo > 0)
				{
					CallCmdFireWeaponItem((byte)(idxWeapon + 2), targetId, carProps.itemWeaponTrans.position + carProps.itemWeaponTrans.forward * 0.5f, DataCompression.WriteCompressedRotation(trans.rotation));
				}
			}
		}
    }


	/// <summary>
	/// Triggers the current support skill locally and asks the server to replay it for everyone
	/// only when Active reports success. With isNitro, skill ID 1 is swapped in for the length of
	/// this call and tempSkill puts the previous skill back at the end. activeSkill is read again
	/// after the swap, so it is the swapped-in skill that gets tested and activated.
	/// </summary>
	public void UseActiveSkill(bool isNitro = false)
	{
		if(carProps.IsDie)
			return;
		
		BaseSkill tempSkill = activeSkill;
		if(isNitro)
		{
			carProps.skillManager.SetSupportSkillByID(1, this.gameObject);
		}


		bool activeSuccess = false;
		// Self skills need no target. CurrentTarget skills only activate when targetId is a
		// registered player; otherwise activeSuccess stays false and no command is sent, although
		// the nitro swap is still undone below.
		if(activeSkill.skillTarget == SkillTargeting.Self)
		{
			activeSuccess = activeSkill.Active();
		}
		else if(activeSkill.skillTarget == SkillTargeting.CurrentTarget && Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(targetId))
		{
			GameObject gObj = Singleton<SGPlayersManager>.Instance.unetPlayers[targetId].pNet.gameObject;
			if(gObj != null)
				activeSuccess = activeSkill.Active(gObj);
		}

		if(activeSuccess)
		{
			CallCmdUseActiveSkill(isNitro);
		}

		// Restores the saved skill by its id whether or not activation succeeded, so a nitro
		// request never leaves skill 1 equipped.
		if(isNitro)
		{
			carProps.skillManager.SetSupportSkillByID(tempSkill.id, this.gameObject);
		}
	}

	/// <summary>
	/// Applies the damage of the specified projectile to this car.
	/// </summary>
	/// <param name="projectile">Projectile.</param>
	/// <param name="isAOEDamage">If set to <c>true</c> is AO edamage.</param>
	public void OnCarDamageByBullet(BaseProjectile projectile, bool isAOEDamage = false)
	{
		// Three running totals are kept; the two bonus fields are reused by the explosive block
		// after the kinetic block has already added them into tempDamage.
		short tempDamage = 0;
		short additionalDamageByBurning = 0;
		short additionalDamageBySneak = 0;

		// Kinetic damage gets a burning bonus while this car is burning and a sneak bonus when the
		// projectile is flagged, each a fraction of the base. For example, 100 kinetic with rate
		// 0.2 while burning and sneak rate 0.5 adds 100 + 20 + 50 = 170. Each bonus is truncated
		// by its short cast.
		if(projectile.kineticDamage > 0)
		{
			additionalDamageByBurning = (short)(carProps.isBurning ? projectile.kineticDamage * projectile.rateBurningDamage : 0);
			additionalDamageBySneak = (short)(projectile.isSneakDamage  ? projectile.kineticDamage * projectile.rateSneakDamage : 0);

			short rateDamageMissile = 0;

			// A MachineProjectile also deals percentDamage of this car's maxHP, so with maxHP 1000
			// and 0.05 it adds 50 on top of its kinetic damage.
			if(projectile is MachineProjectile)
			{
				rateDamageMissile = (short)(maxHP * ((MachineProjectile)projectile).percentDamage);
			}

			tempDamage += (short)(projectile.kineticDamage + additionalDamageByBurning + additionalDamageBySneak + rateDamageMissile);
		}

		// Explosive damage uses the same bonus formula. It also shakes the main camera, but only
		// on the local player's own car and only when the car is not immune to shock.
		if(projectile.explosiveDamage > 0)
		{
			additionalDamageByBurning = (short)(carProps.isBurning ? projectile.explosiveDamage * projectile.rateBurningDamage : 0);
			additionalDamageBySneak = (short)(projectile.isSneakDamage  ? projectile.explosiveDamage * projectile.rateSneakDamage : 0);
			tempDamage += (short)(projectile.explosiveDamage + additionalDamageByBurning + additionalDamageBySneak);

			if(!carProps.immuneShock)
			{
				if(this.isLocalPlayer)
				{
					Camera.main.GetComponent<CameraShake>().Shake();
				}
			}
		}


		// Flat extra damage is added last, and the total is kept between 0 and 9999. HP is not
		// changed in this method; the value only feeds totalDamage, the heal requests and the
		// floating number below.
		tempDamage += projectile.totalExtraDamage;

		tempDamage = (short)Mathf.Clamp(tempDamage, 0, 9999);

		// Finds the projectile's owner among registered players first and among bots otherwise.
		// When neither has the id, tempProp stays null, no team or passive logic runs, and the hit
		// counts as hostile for the damage text.
		CarProperties tempProp = null;
		if(Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(projectile.OwnerId))
		{
			PlayerControllerNetwork pNet = Singleton<SGPlayersManager>.Instance.unetPlayers[projectile.OwnerId].pNet;
			if(pNet != null)
			{
				tempProp = pNet.carProps;
			}
		}
		else if(BotUnetManager.Instance.listBotCarController.Count > 0)
		{
			AIController botAI = BotUnetManager.Instance.listBotCarController.Find(r => r.id == projectile.OwnerId);
			if(botAI != null)
			{
				tempProp = botAI.carProps;
			}
		}


		bool isSameTeam = false;
		if(tempProp != null)
		{
			// Same team here means the owner's car carries the "Ally" tag.
			isSameTeam = tempProp.CompareTag("Ally");

			if(isSameTeam == false)
			{
				// Only the local player's copy totals damage taken and remembers who hit last,
				// which is what keeps this bookkeeping from being counted once per client.
				if(this.isLocalPlayer)
				{
					this.totalDamage += tempDamage;
					this.lastHitNetId = projectile.OwnerId;

					// =============HIDDEN PASSIVE SKILL AMBULANCE (Hut mau dich)
					if(projectile.isMissileType() && !isAOEDamage && tempProp.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
					{
						// An enemy owner with the ambulance passive heals itself by hpAbsorb of
						// the damage dealt by a direct missile hit. For example, 200 damage at 0.1
						// requests 20 HP for projectile.OwnerId through CmdHealHP.
						BaseSkill baseSkill = (BaseSkill)tempProp.skillManager.passiveSkill;
						float absorbRate = ((AmbulancePassiveSkill)baseSkill).hpAbsorb;

						if(absorbRate > 0)
						{
							CallCmdHealHP(projectile.OwnerId, (short)(tempDamage * absorbRate));
							((AmbulancePassiveSkill)baseSkill).fx.GetComponent<ParticleSystem>().Play();
						}
					}
					// ============================
				}
			}
			else
			{
				// ============= PASSIVE SKILL AMBULANCE (Cuu ho nguoi choi)
				if(projectile.isMissileType() && !isAOEDamage &&  tempProp.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
				{
					// A same-team owner with the ambulance passive turns its direct missile hit
					// into healing for this car: healHpPercent of the computed damage, and it is
					// only requested from the local player's copy.
					BaseSkill baseSkill = (BaseSkill)tempProp.skillManager.passiveSkill;
					float healRate = ((AmbulancePassiveSkill)baseSkill).healHpPercent;

					if(healRate > 0 && isLocalPlayer)
					{
						CallCmdHealHP(this.unetId, (short)(tempDamage * healRate));
					}
				}
				// ================================
			}
		}

		// Floating damage text is shown for every hostile or ownerless hit except machine
		// projectiles.
		if(!(projectile is MachineProjectile) && !isSameTeam)
			ManualSingletonMono<SGHUDTextManager>.Instance.AddText(tempDamage.ToString(), carProps.refColliders.transform, Color.red);
	}

	/// <summary>
	/// Computes damage with the same kinetic, explosive, burning, sneak and extra-damage formula as
	/// OnCarDamageByBullet but without the MachineProjectile maxHP share, and takes it from the
	/// shield. Writing through the Guard property rather than the guard field is what applies the
	/// new shield value.
	/// </summary>
	public void OnShieldDamageByBullet(BaseProjectile projectile)
	{
		short tempDamage = 0;
		short additionalDamageByBurning = 0;
		short additionalDamageBySneak = 0;

		if(projectile.kineticDamage > 0)
		{
			additionalDamageByBurning = (short)(carProps.isBurning ? projectile.kineticDamage * projectile.rateBurningDamage : 0);
			additionalDamageBySneak = (short)(projectile.isSneakDamage  ? projectile.kineticDamage * projectile.rateSneakDamage : 0);

			tempDamage += (short)(projectile.kineticDamage + additionalDamageByBurning + additionalDamageBySneak);
		}

		if(projectile.explosiveDamage > 0)
		{
			additionalDamageByBurning = (short)(carProps.isBurning ? projectile.explosiveDamage * projectile.rateBurningDamage : 0);
			additionalDamageBySneak = (short)(projectile.isSneakDamage  ? projectile.explosiveDamage * projectile.rateSneakDamage : 0);
			tempDamage += (short)(projectile.explosiveDamage + additionalDamageByBurning + additionalDamageBySneak);
		}
			
		tempDamage += projectile.totalExtraDamage;

		tempDamage = (short)Mathf.Clamp(tempDamage, 0, 9999);

		// The shield floors at zero, so any damage beyond it is dropped: guard 50 and damage 120
		// give -70, which is clamped to 0, and HP is not touched.
		short nextGuard = (short)(guard - tempDamage);
		nextGuard = (short)Mathf.Clamp(nextGuard, 0, 9999);
		Guard = nextGuard;
	}

	/// <summary>
	/// Takes a precomputed amount off the shield with the same clamp to 0–9999.
	/// </summary>
	public void OnShieldDamage(short damage)
	{
		short nextGuard = (short)(guard - damage);
		nextGuard = (short)Mathf.Clamp(nextGuard, 0, 9999);
		Guard = nextGuard;
	}

	/// <summary>
	/// Area damage goes wholly to the shield while any guard remains and wholly to the car
	/// otherwise; one hit is never split between them.
	/// </summary>
	public void OnTakeDamageAOE(BaseProjectile projectile)
	{
		if(guard > 0)
		{
			OnShieldDamageByBullet(projectile);
		}
		else
		{
			OnCarDamageByBullet(projectile);
		}
	}

	/// <summary>
	/// Keeps carProps.listRadarTarget in step with radar lock events and shows or hides the
	/// target's health bar. Player cars are checked first and any other BaseController second. A
	/// lock adds a target only if it is not already listed and is alive, and an unlock removes it
	/// only if it is listed. Showing enables healthBarImage, while hiding disables the bar's own
	/// Image and its first child's Image.
	/// </summary>
	void OnLockedTarget(bool isLock, Transform targetObj)
	{
		if(targetObj != null)
		{
			if(targetObj.GetComponent<PlayerControllerNetwork>() != null)
			{
				PlayerControllerNetwork targetControl = targetObj.GetComponent<PlayerControllerNetwork>();

				if(isLock)
				{
					if(!carProps.listRadarTarget.Contains(targetObj) && !targetControl.carProps.IsDie)
					{
						carProps.listRadarTarget.Add(targetObj);
						if(targetControl.carProps.healthBarTrans != null)
						{
							targetControl.carProps.healthBarTrans.GetComponent<Image>().enabled = true;
							targetControl.carProps.healthBarImage.enabled = true;
						}
					}
				}
				else
				{
					if(carProps.listRadarTarget.Contains(targetObj))
					{
						carProps.listRadarTarget.Remove(targetObj);
						if(targetControl.carProps.healthBarTrans != null)
						{
							targetControl.carProps.healthBarTrans.GetComponent<Image>().enabled = false;
							targetControl.carProps.healthBarTrans.GetChild(0).GetComponent<Image>().enabled = false;
						}
					}
				}
			}
			else if(targetObj.GetComponent<BaseController>() != null)
			{
				BaseController targetControl = targetObj.GetComponent<BaseController>();

				if(isLock)
				{
					if(!carProps.listRadarTarget.Contains(targetObj) && !targetControl.carProps.IsDie)
					{
						carProps.listRadarTarget.Add(targetObj);
						if(targetControl.carProps.healthBarTrans != null)
						{
							targetControl.carProps.healthBarTrans.GetComponent<Image>().enabled = true;
							targetControl.carProps.healthBarImage.enabled = true;
						}
					}
				}
				else
				{
					if(carProps.listRadarTarget.Contains(targetObj))
					{
						carProps.listRadarTarget.Remove(targetObj);
						if(targetControl.carProps.healthBarTrans != null)
						{
							targetControl.carProps.healthBarTrans.GetComponent<Image>().enabled = false;
							targetControl.carProps.healthBarTrans.GetChild(0).GetComponent<Image>().enabled = false;
						}
					}
				}
					
			}
		}
	}
		
	/// <summary>
	/// Handles a pickup touched by the local, living player on a non-server client only. Weapon
	/// items need gunner.PreCheckGetItem to accept them; support items are always taken. Both send
	/// the config id and the pickup's network id to the server. An accepted pickup is hidden at
	/// once: sprite, collider and first child are turned off, while the server destroys the real
	/// object.
	/// </summary>
	void OnGetItem(BaseItem item)
	{
		if(isServer)
			return;
		
		if(isLocalPlayer && !carProps.IsDie && item != null)
		{
			bool isCanGetItem = false;
			switch(item.itemType)
			{
			case ItemType.Weapon:
				isCanGetItem = carProps.gunner.PreCheckGetItem(item.itemNamePrefab);
				if(isCanGetItem)
				{
					if(getItemSound != null)
					{
						// The AudioSource is muted or unmuted to follow the SFX setting on every
						// pickup before the one-shot plays.
						GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
						GetComponent<AudioSource>().PlayOneShot(getItemSound, CustomMusicController.VOLUME_GET_ITEM);
					}
					CallCmdAddGunWeaponItem((short)item.id, item.GetComponent<NetworkIdentity>().netId.Value);
				}
				break;

			case ItemType.Support:
				if(getItemSound != null)
				{
					GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
					GetComponent<AudioSource>().PlayOneShot(getItemSound, CustomMusicController.VOLUME_GET_ITEM);
				}
				CallCmdGetSupportItem((short)item.id, item.GetComponent<NetworkIdentity>().netId.Value);
				isCanGetItem = true;
				break;
			}

			if(isCanGetItem)
			{
				if(item.spriteRenderer != null)
				{
					item.spriteRenderer.enabled = false;
				}
				if(item.col != null)
				{
					item.col.enabled = false;
				}
				if(item.transform.childCount > 0)
					item.transform.GetChild(0).gameObject.SetActive(false);
				
				// Instantiate item fx
				Transform itemFx = PoolManager.Pools[DefinedPoolName.GET_ITEM_FX].Spawn(item.collideFx);
				itemFx.SetParent(this.trans);
				itemFx.localPosition = new Vector3(0, 2f, 0);
			}
		}
	}

	/// <summary>
	/// Runs the client-side death sequence: the die event fires, HP is set to 0, the work that
	/// depends on who owns the car is done, and then the car is always disabled with an explosion.
	/// For the local player the follow camera and aim are turned off, effect icons are cleared, the
	/// camera switches to the killer after 2 seconds, and RespawnPlayer is scheduled after
	/// TimeRespawn minus decreaseRespawnTime.
	/// </summary>
	public void OnDie()
	{
		carEvent.InvokeDieEvent();

		CurrentHP = 0;
		if(isLocalPlayer)
		{
			mainCamSmoothFollow.enabled = false;
			carProps.camTarget.enabled = false;
			aimTarget.gameObject.SetActive(false);
			ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.Clear();
			SGGameObjectUtils.ClearAllChild(ManualSingletonMono<EffectIcon>.Instance.content);

			Invoke("SwitchCameraToKiller", 2f);
			Invoke("RespawnPlayer", SGConfigManager.configGameLogic.record.TimeRespawn - carProps.decreaseRespawnTime);

			Singleton<SGPlayersManager>.Instance.syncDataReconnect.isRespawning = true;
			ManualSingletonMono<MainUI>.Instance.isFirstPlayerSpawn = false;
			// Works out the special-skill stack and cooldown to show after respawning, subtracting
			// the respawn delay plus the 2 seconds from the remaining cooldown. For example, 5
			// seconds left with TimeRespawn 8 and decrease 1 gives 5 - 9 = -4. That grants one
			// stack if below maxStack and, with TimeUseCoolDown 10, leaves 6. At most one stack
			// can be gained this way.
			ManualSingletonMono<MainUI>.Instance.playerCurStack = carProps.gunner.specialSkill.CurrentStack;
			float curTimeCoolDown = carProps.gunner.specialSkill.currentTimeStackCoolDown;
			curTimeCoolDown -= SGConfigManager.configGameLogic.record.TimeRespawn + 2f - carProps.decreaseRespawnTime;
			if(curTimeCoolDown < 0 && carProps.gunner.specialSkill.CurrentStack < carProps.gunner.specialSkill.maxStack)
			{
				ManualSingletonMono<MainUI>.Instance.playerCurStack++;
				curTimeCoolDown = carProps.gunner.specialSkill.TimeUseCoolDown + curTimeCoolDown;
			}
			ManualSingletonMono<MainUI>.Instance.playerCurTimeCooldown = curTimeCoolDown;
		}
		else if(CompareTag("Ally"))
		{
			// Allied cars show their respawn countdown in the player info UI, and enemy cars just
			// hide their health bar.
			float respawnCountDown = SGConfigManager.configGameLogic.record.TimeRespawn - carProps.decreaseRespawnTime;
			ManualSingletonMono<PlayerInfoUI>.Instance.SetCountdown(unetId, respawnCountDown);
		}
		else if(this.CompareTag("Enemy"))
		{
			carProps.healthBarTrans.gameObject.SetActive(false);
		}

		DisablePlayerCar(true);
	}

	/// <summary>
	/// Turns a car into an inert wreck. It disables input, driving, weapons, colliders, wheels,
	/// shield, speed particles and the radar collider. It stops and freezes the rigidbody by
	/// zeroing its velocity and making it kinematic, and sets antiRoll to zero. It moves the
	/// burning particles onto the body mesh at unit scale and switches off the brake lights.
	/// </summary>
	void DisablePlayerCar(bool spawnExplosion = false)
	{
		carUserControl.enabled = false;
		carController.enabled = false;

		carProps.gunner.gameObject.SetActive(false);

		carProps.refColliders.enabled = false;
		carProps.refWheelHubs.SetActive(false);
		carProps.shield.SetActive(false);
		carProps.particleSpeed.SetActive(false);
		carProps.radarCol.enabled = false;
		if(carController.rigid)
		{
			carController.rigid.velocity = Vector3.zero;
			carController.rigid.isKinematic = true;
		}

		carController.antiRoll = 0;

		// Enable particle burning
		carProps.particleBurning.SetActive(true);
		if(carProps.bodyMesh != null)
		{
			carProps.particleBurning.transform.SetParent(carProps.bodyMesh.transform);
			carProps.particleBurning.transform.position = carProps.bodyMesh.transform.position;	
		}
		carProps.particleBurning.transform.localScale = Vector3.one;

		carController.brakeLightGameObj.SetActive(false);

		// The explosion spawns a pooled effect at the car. Each non-null car mesh gets a
		// Rigidbody, added with interpolation when missing, mass 10 and continuous collision. It
		// also gets a BoxCollider shrunk by 1.2, and a blast of 400 within radius 5 with upward
		// modifier 3. Acceleration mode makes the push ignore each part's mass.
		if(spawnExplosion)
		{
			//      ***** SPAWN EXPLOSION CAR EFFECT *****
			Transform explosiveFX = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn("CW_carExplosion");
			explosiveFX.position = trans.position;

			// Is there any car parts/meshes?
			if(carProps.carMeshes != null && carProps.carMeshes.Length > 0) for(int i = 0; i < carProps.carMeshes.Length; i++)
			{
				// The check if the parent car mesh script EXISTs
				if(carProps.carMeshes[i] != null)
				{
					// Check if the part has a rigidbody already
					Rigidbody partRigidbody = carProps.carMeshes[i].gameObject.GetComponent<Rigidbody>();
					if(partRigidbody == null)
					{
						// If not, add it, and set the mass and the "explosion force".
						partRigidbody = carProps.carMeshes[i].gameObject.AddComponent<Rigidbody>();
						partRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
					}
					partRigidbody.mass = 10;
					partRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

					BoxCollider partCol = carProps.carMeshes[i].gameObject.AddComponent<BoxCollider>();
					//      NOTE: I use divider (1.2f) so not hit a ground when destroyed, adjust as you wish....
					partCol.size /= 1.2f;

					// This makes them explode with the force regarding the position of the car.
					partRigidbody.AddExplosionForce(400f, trans.position, 5f, 3f, ForceMode.Acceleration);
				}
			}
		}

		// Customize for Swift!!!
		if(carProps.bodyMesh != null && carProps.swiftShadowComp != null)
		{
			// The render-check component is only turned off when both the body mesh and the shadow
			// component exist.
			if(carProps.checkRenderSwiftComp != null)
			{
				carProps.checkRenderSwiftComp.enabled = false;
			}

			carProps.swiftShadowComp.enabled = false;
		}
	}

	/// <summary>
	/// Shows the chosen emoticon on the local player's own UI at once, then asks the server to
	/// broadcast it to the other clients through RpcShowEmoticon.
	/// </summary>
	void OnShowEmoticon(int id)
	{
		ManualSingletonMono<EmoticonUI>.Instance.emoPlayerMe.ID = id;
		ManualSingletonMono<EmoticonUI>.Instance.emoPlayerMe.gameObject.SetActive(true);

		CallCmdShowEmoticon(id);
	}
		
	/// <summary>
	/// Fires the special skill on every client with the critical flag the server rolled, so all
	/// copies agree. It looks up the target among players and then bots. With a target it aims from
	/// the skill's transform at the target's com and passes the target's root; without one it fires
	/// straight ahead. The voice plays only when UseSpecialSkill reports success.
	/// </summary>
	[ClientRpc]
	public void RpcUseSpecialSkill(uint _targetId, bool isCritical)
	{
		CarProperties targetCarProp = null;
		if(Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_targetId))
		{
			targetCarProp = Singleton<SGPlayersManager>.Instance.unetPlayers[_targetId].pNet.carProps;
		}
		else
		{
			AIController botAI = BotUnetManager.Instance.listBotCarController.Find(r => r.id == _targetId);
			if(botAI != null)
			{
				targetCarProp = botAI.carProps;
			}
		}

		if(targetCarProp != null)
		{
			Quaternion rotOfTarget = Quaternion.LookRotation(targetCarProp.com.position - carProps.gunner.specialSkill.transform.position);
			// My car target is find, use skill to attack it
			if(carProps.gunner.UseSpecialSkill(targetCarProp.transform.root, rotOfTarget, carProps.listIgnoreCol, isCritical))
			{
				CustomMusicController.instance.Play3DSFX(skillVoice, trans.position, 0f);
			}
		}
		else
		{
			// My car target was not find, just fire default to the head of car
			if(carProps.gunner.UseSpecialSkill(carProps.listIgnoreCol, isCritical))
			{
				CustomMusicController.instance.Play3DSFX(skillVoice, trans.position, 0f);
			}
		}
	}

	/// <summary>
	/// Server side of the special skill. Dead cars are ignored. A roll from 0 to 1 at or below
	/// criticalRate makes the shot critical, so a criticalRate of 0.25 crits about a quarter of the
	/// time.
	/// </summary>
	[Command]
	public void CmdUseSpecialSkill(uint _targetId)
	{
		if(carProps.IsDie)
			return;

		bool isCritical = false;
		float probRandom = UnityEngine.Random.Range(0f, 1f);
		if(probRandom <= carProps.criticalRate)
		{
			isCritical = true;
		}

		CallRpcUseSpecialSkill(_targetId, isCritical);
	}


	/// <summary>
	/// Fires a gun or grenade on every client. A targetInstanceId of 0 means no target; otherwise
	/// the target's com is found among players and then bots for homing. Grenades are always fired
	/// with a false critical flag, so the server's roll only affects guns.
	/// </summary>
	[ClientRpc]
	public void RpcFireWeaponItem(byte idxWeaponItem, uint targetInstanceId, Vector3 pos, CompressedRotation _compressedRotation, bool isCritical)
	{
		Transform boneHitTarget = null;
		if(targetInstanceId != 0)
		{
			if(Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(targetInstanceId))
			{
				boneHitTarget = Singleton<SGPlayersManager>.Instance.unetPlayers[targetInstanceId].pNet.carProps.com;
			}
			else
			{
				if(BotUnetManager.Instance != null)
				{
					AIController botAI = BotUnetManager.Instance.listBotCarController.Find(r => r.id == targetInstanceId);
					if(botAI != null)
					{
						boneHitTarget = botAI.carProps.com;
					}
				}
			}
		}

		if(idxWeaponItem < 2)
		{
			if(idxWeaponItem < carProps.gunner.ListGuns.Count)
			{
				Quaternion rotBullet = DataCompression.ReadCompressedRotation(_compressedRotation);
				carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.Fire(pos, rotBullet, boneHitTarget, carProps.listIgnoreCol, isCritical);

				// Only the owning client updates its HUD slot. An empty slot loses its icon and
				// count text and starts the item's cooldown; otherwise the remaining ammo is
				// shown.
				if(isLocalPlayer)
				{	
					// Cooldown when empty ammo
					if(carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.CurrentAmmo == 0)
					{
						listSlotItemUI[idxWeaponItem].sprite = null;
						listSlotItemUI[idxWeaponItem].color = new Color(1f, 1f, 1f, 0f);
						(listSlotItemUI[idxWeaponItem].transform.FindChild("amount_Extra")).GetComponent<TextMeshProUGUI>().text = string.Empty;
						carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.RestoreCooldown();
					}
					else
					{
						(listSlotItemUI[idxWeaponItem].transform.FindChild("amount_Extra")).GetComponent<TextMeshProUGUI>().text = carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.CurrentAmmo.ToString();
					}
				}
			}
		}
		else
		{
			idxWeaponItem -= 2;
			if(idxWeaponItem < carProps.gunner.ListGrenadeItem.Count)
			{
				Quaternion rotBullet = DataCompression.ReadCompressedRotation(_compressedRotation);
				carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.Fire(pos, rotBullet, boneHitTarget, carProps.listIgnoreCol, false);

				if(isLocalPlayer)
				{
					// Cooldown when empty ammo
					if(carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.CurrentAmmo == 0)
					{
						listSlotGrenadeUI[idxWeaponItem].sprite = null;
						listSlotGrenadeUI[idxWeaponItem].color = new Color(1f, 1f, 1f, 0f);
						(listSlotGrenadeUI[idxWeaponItem].transform.FindChild("amount_Extra")).GetComponent<TextMeshProUGUI>().text = string.Empty;
						carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.RestoreCooldown();
					}
					else
					{
						(listSlotGrenadeUI[idxWeaponItem].transform.FindChild("amount_Extra")).GetComponent<TextMeshProUGUI>().text = carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.CurrentAmmo.ToString();
					}
				}
			}
		}
	}


	/// <summary>
	/// Server side of firing. Guns and grenades roll for a critical against criticalRate plus
	/// criticalRateMissile, so 0.1 + 0.15 crits about a quarter of the time. The synced entry for
	/// this slot index is then checked: at zero or below the request is dropped without any
	/// broadcast, otherwise one is spent. A slot with no synced entry still fires.
	/// </summary>
	[Command]
	public void CmdFireWeaponItem(byte idxWeaponItem, uint targetInstanceId, Vector3 pos, CompressedRotation _compressedRotation)
	{
		bool isCritical = false;
		float probRandom = UnityEngine.Random.Range(0f, 1f);
		if(probRandom <= carProps.criticalRate + carProps.criticalRateMissile)
		{
			isCritical = true;
		}

		for(int i = 0; i < syncWeaponsItem.Count; i++)
		{
			if(syncWeaponsItem[i].idxWeapon == idxWeaponItem)
			{
				UnetDefineData.SyncListWeaponsItem tempData = syncWeaponsItem[i];
				if(tempData.amount <= 0)
				{
					return;
				}
				tempData.amount -= 1;
				if(tempData.amount < 0)
				{
					tempData.amount = 0;
				}
				// Writing the changed element back into the list is what records the spent ammo;
				// changing tempData alone would leave the list unchanged.
				syncWeaponsItem[i] = tempData;
				break;
			}
		}

		CallRpcFireWeaponItem(idxWeaponItem, targetInstanceId, pos, _compressedRotation, isCritical);
	}
		

	/// <summary>
	/// Sets the synced HP on every client. On copies of other players' cars, when the local player
	/// dealt the last hit, the local player's lock-target animation restarts from frame zero.
	/// </summary>
	[ClientRpc]
	public void RpcSendDamage(short _currentHP, uint _lastHitNetId)
	{
		CurrentHP = _currentHP;

		if(!isLocalPlayer && _lastHitNetId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId
			&& Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
		{
			// Locl player ban nguoi choi khac chung team
			Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.enabled = true;
			// Animation lock
			Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.Play("target_anim",-1, 0f); // Play from frame  zero and continue
		}
	}

}
