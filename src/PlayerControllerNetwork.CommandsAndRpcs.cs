/*
 * Defines the server commands and matching client RPCs for a networked car. They cover damage and
 * death bookkeeping, healing, shield display, knockback, item pickups, active skills, respawning,
 * kill and event notices, emoticons, bot state sync, and hooks for the kill and death counters. A
 * client calls a Cmd, the server checks it against its own state (IsDie, isAdmin, synced ammo) and
 * updates the authoritative fields, and a matching Rpc pushes the result to every client.
 * CmdSendDamage drives the kill flow into RpcOnDie, and CmdRespawnPlayer then swaps in a fresh
 * player object.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using Pathfinding.Serialization.JsonFx;

public partial class PlayerControllerNetwork : BaseControllerNetwork
{
    #region Damage, Die
    /// <summary>
    /// Applies damage to this car on the server. Admin cars ignore it. The damage is added to the
    /// attacker's match total only when the attacker is a registered player. In CaptureThePoint and
    /// TeamDeathMatch, dictAssists keeps the time of each attacker's latest hit, which later
    /// decides who earned an assist. HP is not clamped before the death check.
    /// </summary>
    [Command]
    public void CmdSendDamage(short _damage, uint _lastHitNetId)
    {
        if (isAdmin) return;
        currentHP = (short)(currentHP - _damage);
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_lastHitNetId))
        {
            Singleton<SGPlayersManager>.Instance.unetPlayers[_lastHitNetId].totalDamageInMatch += _damage;
        }

        if ((MainGameObserver.gameMode == GameMode.CaptureThePoint) || (MainGameObserver.gameMode == GameMode.TeamDeathMatch))
        {
            if (dictAssists.ContainsKey(_lastHitNetId))
            {
                dictAssists[_lastHitNetId] = Time.time;
            }
            else
            {
                dictAssists.Add(_lastHitNetId, Time.time);
            }
        }

        // Only the first lethal hit runs the death branch, because it sets IsDie; later hits on a
        // dead car fall to the else branch and just broadcast HP.
        if (currentHP <= 0 && !carProps.IsDie)
        {
            carProps.IsDie = true;
            uint lastHitIDtemp = _lastHitNetId;
            string assistString = string.Empty;
            
            // Stops the scheduled HP regeneration so a dead car cannot heal back above zero.
            CancelInvoke("InvokeAutoRegenHP");

            countDead = (ushort)(countDead + 1);
            currentHP = 0;

            reconnectMaxHP = reconnectCurrentHP = 0;
            reconnectPos = reconnectRot = Vector3.zero;

            syncWeaponsItem.Clear();


            carProps.IsDie = true;

            // The victim's streak is folded into its best streak and reset, while lastKillStreak
            // keeps the old value for the revenge check in RpcOnDie.
            ushort lastKillStreak = 0;
            if (curKillStreak > maxKillStreak)
            {
                maxKillStreak = curKillStreak;
            }
            lastKillStreak = curKillStreak;
            curKillStreak = 0;

            if (CaptureThePoint.Instance != null)
            {
                CaptureThePoint.Instance.OnPlayerDie(Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].pNet);
            }


            // Every attacker who hit within assistDuration seconds is written into assistString as
            // "id;", for example "12;15;". The killer can appear there too. countAssist only grows
            // for other registered players, and only when the killer id is nonzero. RpcOnDie
            // filters the killer back out when building names.
            foreach (var d in dictAssists)
            {
                float time = d.Value;
                if ((Time.time - time) <= (SGConfigManager.configUtility.record.assistDuration))
                {
                    uint idAssist = d.Key;
                    assistString = assistString + idAssist + ";";

                    if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(idAssist))
                    {
                        if ((idAssist != lastHitIDtemp) && (lastHitIDtemp != 0) && Singleton<SGPlayersManager>.Instance.unetPlayers[idAssist].pNet != null)
                        {
                            PlayerControllerNetwork pcnNet = Singleton<SGPlayersManager>.Instance.unetPlayers[idAssist].pNet;
                            pcnNet.countAssist = (ushort)(pcnNet.countAssist + 1);
                        }
                    }
                }
            }
            dictAssists.Clear();

            
            // Killer rewards apply only when the killer is a registered player. The killer gains a
            // kill, a streak step, a possibly higher best streak, the kill event and a
            // destroyed-car count. In TeamDeathMatch a team 0 killer scores for team A and any
            // other team for team B.
            ushort lastKillerKillStreak = 0;
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(lastHitIDtemp))
            {
                PlayerControllerNetwork pcnKiller = Singleton<SGPlayersManager>.Instance.unetPlayers[lastHitIDtemp].pNet;

                pcnKiller.countKilled = (ushort)(pcnKiller.countKilled + 1);
                pcnKiller.curKillStreak++;

                lastKillerKillStreak = pcnKiller.curKillStreak;
                if (pcnKiller.curKillStreak > pcnKiller.maxKillStreak)
                {
                    pcnKiller.maxKillStreak = pcnKiller.curKillStreak;
                }
                
                pcnKiller.carEvent.InvokeKillEvent(pcnKiller.countKilled);

                Singleton<SGPlayersManager>.Instance.unetPlayers[lastHitIDtemp].numDestroyCar += 1;

                if (MainGameObserver.gameMode == GameMode.TeamDeathMatch)
                {
                    if (Singleton<SGPlayersManager>.Instance.unetPlayers[lastHitIDtemp].pNet.team == 0)
                    {
                        MainGameObserver.Instance.scoreTeamA = (ushort)(MainGameObserver.Instance.scoreTeamA + 1);
                    }
                    else
                    {
                        MainGameObserver.Instance.scoreTeamB = (ushort)(MainGameObserver.Instance.scoreTeamB + 1);
                    }
                }
                
                // BonusHP
                int idxCharKiller = Singleton<SGPlayersManager>.Instance.unetPlayers[lastHitIDtemp].pNet.idxPlayerPrefab;
                // A killer whose character class is "Tanker" regains recoverHpOnKill HP, capped at
                // its maxHP and broadcast. For example, 300 HP of 1000 with 150 recovery becomes
                // 450.
                ConfigCharacterRecord charConfig = SGConfigManager.configCharacter.GetCharByID(idxCharKiller);
                if (charConfig != null && charConfig.charClass.Equals("Tanker"))
                {
                    short add_hp = (short)Mathf.Clamp(Singleton<SGPlayersManager>.Instance.unetPlayers[lastHitIDtemp].pNet.currentHP + (short)SGConfigManager.configUtility.record.recoverHpOnKill, 0, pcnKiller.maxHP);
                    Singleton<SGPlayersManager>.Instance.unetPlayers[lastHitIDtemp].pNet.currentHP = add_hp;
                    Singleton<SGPlayersManager>.Instance.unetPlayers[lastHitIDtemp].pNet.CallRpcUpdateHP(add_hp);
                }
            }
            // The death RPC carries the killer id, the assist list and both streaks. The killer
            // streak stays 0 when the killer is not a registered player.
            CallRpcOnDie(_lastHitNetId, assistString, lastKillerKillStreak, lastKillStreak);
        }
        else
        {
            CallRpcSendDamage(currentHP, _lastHitNetId);
        }
    }


    /// <summary>
    /// RPC này sử dụng theo ngữ cảnh: Một clien muốn nhắc cho tất cả mọi người biết là local player đang trong trạng thái rảnh rỗi. Thông báo tới tất cả số máu và unetid local player đã bị tấn công
    /// </summary>
    [ClientRpc]
    public void RpcSendDamageIdle(short _currentHP, uint _lastHitNetId, uint _unetIDTakeDamage)
    {
        // Unlike RpcSendDamage, the damaged car is named by _unetIDTakeDamage, so this object can
        // relay HP for another player. Unknown ids or a missing controller end the call with no
        // change.
        PlayerControllerNetwork pController = null;
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_unetIDTakeDamage))
        {
            pController = Singleton<SGPlayersManager>.Instance.unetPlayers[_unetIDTakeDamage].pNet;
        }
        if (pController == null) return;

        pController.CurrentHP = _currentHP;

        if (!isLocalPlayer && _lastHitNetId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId)
        {
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.enabled = true;
                Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.Play("target_anim", -1, 0f);
            }
        }
    }

    /// <summary>
    /// Stores the server's copy of the current target id, which admin cars never update.
    /// </summary>
    [Command]
    public void CmdUpdateTargetId(uint _targetId)
    {
        if (isAdmin) return;
        this.targetId = _targetId;
    }
    #endregion

    /// <summary>
    /// Accepts an HP value reported by the client only while the car is alive, and rebroadcasts it
    /// unchanged without clamping.
    /// </summary>
    [Command]
    public void CmdUpdateHP(short _hp)
    {
        if (!carProps.IsDie) {
            this.currentHP = _hp;
            CallRpcUpdateHP(_hp);
        }

    }
    /// <summary>
    /// Heals the player named by unetId, which is not necessarily the caller, such as the ambulance
    /// passive's heal. Dead or unknown cars are skipped. The result is clamped between 0 and that
    /// car's maxHP: 950 + 100 with max 1000 gives 1000. A negative amount lowers HP.
    /// </summary>
    [Command]
    public void CmdHealHP(uint unetId, short _hp)
    {
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(unetId))
        {
            PlayerControllerNetwork curCarNetwork = Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].pNet;
            if (curCarNetwork != null && !curCarNetwork.carProps.IsDie)
            {
                curCarNetwork.currentHP = (short)(curCarNetwork.currentHP + _hp);
                curCarNetwork.currentHP = (short)Mathf.Clamp(curCarNetwork.currentHP, 0, curCarNetwork.maxHP);
                curCarNetwork.CallRpcUpdateHP(curCarNetwork.currentHP);
            }
        }
    }
    /// <summary>
    /// Goes through the CurrentHP property rather than the field, unlike the server commands, so
    /// client-side HP handling runs.
    /// </summary>
    [ClientRpc]
    public void RpcUpdateHP(short _hp)
    {
        this.CurrentHP = _hp;
    }

    /// <summary>
    /// Relays only the shield's visibility; the guard value itself is changed by the damage
    /// methods, not here.
    /// </summary>
    [Command]
    public void CmdUpdateGuard(bool activeGuard)
    {
        CallRpcUpdateGuard(activeGuard);
    }

    [ClientRpc]
    public void RpcUpdateGuard(bool activeGuard)
    {
        carProps.shield.SetActive(activeGuard);
    }

    /// <summary>
    /// Knockback on every client. Unless immune to shock, velocity is zeroed and posExplosion times
    /// force is applied at the com in Acceleration mode. The vector is used as given, scaled by
    /// force, not as a direction from the blast. The damage is then reported through the event and
    /// added to totalDamage on each copy.
    /// </summary>
    [ClientRpc]
    public void RpcTakeForceImpact(short damage, Vector3 posExplosion, float force, float radiusImpact, uint ownerId)
    {
        if(!carProps.immuneShock) 
        {
            carController.rigid.velocity = Vector3.zero;
            carController.rigid.AddForceAtPosition(posExplosion * force, carProps.com.position, ForceMode.Acceleration);
        }


        carEvent.InvokeTakeForceDamage(damage, force, radiusImpact, 1f, ownerId);

        totalDamage += damage;
    }

    [Command]
    public void CmdTakeForceImpact(short damage, Vector3 posExplosion, float powerImpact, float radiusImpact, uint ownerId)
    {
        CallRpcTakeForceImpact(damage, posExplosion, powerImpact, radiusImpact, ownerId);
    }


    /// <summary>
    /// Adds the picked-up gun on every client with the configured ammo. An index of -1 from
    /// AddGunItemPrefab means nothing was added. The owner then fills its HUD slot, using the same
    /// 0–1 gun and 2-up grenade encoding, and reports the ammo to the server. That report seeds the
    /// synced list CmdFireWeaponItem spends from. It is sent even if the item prefab fails to load,
    /// with ammo 0.
    /// </summary>
    [ClientRpc]
    public void RpcAddGunWeaponItem(short id, uint itemNetId)
    {
        ushort amount = 0;

        ConfigItemRecord item = SGConfigManager.configItem.GetItemById(id);
        if (item != null)
        {
            amount = (ushort)item.amount;
            int index = AddGunItemPrefab(item.gunPrefab, amount);

            if (index != -1 && isLocalPlayer)
            {
                BaseItem prefabChild = Resources.Load<BaseItem>("Prefabs/Items/" + item.itemPrefab);

                int currentAmmo = 0;
                if (prefabChild != null)
                {
                    if (index < 2)
                    {
                        listSlotItemUI[index].sprite = prefabChild.GetComponent<SpriteRenderer>().sprite;
                        listSlotItemUI[index].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

                        currentAmmo = carProps.gunner.ListGuns.ElementAt(index).Value.CurrentAmmo;
                        if (index < listSlotItemUI.Count && index < carProps.gunner.ListGuns.Count)
                        {
                            listSlotItemUI[index].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = currentAmmo.ToString();
                        }
                    }
                    else
                    {
                        int idxGrenade = index - 2;

                        listSlotGrenadeUI[idxGrenade].sprite = prefabChild.GetComponent<SpriteRenderer>().sprite;
                        listSlotGrenadeUI[idxGrenade].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                        currentAmmo = carProps.gunner.ListGrenadeItem.ElementAt(idxGrenade).Value.CurrentAmmo;

                        if (idxGrenade < listSlotGrenadeUI.Count && idxGrenade < carProps.gunner.ListGrenadeItem.Count)
                        {
                            listSlotGrenadeUI[idxGrenade].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = currentAmmo.ToString();
                        }
                    }
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddTextGetItem(item.itemName);
                }
                CallCmdAddItemToList(index, currentAmmo, item.gunPrefab);
            }
        }
    }

    /// <summary>
    /// Inserts or updates the synced ammo entry for a slot index. An existing entry keeps its
    /// weapon name and gets the new amount; otherwise a new entry is appended.
    /// </summary>
    [Command]
    public void CmdAddItemToList(int idxWeapon, int currentAmmo, string weaponName)
    {
        bool isExist = false;
        for (int i = 0; i < syncWeaponsItem.Count; i++)
        {
            if (syncWeaponsItem[i].idxWeapon == idxWeapon)
            {
                UnetDefineData.SyncListWeaponsItem temp = syncWeaponsItem[i];
                temp.amount = currentAmmo;
                syncWeaponsItem[i] = temp;
                isExist = true;
                break;
            }
        }
        if (!isExist)
        {
            UnetDefineData.SyncListWeaponsItem tempItem = new UnetDefineData.SyncListWeaponsItem();
            tempItem.idxWeapon = idxWeapon;
            tempItem.weaponName = weaponName;
            tempItem.amount = currentAmmo;
            syncWeaponsItem.Add(tempItem);
        }
    }

    /// <summary>
    /// Only a living car can take a gun pickup. All clients add the weapon before the server
    /// destroys the pickup object.
    /// </summary>
    [Command]
    public void CmdAddGunWeaponItem(short configItemID, uint itemNetId)
    {
        if (!carProps.IsDie)
        {
            CallRpcAddGunWeaponItem(configItemID, itemNetId);
            MainGameObserver.Instance.DestroyItem(itemNetId);
        }
    }

    /// RPC đồng bộ item được sử dụng bởi tất cả nhân vật app, dùng để tạo ra item hiệu ứng.
    [ClientRpc]
    public void RpcGetSupportItem(short itemId, uint itemNetId, short _currentHP, float _highDamage, float _duration)
    {
        // Dead cars ignore the result. HP is set to the server's value; a positive damage buff
        // boosts the gunner and shows the Power_Up effect. That effect is loaded once, under
        // meshParticle when present or else the particles container, and reused afterwards.
        if (!carProps.IsDie)
        {
            this.CurrentHP = _currentHP;

            if (_highDamage > 0)
            {
                carProps.gunner.OnBuffDamageByItem(_highDamage);

                if (carProps.highDamage == null)
                {
                    if (carProps.meshParticle != null)
                        carProps.highDamage = SGGameObjectUtils.LoadGameObject(carProps.meshParticle.transform, "Prefabs/Effects/Power_Up");
                    else
                        carProps.highDamage = SGGameObjectUtils.LoadGameObject(carProps.particlesContainer, "Prefabs/Effects/Power_Up");
                }

                if (carProps.meshParticle != null)
                    carProps.meshParticle.SetActive(true);
                carProps.highDamage.SetActive(true);


                //Disable item effect after buff item duration.
                CancelInvoke("InvokeDisableBuffDamage");
                Invoke("InvokeDisableBuffDamage", (_duration));
            }
        }
    }

    /// Dùng item support (Repair Car)
    [Command]
    public void CmdGetSupportItem(short configItemID, uint itemNetId)
    {
        if (!carProps.IsDie)
        {
            short _hpRestore = 0;
            float _highDamage = 0;
            float _duration = 0;

            ConfigItemRecord bi = SGConfigManager.configItem.GetItemById(configItemID);
            if (bi != null)
            {
                _hpRestore = (short)bi.hpRestore;
                _highDamage = bi.highDamage;
                _duration = bi.duration;
            }

            if (_hpRestore > 0)
            {
                int increase_hp = Mathf.Max(_hpRestore, (int)(maxHP * SGConfigManager.configUtility.record.medkitHpPercent));
                currentHP = (short)Mathf.Clamp(currentHP + increase_hp + carProps.moreSupport, 0, maxHP);
            }

            MainGameObserver.Instance.DestroyItem(itemNetId);
            CallRpcGetSupportItem(configItemID, itemNetId, currentHP, _highDamage, _duration);
        }
    }

    [Command]
    public void CmdDestroyItem(uint itemNetId)
    {
        MainGameObserver.Instance.DestroyItem(itemNetId);
    }

    /// <summary>
    /// Replays the active skill on every client, including the caller, with the same temporary
    /// nitro swap as UseActiveSkill. A null activeSkill after the swap simply skips the activation.
    /// </summary>
    [ClientRpc]
    public void RpcUseActiveSkill(bool isNitro)
    {
        var tempSkill = activeSkill;

        //Kích hoạt nitro trước khi sử dụng skill hiện tại
        if (isNitro)
        {
            carProps.skillManager.SetSupportSkillByID(1, this.gameObject);
        }

        if (activeSkill != null)
        {
            activeSkill.DoActiveSupportSkill();
        }

        //set activeSupportSkill quay lại skill hiện tại
        if (isNitro)
        {
            carProps.skillManager.SetSupportSkillByID(tempSkill.id, this.gameObject);
        }
    }

    /// <summary>
    /// Dead cars cannot broadcast skill use, even though UseActiveSkill's local checks already
    /// passed.
    /// </summary>
    [Command]
    public void CmdUseActiveSkill(bool isNitro)
    {
        if (carProps.IsDie) return;

        CallRpcUseActiveSkill(isNitro);
    }

    /// <summary>
    /// Builds a new player object to replace the dead one. Only DeathMatch uses a NetworkManager
    /// start position; other modes spawn at the world origin with no rotation. Identity, team,
    /// loadout, kill, death and assist counts, best streak, start time and maxHP are copied, and
    /// the reconnect fields are zeroed. The connection is moved to the new object before the old
    /// one is destroyed.
    /// </summary>
    [Command]
    public void CmdRespawnPlayer()
    {
        Vector3 spawnPos = Vector3.zero;
        Quaternion spawnRot = Quaternion.identity;

        if (MainGameObserver.gameMode == GameMode.DeathMatch)
        {
            Transform startPos = NetworkManager.singleton.GetStartPosition();
            spawnPos = startPos.position;
            spawnRot = startPos.rotation;
        }

        GameObject newPlayer = (GameObject)Instantiate(NetworkManager.singleton.spawnPrefabs[idxPlayerPrefab], spawnPos, spawnRot);
        PlayerControllerNetwork newPNet = newPlayer.GetComponent<PlayerControllerNetwork>();

        newPNet.idxPlayerPrefab = this.idxPlayerPrefab;
        newPNet.countKilled = this.countKilled;
        newPNet.countDead = this.countDead;
        newPNet.countAssist = this.countAssist;
        newPNet.unetId = this.unetId;
        newPNet.team = this.team;
        newPNet.slotId = this.slotId;
        newPNet.nickName = this.nickName;
        newPNet.idSkillSupport = this.idSkillSupport;
        newPNet.skinId = this.skinId;
        newPNet.carId = this.carId;
        newPNet.strSkills = this.strSkills;
        newPNet.strCarChips = this.strCarChips;
        newPNet.maxKillStreak = this.maxKillStreak;
        newPNet.timeStartGame = this.timeStartGame;

        newPNet.maxHP = this.maxHP;

        newPNet.reconnectMaxHP = 0;
        newPNet.reconnectCurrentHP = 0;
        newPNet.reconnectPos = Vector3.zero;
        newPNet.reconnectRot = Vector3.zero;

        newPNet.isRespawing = false;

        NetworkServer.ReplacePlayerForConnection(connectionToClient, newPlayer, playerControllerId);
        NetworkServer.Destroy(this.gameObject);
    }
    #region END GAME
    /// <summary>
    /// Runs the death on every client. The car is marked dead, reconnect data and synced items are
    /// cleared, and OnDie runs. killerTrans is recorded only on the local player's own car and only
    /// when another registered player made the kill. RpcShowEmoticon later uses it.
    /// </summary>
    [ClientRpc]
    public void RpcOnDie(uint killerId, string strAssists, ushort killerKillStreak, ushort victimKillStreak)
    {
        carProps.IsDie = true;

        reconnectMaxHP = reconnectCurrentHP = 0;
        reconnectPos = reconnectRot = Vector3.zero;

        CurrentHP = 0;
        syncWeaponsItem.Clear();

        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId) && unetId != killerId && unetId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId)
        {
            killerTrans = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.transform;
        }
        OnDie();

        // Voice
        if (cacheVoice == null)
        {
            cacheVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idxPlayerPrefab)[3]]);
            if (killerId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId)
            {
                cacheVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(CarListComp.selectedIdxCar)[2]]);
            }
            CustomMusicController.instance.Play3DSFX(cacheVoice, trans.position, 0f, true, CustomMusicController.VOLUME_SFX);
        }

        /////// NOTIFICATION
        CarProperties killerCarProps = null;
        string killerNickname = string.Empty;
        string killerCharname = string.Empty;
        // Killer details come from registered players first and bots second; when both miss, the
        // kill feed is skipped and an error is logged instead.
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId))
        {
            killerCarProps = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.carProps;
            killerNickname = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.nickName;
            killerCharname = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.charName;
        }
        else
            if (BotUnetManager.Instance != null)
            {
                AIController ai = BotUnetManager.Instance.listBotCarController.Find(r => r.id == killerId);
                if (ai != null)
                {
                    killerCarProps = ai.carProps;
                    killerNickname = ai.nickName;
                    killerCharname = ai.charName;
                }
            }

        if (killerCarProps != null)
        {
            if (unetId != killerId)//= (unetId!=killerId) vì có các tình huống như "Fire_Zone" hoặc "Enviroment" giết tương ứng với trường hợp gây dam chính là chính mình
            {
                // The kill is flagged allied when the killer is a registered player tagged "Ally"
                // or "Player".
                bool isAlly = false;
                if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId) && Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet != null)
                {
                    if (Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.CompareTag("Ally") ||
                        Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.CompareTag("Player"))
                    {
                        isAlly = true;
                    }
                }

                List<string> assists = new List<string>();
                // Parses the semicolon list from CmdSendDamage. Empty pieces are skipped,
                // unparsable ones become id 0, and the killer and unknown ids are excluded,
                // leaving assist character names.
                string[] arrAssists = strAssists.Trim().Split(';');

                for (int i = 0; i < arrAssists.Length; i++)
                {
                    if (arrAssists[i] == string.Empty) continue;
                    uint idAssist = 0;
                    uint.TryParse(arrAssists[i], out idAssist);
                    if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(idAssist)
                    && idAssist != killerId && Singleton<SGPlayersManager>.Instance.unetPlayers[idAssist].pNet != null)
                    {
                        assists.Add(Singleton<SGPlayersManager>.Instance.unetPlayers[idAssist].pNet.charName);
                    }
                }
                ManualSingletonMono<MainGameNotification>.Instance.AddNotificationObject(MainGameNotification.TypeNotice.KILL, killerNickname, killerCharname, assists, nickName, charName, isAlly);

                // A kill counts as revenge when the victim had a streak of 3 or more and the
                // killer's streak, after this kill, is lower. Victim 4 and killer 1 is revenge;
                // victim 4 and killer 5 is not.
                bool isRevenge = false;
                if (victimKillStreak >= 3 && killerKillStreak < victimKillStreak)
                {
                    isRevenge = true;
                }

                if (isRevenge)
                {
                    ManualSingletonMono<MainGameNotification>.Instance.AddKillNotice(killerId, killerKillStreak, killerNickname, nickName, killerCharname, assists, charName, true, isAlly);
                }
                else
                {
                    ManualSingletonMono<MainGameNotification>.Instance.AddKillNotice(killerId, killerKillStreak, killerNickname, nickName, killerCharname, assists, charName, false, isAlly);
                }
            }
            else
            {
                Debug.LogError("Error Notify killer!!!");
                Debug.LogErrorFormat("KillerID = {0}, VictimID = {1}", killerId, unetId);
            }

            // The killer's kill-triggered passive skills fire whenever the killer was found,
            // including when the victim killed itself.
            killerCarProps.skillManager.ActivePassiveSkill(SkillCondition.OnKilledEnemy, null);
        }
        else
        {
            Debug.LogError("Can't find killerID -> id = " + killerId);
        }
    }
    #endregion

    [Command]
    private void CmdUpdateHeartBeat()
    {
        // Resets the server's heartbeat timer for this car.
        curTimeHeartBeat = 0;
    }

    #region EMOJI
    [Command]
    private void CmdShowEmoticon(int id)
    {
        // Relays the emoticon to every client.
        CallRpcShowEmoticon(id);
    }

    [ClientRpc]
    private void RpcShowEmoticon(int id)
    {
        if (carProps.emojiOnNickname != null)
        {
            carProps.emojiOnNickname.ID = id;
            carProps.emojiOnNickname.gameObject.SetActive(true);
        }

        if (Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.killerTrans != null)
        {
            PlayerControllerNetwork pcn = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.killerTrans.GetComponent<PlayerControllerNetwork>();
            if (pcn.unetId == unetId && pcn.carProps.emojiOnCar != null)
            {
                pcn.carProps.emojiOnCar.ID = id;
                pcn.carProps.emojiOnCar.gameObject.SetActive(true);
            }
        }
    }
    #endregion

    #region NOTIFICATION

    [Command]
    public void CmdSendNotification(byte _typeNotice, uint _unetID)
    {
        // Relays an event notice, with the type sent as a byte, to every client.
        CallRpcSendNotification(_typeNotice, _unetID);
    }

    [ClientRpc]
    private void RpcSendNotification(byte _typeNotice, uint _unetID)
    {
        // The actor shown is this car's nickname and character, and the subject is the player
        // named by _unetID. Unknown ids show nothing. Team 0 is passed as true.
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_unetID))
        {
            PlayerControllerNetwork pcnLead = Singleton<SGPlayersManager>.Instance.unetPlayers[_unetID].pNet;

            MainGameNotification.TypeNotice _type = (MainGameNotification.TypeNotice)_typeNotice;
            ManualSingletonMono<MainGameNotification>.Instance.AddNotificationObject(_type, nickName, charName, null, pcnLead.nickName, pcnLead.charName, team == 0);
        }
    }
    #endregion


    [ClientRpc]
    public void RpcWinPlayer()
    {
        // Only the winning player's own client logs the win to analytics and, while the rating
        // prompt is still on, counts and saves one more won match.
        if (isLocalPlayer)
        {
            OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.END_GAME + "", OverloadAnalytics.Param.EndGame.WIN + "", carName);

            if (AskReviewPopup.isTurnOffRateGame == 0)
            {
                AskReviewPopup.countWinMatch++;
                AskReviewPopup.SaveWinMatches(AskReviewPopup.countWinMatch);
            }
        }
    }

    [Command]
    public void CmdUpdateSyncData(string jsonData)
    {
        // Reads the JSON once as the base command to get its type t, then again as the concrete
        // command type. Unknown types do nothing.
        UnetDefineData.BaseUnetCommand baseCommand = JsonReader.Deserialize<UnetDefineData.BaseUnetCommand>(jsonData);

        switch (baseCommand.t)
        {
            case UnetDefineData.UnetRequestType.CHANGE_SUPPORT_SKILL:
                UnetDefineData.ChangeSupportSkillCommand skillCommad = JsonReader.Deserialize<UnetDefineData.ChangeSupportSkillCommand>(jsonData);

                // Changing the support skill just stores the new id, cast to ushort.
                idSkillSupport = (ushort)skillCommad.id;
                break;

            case UnetDefineData.UnetRequestType.UPDATE_SYNC_BOT:
                UnetDefineData.UpdateSyncBotData tempUpdateBot = JsonReader.Deserialize<UnetDefineData.UpdateSyncBotData>(jsonData);


                // The bot update arrays are read at the same position on each pass, so every array
                // needs at least as many entries as the index list.
                for (int i = 0; i < tempUpdateBot.i.Count; i++)
                {
                    int idxBot = tempUpdateBot.i[i];
                    short damage = tempUpdateBot.d[i];
                    uint lastHit = tempUpdateBot.l[i];

                    if (idxBot < BotUnetManager.Instance.listBotCurHP.Count)
                    {
                        //Điền unetId vào mảng lastHitIdBot
                        BotUnetManager.Instance.listBotLastHit[idxBot] = lastHit;

                        // The subtraction is done in long so a hit larger than an unsigned HP
                        // value floors at zero instead of wrapping. For example, 30 HP and 50
                        // damage gives -20, which is stored as 0. A negative damage raises HP.
                        if (((long)BotUnetManager.Instance.listBotCurHP[idxBot]) - damage <= 0)
                        {
                            BotUnetManager.Instance.listBotCurHP[idxBot] = 0;
                        }
                        else
                        {
                            BotUnetManager.Instance.listBotCurHP[idxBot] = (uint)(BotUnetManager.Instance.listBotCurHP[idxBot] - damage);
                        }
                    }

                    // Position, rotation and velocity are written even when the HP list is
                    // shorter, because each list is bounds-checked on its own.
                    if (idxBot < BotUnetManager.Instance.listBotTransform.Count)
                    {
                        BotTransformStructure tempData = BotUnetManager.Instance.listBotTransform[idxBot];
                        tempData.pos.Set((float)tempUpdateBot.x[i], (float)tempUpdateBot.y[i], (float)tempUpdateBot.z[i]);
                        tempData.rot.Set((float)tempUpdateBot.r[i], (float)tempUpdateBot.u[i], (float)tempUpdateBot.v[i]);
                        tempData.vel.Set((float)tempUpdateBot.a[i], (float)tempUpdateBot.b[i], (float)tempUpdateBot.c[i]);
                        BotUnetManager.Instance.listBotTransform[idxBot] = tempData;
                    }

                }
                break;
        }
    }

    /// <summary>
    /// Hook for the synced kill count. It stores the value, updates the HUD and analytics on the
    /// local player's car, and mirrors the count into the in-game ranking. The logged KDA is kills
    /// plus assists minus deaths: 5 + 3 - 2 = 6.
    /// </summary>
    private void HookCountKilled(ushort _countKill)
    {
        countKilled = _countKill;
        if (CompareTag("Player"))
        {
            if (ManualSingletonMono<PlayerInfoUI>.Instance != null)
            {
                ManualSingletonMono<PlayerInfoUI>.Instance.SetKillNumber(_countKill);
            }
            if (countKilled > 0)
            {
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME + "", OverloadAnalytics.Param.InGame.KILL + "", carName);
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME + "", OverloadAnalytics.Param.InGame.KDA + "", countKilled + countAssist - countDead);
            }
        }

        if (ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo.ContainsKey(unetId))
        {
            ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo[unetId].countKill = (ushort)countKilled;
        }
    }

    /// <summary>
    /// Hook for the synced death count. It mirrors HookCountKilled: HUD and analytics on the local
    /// player's car, the same KDA formula, and the ranking entry.
    /// </summary>
    private void HookCountDead(ushort _countDead)
    {
        countDead = _countDead;
        if (CompareTag("Player"))
        {
            if (ManualSingletonMono<PlayerInfoUI>.Instance != null)
            {
                ManualSingletonMono<PlayerInfoUI>.Instance.SetDeadNumber(countDead);
            }
            if (countDead > 0)
            {
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME + "", OverloadAnalytics.Param.InGame.DEATH + "", carName);
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME + "", OverloadAnalytics.Param.InGame.KDA + "", countKilled + countAssist - countDead);
            }
        }

        if (ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo.ContainsKey(unetId))
        {
            ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo[unetId].countDead = (ushort)countDead;
        }

    }
}
