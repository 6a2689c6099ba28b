/*
 * Sets up a networked player car from cached config tables and synced strings, then runs its
 * per-frame behaviour. SetCarStat builds the special-skill and stat caches on
 * SGConfigManager.Instance once. It looks up this car's entries by skill name and by
 * idxPlayerPrefab, then applies stamina-scaled stats, main-gun values, skills, chips and skin. It
 * then takes one of two paths: the local player restores reconnect data from SGPlayersManager and
 * clears it, while a remote car gets its health bar, nickname, emoji and spawn pose. Update sends
 * the server into a heartbeat timeout check and clients into radar targeting, auto-fire and
 * aim-marker placement, which share targetId, aimTarget and carProps.
 */
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Assertions;
using System.Linq;
using TMPro;
using UnityEngine.Networking.NetworkSystem;

public partial class PlayerControllerNetwork : BaseControllerNetwork
{
    #region method
    /// <summary>
    /// Reads carProps.gunner.specialSkill.name, idxPlayerPrefab, stamina, strSkills, strCarChips,
    /// team, slotId and the reconnect fields, so these must hold their values before the call.
    /// Config steps run before the local/remote branch because that branch reads maxHP and gun
    /// lists they fill.
    /// </summary>
    private void SetCarStat()
    {
        #region Read Special Skill Config
        //Special skill
        if (SGConfigManager.Instance.specialSkillProps == null)
        {
            // The cache is built only while the shared array is null, so the first car to set up
            // fills it and every later car reuses it. It holds one element per config record, in
            // record order.
            List<ConfigSpecialSkillRecord> recordSkill = SGConfigManager.configSpecialSkill.Records;
            SGConfigManager.Instance.specialSkillProps = new SpecialSkillProperties[recordSkill.Count];
            for (int i = 0; i < recordSkill.Count; i++)
            {
                SGConfigManager.Instance.specialSkillProps[i].name = recordSkill[i].name;
                // maxStack is narrowed to byte, and the damages below to short, so config values
                // must fit those ranges.
                SGConfigManager.Instance.specialSkillProps[i].maxStack = (byte)recordSkill[i].maxStack;
                SGConfigManager.Instance.specialSkillProps[i].timeUseCoolDown = recordSkill[i].timeUseCoolDown;
                SGConfigManager.Instance.specialSkillProps[i].timeStackCoolDown = recordSkill[i].timeStackCoolDown;
                SGConfigManager.Instance.specialSkillProps[i].speed = recordSkill[i].speed;
                SGConfigManager.Instance.specialSkillProps[i].kineticDamage = (short)recordSkill[i].kineticDamage;
                SGConfigManager.Instance.specialSkillProps[i].burningDamage = (short)recordSkill[i].burningDamage;
                SGConfigManager.Instance.specialSkillProps[i].explosiveDamage = (short)recordSkill[i].explosiveDamage;
                SGConfigManager.Instance.specialSkillProps[i].powerImpact = recordSkill[i].powerImpact;
                SGConfigManager.Instance.specialSkillProps[i].radiusImpact = recordSkill[i].radiusImpact;
                SGConfigManager.Instance.specialSkillProps[i].upwardsModifier = recordSkill[i].upwardsModifier;
                SGConfigManager.Instance.specialSkillProps[i].durationEffect = recordSkill[i].durationEffect;
                SGConfigManager.Instance.specialSkillProps[i].extraEffect1 = recordSkill[i].extraEffect1;
                SGConfigManager.Instance.specialSkillProps[i].extraEffect2 = recordSkill[i].extraEffect2;
                SGConfigManager.Instance.specialSkillProps[i].timeDestroy = recordSkill[i].timeDestroy;
            }
        }

        // Stays at its default when no record matches; the loop keeps the first record whose name
        // equals the gunner's special skill name.
        SpecialSkillProperties specialSkillProps = new SpecialSkillProperties();
        for (int i = 0; i < SGConfigManager.Instance.specialSkillProps.Length; i++)
        {
            if (carProps.gunner.specialSkill.name == SGConfigManager.Instance.specialSkillProps[i].name)
            {
                specialSkillProps = SGConfigManager.Instance.specialSkillProps[i];
                break;
            }
        }

        //car stat
        if (SGConfigManager.Instance.statProps == null)
        {
            // Same build-once cache for car stats, filled in place per element and later matched
            // on id against idxPlayerPrefab.
            List<ConfigStatsRecord> recordStat = SGConfigManager.configStats.Records;
            SGConfigManager.Instance.statProps = new StatProperties[recordStat.Count];
            for (int i = 0; i < recordStat.Count; i++)
            {
                SGConfigManager.Instance.statProps[i].id = recordStat[i].id;
                SGConfigManager.Instance.statProps[i].maxHP = (short)recordStat[i].maxHP;
                SGConfigManager.Instance.statProps[i].maxSpeed = (ushort)recordStat[i].maxSpeed;
                SGConfigManager.Instance.statProps[i].maxSteerAngle = recordStat[i].maxSteerAngle;
                SGConfigManager.Instance.statProps[i].maxSteerAngleAtHighestSpeed = recordStat[i].maxSteerAngleAtHighestSpeed;
                SGConfigManager.Instance.statProps[i].steerAngleAtHighestSpeed = recordStat[i].steerAngleAtHighestSpeed;
                SGConfigManager.Instance.statProps[i].accelerometerSteerAngle = recordStat[i].accelerometerSteerAngle;
                SGConfigManager.Instance.statProps[i].engineTorque = recordStat[i].engineTorque;
                SGConfigManager.Instance.statProps[i].antiRollForce = recordStat[i].antiRollForce;
                SGConfigManager.Instance.statProps[i].jumpForce = recordStat[i].jumpForce;
            }
        }
        //Config Stamina
        ConfigStatStaminaRecord staminaCfg = SGConfigManager.configStatStamina.GetConfigByStamina(stamina);
        // A percentage used below to scale top speed. For example, maxSpeed 200 with statPercent
        // 90 gives maxspeed 200 * 90 / 100 = 180.
        carProps.statStaminaPercent = staminaCfg.statPercent;

        // A default value keeps maxHP at 0, which is how the check below tells that no stat record
        // had this car's id.
        StatProperties statProps = new StatProperties();
        for (int i = 0; i < SGConfigManager.Instance.statProps.Length; i++)
        {
            if (idxPlayerPrefab == SGConfigManager.Instance.statProps[i].id)
            {
                statProps = SGConfigManager.Instance.statProps[i];
                break;
            }
        }

        // With maxHP 0 nothing is applied and the controller keeps its prefab values; an error is
        // logged instead.
        if (statProps.maxHP != 0)
        {
            // Load stat for car
            NetworkmaxHP = statProps.maxHP;
            carProps.jumpForce = statProps.jumpForce;
            carController.maxspeed = (statProps.maxSpeed * carProps.statStaminaPercent / 100f);
            carController.antiRoll = statProps.antiRollForce;
            carController.steerAngle = statProps.maxSteerAngle;
            // originSpeed stores the stamina-scaled speed, not the raw config speed, as the
            // baseline speed for this car.
            carController.originSpeed = carController.maxspeed;
            carController.engineTorque = statProps.engineTorque;
            carController.highspeedsteerAngle = statProps.maxSteerAngleAtHighestSpeed;
            carController.highspeedsteerAngleAtspeed = statProps.steerAngleAtHighestSpeed;
        }
        else
        {
            Debug.LogError("Cannot set statProps id: " + idxPlayerPrefab);
        }

        //Gun
        ConfigMainGunRecord mainGun = SGConfigManager.configMainGun.GetGunByCarID(idxPlayerPrefab);
        // When the car id has a main-gun record, every main gun gets the same cooldowns, damage
        // and bullet speed. Only MachineGun instances also get the overheat cooldown and fire
        // time.
        if (mainGun != null)
        {
            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                BaseGun gun = carProps.gunner.mainGuns[i];

                gun.SetTimeCoolDownBullet(mainGun.timeBulletCooldown);
                gun.SetTimeCoolDownMuzzle(mainGun.timeMuzzleCooldown);

                if (gun is MachineGun)
                {
                    (gun as MachineGun).timeCooldownOverHeat = mainGun.timeCooldownOverHeat;
                    (gun as MachineGun).timeFire = mainGun.timeFire;
                }
                else if (gun is ParticleGun)
                {
                }

                // Damage is narrowed to short, so config values above 32767 do not fit.
                gun.bullet.kineticDamage = (short)mainGun.kineticDamage;
                gun.bullet.speed = mainGun.speed;
            }
        }

        //Special skill
        if (specialSkillProps.name != string.Empty)
        {
            // Passes the matched properties to the special skill, then has the skill manager apply
            // them.
            carProps.gunner.specialSkill.InitSpecialSkill(specialSkillProps);
            carProps.skillManager.Apply();
        }
        else
        {
            Debug.LogError("Cannot set special skill: " + carProps.gunner.specialSkill.name);
        }

        //skin
        carProps.skinManager.ApplySkin(PrepareBattleUI.skinId);

        #endregion
        #region Read Support Skill Config 
        //support skill
        if (strSkills != string.Empty)
        {
            // strSkills holds entries split by '-', each as "id:level". For example, "3:2-7:1"
            // becomes {3→2, 7→1}. Blank entries and entries without ':' are skipped, and text that
            // does not parse becomes 0. A repeated id makes Dictionary.Add throw, so each id must
            // appear once.
            Dictionary<int, int> dictSkillLevel = new Dictionary<int, int>();
            string[] ArrayStr = strSkills.Split('-');
            for (int i = 0; i < ArrayStr.Length; i++)
            {
                if (ArrayStr[i].Trim() == string.Empty) continue;
                string[] s = ArrayStr[i].Split(':');
                if (s.Length >= 2)
                {
                        int parseResult = 0;
                        int.TryParse(s[0], out parseResult);
                        int parseLevel = 0;
                        int.TryParse(s[1], out parseLevel);
                        dictSkillLevel.Add(parseResult, parseLevel);
                }
            }
            // The whole id→level map goes to the skill manager in one call, together with this
            // controller.
            carProps.skillManager.ApplyPlayerSkill(this,dictSkillLevel);
        }
        //set chip
        if (strCarChips != string.Empty)
        {
            // strCarChips uses ';' between entries, each as "id:level". For example, "5:3;;x:2"
            // applies chip 5 at level 3. The blank entry is skipped, and "x" parses to 0, so that
            // pair is skipped by the non-zero check.
            string[] ArrayStr = strCarChips.Split(';');
            for (int i = 0; i < ArrayStr.Length; i++)
            {
                if (ArrayStr[i].Trim() == string.Empty) continue;
                string[] s = ArrayStr[i].Split(':');
                if (s.Length >= 2)
                {
                    int chipId = 0;
                    int.TryParse(s[0], out chipId);
                    int chipLevel = 0;
                    int.TryParse(s[1], out chipLevel);
                    if (chipId != 0 && chipLevel != 0)
                    {
                        carProps.chipManager.ApplyChip(chipId, chipLevel);
                    }
                }
            }
        }

        #endregion
        #region Set data started player
        // On the owning client, HP, weapon items and skill cooldowns come from reconnect data held
        // in SGPlayersManager, and each part is cleared after use.
        if (isLocalPlayer)
        {
            // Clears the respawn flag in the shared reconnect data.
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.isRespawning = false;

            // A non-zero reconnect max HP overrides the config value. It is then zeroed in the
            // shared data so a later spawn falls back to the stat table.
            if (reconnectMaxHP != 0)
            {
                NetworkmaxHP = reconnectMaxHP;
                //Reset SyncData reconnect
                Singleton<SGPlayersManager>.Instance.syncDataReconnect.maxHP = 0;
            }
            // 0 means no saved HP. For example, a saved 0 starts the car at maxHP, while a saved
            // 350 restores 350.
            CurrentHP = (reconnectCurrentHP == 0)?maxHP:reconnectCurrentHP;
            //Reset SyncData reconnect
            Singleton<SGPlayersManager>.Instance.syncDataReconnect.currentHP = 0;
            // Sends the starting HP to the server.
            CallCmdUpdateHP(CurrentHP);



            //weapon Item
            if (Singleton<SGPlayersManager>.Instance.syncListWeaponItems != null && Singleton<SGPlayersManager>.Instance.syncListWeaponItems.Length > 0)
            {
                // Restores items held before reconnecting. Entries with amount ≤ 0 or with no gun
                // config for their name are skipped.
                for (int i = 0; i < Singleton<SGPlayersManager>.Instance.syncListWeaponItems.Length; i++)
                {
                    UnetDefineData.SyncListWeaponsItem syncListWeaponsItem = Singleton<SGPlayersManager>.Instance.syncListWeaponItems[i];
                    if (syncListWeaponsItem.amount <= 0) continue;
                    ConfigGunRecord config = SGConfigManager.configGun.GetGunByName(syncListWeaponsItem.weaponName);
                    if (config != null)
                    {
                        // AddGunItemPrefab returns the slot the item landed in. Slots 0 and 1 are
                        // gun-item slots in listSlotItemUI; 2 and above map to grenade slots at
                        // slotItem − 2, so slot 3 is grenade slot 1.
                        int slotItem = AddGunItemPrefab(syncListWeaponsItem.weaponName, (ushort)syncListWeaponsItem.amount);

                        int amountExtra = 0;
                        if (slotItem < 2)
                        {
                            // Shows the item icon at full opacity in its slot.
                            listSlotItemUI[slotItem].sprite = SpriteRepository.GetWeaponItemSprite(config.iconName);
                            listSlotItemUI[slotItem].color = new Color(1f, 1f, 1f, 1f);
                            amountExtra = carProps.gunner.ListGuns.ElementAt(slotItem).Value.CurrentAmmo;
                            if (slotItem < listSlotItemUI.Count && slotItem < carProps.gunner.ListGuns.Count)
                            {
                                // The slot's "amount_Extra" text shows the gun's current ammo.
                                listSlotItemUI[slotItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = amountExtra.ToString();
                            }
                        }
                        else
                        {
                            int slotIndex = slotItem - 2;
                            listSlotGrenadeUI[slotIndex].sprite = SpriteRepository.GetWeaponItemSprite(config.iconName);
                            listSlotGrenadeUI[slotIndex].color = new Color(1f, 1f, 1f, 1f);

                            amountExtra = carProps.gunner.ListGrenadeItem.ElementAt(slotIndex).Value.CurrentAmmo;
                            if (slotIndex < listSlotGrenadeUI.Count && slotIndex < carProps.gunner.ListGrenadeItem.Count)
                            {
                                listSlotGrenadeUI[slotIndex].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = amountExtra.ToString();
                            }
                        }

                        // Tells the server which slot now holds this item and how much.
                        CallCmdAddItemToList(slotItem, syncListWeaponsItem.amount, syncListWeaponsItem.weaponName);
                    }
                }
                // Replaces the list with an empty array so the same items are not restored again
                // on a later setup.
                Singleton<SGPlayersManager>.Instance.syncListWeaponItems = new UnetDefineData.SyncListWeaponsItem[] { };
            }

            //skill
            if (!MainUI.Instance.isFirstPlayerSpawn && Singleton<SGPlayersManager>.Instance.skillDataReconnect.isReconnect)
            {
                // Stack and cooldown are restored only when this is not the first spawn and the
                // reconnect flag is set. Every support skill gets the same saved cooldown.
                carProps.gunner.specialSkill.CurrentStack = Singleton<SGPlayersManager>.Instance.skillDataReconnect.stackSpecialSkill;
                carProps.gunner.specialSkill.currentTimeStackCoolDown = Singleton<SGPlayersManager>.Instance.skillDataReconnect.cooldownSpecialSkill;
                //Support skill
                for (int i = 0; i < carProps.skillManager.supportSkills.Count; i++)
                {
                    carProps.skillManager.supportSkills[i].m_currentTimeCooldown = Singleton<SGPlayersManager>.Instance.skillDataReconnect.cooldownSupportSkill;
                }


                // Mirrors the restored stack and cooldown into MainUI for display.
                MainUI.Instance.playerCurStack = carProps.gunner.specialSkill.CurrentStack;
                MainUI.Instance.playerCurTimeCooldown = carProps.gunner.specialSkill.currentTimeStackCoolDown;
            }
            // Reset whether or not it was used, so the saved skill data applies at most once.
            Singleton<SGPlayersManager>.Instance.skillDataReconnect = new UnetDefineData.SkillDataReconnect();
        }
        else
        {
            // Remote cars set up their support skills, nickname, display UI and spawn pose here.
            SetSkillSupport();

            SetNickName(nickName);

            // Only a process that is not the server applies the skin here.
            if (!isServer)
                SetSkin();

            // When no character record exists for idxPlayerPrefab, charName and carName keep their
            // current values.
            ConfigCharacterRecord ch = SGConfigManager.configCharacter.GetCharByID(idxPlayerPrefab);
            if (ch != null)
            {
                charName = ch.characterIcon;
                carName = ch.carName;
            }

            CurrentHP = currentHP;
            // The floating health bar is built only when a camera canvas exists. Its background
            // image and fill start disabled, and the fill is coloured by tag: blue for Ally, red
            // for Enemy, and prefab colour otherwise.
            if (carProps.cameraCanvas != null)
            {
                carProps.healthBarTrans = SGGameObjectUtils.LoadGameObject("Prefabs/GameStuffs/HealthBar").transform;
                carProps.healthBarTrans.SetParent(carProps.cameraCanvas.transform);
                carProps.healthBarTrans.position = carProps.com.transform.position;
                carProps.healthBarTrans.localScale = Vector3.one;
                carProps.healthBarTrans.gameObject.SetActive(true);

                carProps.healthBarTrans.GetComponent<Image>().enabled = false;
                carProps.healthBarImage = carProps.healthBarTrans.GetChild(0).GetComponent<Image>();
                carProps.healthBarImage.enabled = false;
                if (CompareTag("Ally")) carProps.healthBarImage.color = new Color(0f, 161f / 255f, 1f, 1f);
                else if (CompareTag("Enemy")) carProps.healthBarImage.color = new Color(1f, 26f / 255f, 0f, 1f);

                // The nickname text sits under the health bar and shows the synced nickName.
                carProps.nicknameTrans = carProps.healthBarTrans.FindChild("TextNickname");
                carProps.nicknameTrans.GetComponent<Text>().text = nickName;

                carProps.emojiOnNickname = carProps.nicknameTrans.FindChild("emoji").GetComponent<EmoticonController>();
                // A per-car emoji sprite is attached to the car 2.5 units up at 1.75 scale, and
                // starts hidden.
                carProps.emojiOnCar = SGGameObjectUtils.LoadGameObject("Prefabs/GameStuffs/SpriteEmoji").GetComponent<EmoticonController>();
                carProps.emojiOnCar.transform.SetParent(trans, false);
                carProps.emojiOnCar.transform.localPosition = new Vector3(0, 2.5f, 0);
                carProps.emojiOnCar.transform.localScale = new Vector3(1.75f, 1.75f, 1.75f);
                carProps.emojiOnCar.gameObject.SetActive(false);

                // In team modes an ally's nickname turns white, while an enemy's is always red to
                // match its bar. In other cases it keeps its prefab colour.
                if (CompareTag("Ally"))
                {
                    if (MainGameObserver.gameMode == GameMode.TeamDeathMatch ||
                        MainGameObserver.gameMode == GameMode.CaptureThePoint)
                    {
                        carProps.nicknameTrans.GetComponent<Text>().color = Color.white;
                    }
                }
                else if (CompareTag("Enemy"))
                {
                    carProps.nicknameTrans.GetComponent<Text>().color = new Color(1f, 26f / 255f, 0     , 1f);
                }
            }

            //set position first
            carUserControl._results.position = trans.position;
            // Seeds the control results with the current pose, so they are valid even when neither
            // override below applies.
            carUserControl._results.rotation = trans.rotation;
            // Vector3.zero means no saved pose, so a car really saved at the origin counts as
            // none. After restoring, both synced values are zeroed so a later setup does not move
            // the car back.
            if (reconnectPos != Vector3.zero)
            {
                carUserControl.SetStartPosition(reconnectPos);
                carUserControl.SetStartRotation(Quaternion.Euler(reconnectRot));
                trans.position = reconnectPos;
                trans.rotation = Quaternion.Euler(reconnectRot);
                NetworkreconnectPos = Vector3.zero;
                NetworkreconnectRot = Vector3.zero;
            }
            else if (MainGameObserver.gameMode == GameMode.TeamDeathMatch ||
                     MainGameObserver.gameMode == GameMode.CaptureThePoint)
            {
                // Team modes place the car at a spawn point from the team's list: team 0 uses list
                // A and any other team uses list B. If the list is empty, the car goes to the
                // origin with zero rotation.
                float posX = 0;
                float posY = 0;
                float posZ = 0;
                float rotX = 0;
                float rotY = 0;
                float rotZ = 0;
                if (team == 0)
                {
                    if (MainGameObserver.Instance.listPosTeamA.Count > 0)
                    {
                        // The index is slotId / 2, so slots 4 and 5 both use point 2; slotId / 2
                        // must be below the list count.
                        posX = MainGameObserver.Instance.listPosTeamA[slotId / 2].posX;
                        posY = MainGameObserver.Instance.listPosTeamA[slotId / 2].posY;
                        posZ = MainGameObserver.Instance.listPosTeamA[slotId / 2].posZ;
                        rotX = MainGameObserver.Instance.listPosTeamA[slotId / 2].rotX;
                        rotY = MainGameObserver.Instance.listPosTeamA[slotId / 2].rotY;
                        rotZ = MainGameObserver.Instance.listPosTeamA[slotId / 2].rotZ;
                    }
                }
                else
                {
                    if (MainGameObserver.Instance.listPosTeamB.Count > 0)
                    {
                        posX = MainGameObserver.Instance.listPosTeamB[slotId / 2].posX;
                        posY = MainGameObserver.Instance.listPosTeamB[slotId / 2].posY;
                        posZ = MainGameObserver.Instance.listPosTeamB[slotId / 2].posZ;
                        rotX = MainGameObserver.Instance.listPosTeamB[slotId / 2].rotX;
                        rotY = MainGameObserver.Instance.listPosTeamB[slotId / 2].rotY;
                        rotZ = MainGameObserver.Instance.listPosTeamB[slotId / 2].rotZ;
                    }
                }

                // Both the controller's start pose and the transform are set, so they agree.
                carUserControl.SetStartPosition(new Vector3(posX, posY, posZ));
                carUserControl.SetStartRotation(Quaternion.Euler(rotX, rotY, rotZ));
                trans.position = new Vector3(posX, posY, posZ);
                trans.rotation = Quaternion.Euler(rotX, rotY, rotZ);
            }

            // Gives the remote car every weapon item in its synced list.
            for (int i = 0; i < syncWeaponsItem.Count; i++)
            {
                AddGunItemPrefab(syncWeaponsItem[i].weaponName, (ushort)syncWeaponsItem[i].amount);
            }

            // Allies are added to the teammate info panel.
            if (CompareTag("Ally"))
            {
                PlayerInfoUI.Instance.AddTeammateInfoUI(this);
            }
        }
        #endregion
        // Every client, for both local and remote cars, registers the car with the in-game
        // ranking.
        if (!isServer)
            RankingInGame.Instance.InitCarInfo(this);
    }

    /// <summary>
    /// The server only tracks heartbeat time. Clients tick skills and status effects while alive,
    /// then run the local or remote update.
    /// </summary>
    void Update()
    {
        if (isServer)
        {
            // Time accumulates every frame, and once it passes heartBeatTimeout the owning client
            // connection is dropped and the timer restarts at 0.
            curTimeHeartBeat += Time.deltaTime;
            if (curTimeHeartBeat > heartBeatTimeout)
            {
                GetComponent<NetworkIdentity>().connectionToClient.Disconnect();
                curTimeHeartBeat = 0;
            }
        }
        else
        {
            // Skill and status-effect timers pause while the car is dead.
            if (!carProps.IsDie)
            {
                carProps.skillManager.Update();
                carProps.statusEffectManager.Update();
            }
            if (!isLocalPlayer)
            {
                UpdateNonLocalPlayer();
            }
            else
            {
                UpdateLocalPlayer();
            }
        }
    }

    /// <summary>
    /// For other players' cars, the health bar is kept above the car and the guns follow the aim
    /// target and fire at the synced targetId.
    /// </summary>
    void UpdateNonLocalPlayer()
    {
        //healthBar update
        if (carProps.healthBarTrans != null)
        {
            // Keeps the bar 1.5 units above the car's com transform.
            carProps.healthBarTrans.position = carProps.com.transform.position + new Vector3(0, 1.5f, 0);
        }

        if (!carProps.IsDie)
        {
            //rotation
            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                // Each frame the gun turns 10% of the way toward the aim target, so the turn speed
                // depends on frame rate.
                carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.Slerp(carProps.gunner.mainGuns[i].transform.localRotation, Quaternion.LookRotation(aimTarget.transform.localPosition - carProps.gunner.mainGuns[i].transform.localPosition), .1f);
            }

            //fire
            if (targetId != uint.MinValue)
            {
                // uint.MinValue (0) means no target; any other id starts firing, and 0 cancels it.
                FireMainGun(targetId);
            }
            else
            {
                CancelFireMainGun();
            }
        }
    }

    /// <summary>
    /// Runs for the owning client: it picks the closest radar enemy, syncs it as targetId,
    /// auto-fires and places the aim marker, then handles the camera and hotkeys.
    /// </summary>
    void UpdateLocalPlayer()
    {
        if (activeSkill != null)
        {
            // While an active skill exists, its cooldown is pushed to the UI every frame.
            MainUI.Instance.MakeCooldownSupportSkill(activeSkill.GetSkillCoolDown);
        }
        if (!carProps.IsDie)
        {
            if (carProps.listRadarTarget.Count > 0)
            {
                // A far point makes the first enemy found closer than the starting value. The id 0
                // means no target was found.
                Vector3 closestTargetPos = new Vector3(1000000, 0, 0);
                uint closestTargetId = uint.MinValue;
                bool isBot = false;
                // The list is walked backwards, so removing the current entry does not skip the
                // next one.
                for (int i = carProps.listRadarTarget.Count - 1; i >= 0; i--)
                {
                    Transform t = carProps.listRadarTarget[i];
                    if (t == null)
                    {
                        // Destroyed targets compare equal to null and are dropped.
                        carProps.listRadarTarget.RemoveAt(i);
                        continue;
                    }
                    if (t.GetComponent<PlayerControllerNetwork>() != null)
                    {
                        PlayerControllerNetwork p = t.GetComponent<PlayerControllerNetwork>();
                        // Dead or jamming cars leave the radar list and can't be targeted.
                        if (p.carProps.IsDie || p.carProps.isJamming)
                        {
                            carProps.listRadarTarget.Remove(t);
                            continue;
                        }

                        // Only Enemy-tagged cars compete. Distance is measured from the gunner to
                        // the target's transform, but the aim point stored is the target's com
                        // position.
                        if (t.CompareTag("Enemy") && carProps.gunner != null && Vector3.Distance(carProps.gunner.transform.position, t.position) < Vector3.Distance(carProps.gunner.transform.position, closestTargetPos))
                        {
                            closestTargetPos = p.carProps.com.position;
                            closestTargetId = p.unetId;
                            continue;
                        }
                    }
                    else if (t.GetComponent<BaseController>())
                    {
                        BaseController bc = t.GetComponent<BaseController>();

                        if (bc.carProps.IsDie || bc.carProps.isJamming)
                        {
                            carProps.listRadarTarget.Remove(t);
                            continue;
                        }

                        if (t.CompareTag("Enemy") && carProps.gunner != null && Vector3.Distance(carProps.gunner.transform.position, t.position) < Vector3.Distance(carProps.gunner.transform.position, closestTargetPos))
                        {
                            closestTargetPos = bc.carProps.com.position;
                            closestTargetId = bc.id;
                            isBot = true;
                            continue;
                        }
                    }
                }

                //send target id to server
                if (targetId != closestTargetId)
                {
                    // The command is sent only when the choice changes, and the local value is
                    // then updated to match.
                    CallCmdUpdateTargetId(closestTargetId);
                }
                NetworktargetId = closestTargetId;

                //select target for guns and auto fire
                if (targetId != uint.MinValue && ManualSingletonMono<MainUI>.Instance.isActiveAndEnabled)
                {
                    // Auto-fire also needs the MainUI instance to be active and enabled.
                    FireMainGun(targetId, isBot);
                }
                else
                {
                    CancelFireMainGun();
                }

                //post process AI gun aim for closest target found
                if (targetId != uint.MinValue)
                {
                    // With a target, the marker moves onto it, its child indicator is shown and
                    // the plain sprite is hidden.
                    aimTarget.position = closestTargetPos;
                    aimTarget.transform.GetChild(0).gameObject.SetActive(true);
                    aimTargetSprite.enabled = false;

                    Plane p = new Plane(carProps.camTarget.transform.forward, carProps.camTarget.transform.position);
                    // Distance is taken from the plane facing the camera target and is clamped to
                    // at least 12, and the marker scale is 0.25 times that distance. For example,
                    // 40 gives 10, and 5 (or any point behind the plane, which is negative) gives
                    // 12 × 0.25 = 3.
                    float distanceCamToAim = p.GetDistanceToPoint(closestTargetPos);
                    if (distanceCamToAim < 12) distanceCamToAim = 12;
                    aimTarget.localScale = Vector3.one * distanceCamToAim * 0.25f;
                }
                else
                {
                    // Without a target, the marker returns to its original pose and sprite, and
                    // the guns ease back toward it.
                    aimTarget.localPosition = originAimPos;
                    aimTarget.localScale = originAimScale;
                    aimTargetSprite.enabled = true;
                    aimTarget.transform.GetChild(0).gameObject.SetActive(false);

                    for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
                    {
                        carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.Slerp(carProps.gunner.mainGuns[i].transform.localRotation, Quaternion.LookRotation(aimTarget.transform.localPosition - carProps.gunner.mainGuns[i].transform.localPosition), .1f);
                    }
                }
            }
            else
            {
                // An empty radar list clears the target on the server once, stops firing and
                // resets the aim marker and guns.
                if (targetId != uint.MinValue)
                {
                    CallCmdUpdateTargetId(uint.MinValue);
                }
                NetworktargetId = uint.MinValue;

                CancelFireMainGun();

                aimTarget.localPosition = originAimPos;
                aimTarget.localScale = originAimScale;
                aimTargetSprite.enabled = true;
                aimTarget.transform.GetChild(0).gameObject.SetActive(false);

                for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
                {
                    carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.Slerp(carProps.gunner.mainGuns[i].transform.localRotation, Quaternion.LookRotation(aimTarget.transform.localPosition - carProps.gunner.mainGuns[i].transform.localPosition), .1f);
                }
            }
        }
        // Runs even while dead.
        SetLookAtCam();

        //hotkey
        if (MainGameObserver.Instance.isPlayingGame)
        {
            // Hotkeys work only while a game is in progress.
            CheckHotKey();
        }
    }

    /// <summary>
    /// Removes the floating UI this car created and unhooks its event handlers. When the network
    /// server is active, it also reports the player's disconnect.
    /// </summary>
    private void OnDestroy()
    {
        if (carProps.healthBarTrans != null)
        {
            Destroy(carProps.healthBarTrans.gameObject);
        }
        if (carProps.nicknameTrans != null)
        {
            Destroy(carProps.nicknameTrans.gameObject);
        }
        // A headless server has no EmoticonUI, and the instance is checked before the handler is
        // removed.
        if (!OverloadSFS.isServerHeadless && ManualSingletonMono<EmoticonUI>.IsInstanceValid())
        {
            ManualSingletonMono<EmoticonUI>.Instance.OnShowEmoticon -= OnShowEmoticon;
        }

        if (NetworkServer.active)
        {
            // On an active server, losing this object is reported as a player disconnect.
            OverloadUnet.Instance.InvokePlayerDisconnect(this);
        }

        //remove event
        MainUI.UseBoost -= UseActiveSkill;
    }

    /// <summary>
    /// J fires the special skill, K, L and E use item slots 0, 1 and 2, and Q uses the active
    /// skill, passing false.
    /// </summary>
    void CheckHotKey()
    {
        //press J to use special skill
        if (Input.GetKeyDown(KeyCode.J))
        {
            FireSpecialGun();
        }

        //press K to use item
        if (Input.GetKeyDown(KeyCode.K))
        {
            FireWeaponItem(0);
        }

        //press L to use item
        if (Input.GetKeyDown(KeyCode.L))
        {
            FireWeaponItem(1);
        }

        //press E to use item
        if (Input.GetKeyDown(KeyCode.E))
        {
            FireWeaponItem(2);
        }

        //press Q to use skill
        if (Input.GetKeyDown(KeyCode.Q))
        {
            UseActiveSkill(false);
        }
    }

    /// <summary>
    /// Does nothing while idleState is set. Otherwise it finds the target among networked players,
    /// or among bots when targetIsBot is true, and returns if the target is missing or jamming.
    /// Each main gun is snapped to face the target's collider bounds centre before the gunner
    /// fires.
    /// </summary>
    void FireMainGun(uint _targetId, bool targetIsBot = false)
    {
        if (idleState)
        {
            return;
        }

        Transform attackTarget = null;

        if (!targetIsBot)
        {
            // If the id is not in unetPlayers, attackTarget stays null and is passed to the gunner
            // as null.
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_targetId))
            {
                PlayerControllerNetwork targetCarController = Singleton<SGPlayersManager>.Instance.unetPlayers[_targetId].pNet;
                if (targetCarController == null || targetCarController.carProps.isJamming)
                {
                    return;
                }

                attackTarget = targetCarController.transform;

                for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
                {
                    // Unlike the 10% Slerp used elsewhere, this sets world rotation directly, so
                    // the guns snap onto the target.
                    var rotation = Quaternion.LookRotation(targetCarController.carProps.refColliders.bounds.center - carProps.gunner.mainGuns[i].transform.position);
                    carProps.gunner.mainGuns[i].transform.rotation = rotation;
                }
            }
        }
        else
        {
            if (BotUnetManager.Instance != null)
            {
                // Bots are matched by id in the bot manager's list; when there is no
                // BotUnetManager, attackTarget stays null.
                AIController targetAiController = BotUnetManager.Instance.listBotCarController.Find(r => r.id == _targetId);
                if (targetAiController == null || targetAiController.carProps.isJamming)
                {
                    return;
                }

                attackTarget = targetAiController.transform;

                for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
                {
                    var rotation = Quaternion.LookRotation(targetAiController.carProps.refColliders.bounds.center - carProps.gunner.mainGuns[i].transform.position);
                    carProps.gunner.mainGuns[i].transform.rotation = rotation;
                }
            }
        }

        // The ignore list is passed with the target to the gunner.
        carProps.gunner.FireMainGun(attackTarget,carProps.listIgnoreCol);
    }

    /// <summary>
    /// Stops firing on each main gun.
    /// </summary>
    public void CancelFireMainGun()
    {
        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            carProps.gunner.mainGuns[i].CancelFire();
        }
    }

    /// <summary>
    /// Does nothing while dead and logs an error when the car has no special skill. Otherwise, when
    /// the skill can be used, it asks the server to use it against the current targetId, which may
    /// be 0.
    /// </summary>
    public void FireSpecialGun()
    {
        if (carProps.IsDie)
            return;

        if (carProps.gunner == null || carProps.gunner.specialSkill == null)
        {
            Debug.LogError("Special gun not found! Pls recheck in car prefab");
        }
        else
        {
            if (carProps.gunner.specialSkill.isCanUse())
            {
                CallCmdUseSpecialSkill(targetId);
            }
        }
    }
    #endregion
}
