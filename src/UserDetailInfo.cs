/*
 * Drives a panel that shows one player's match stats and equipped chips and can open a fuller
 * profile. SetCarChipsInfo rebuilds three chip lists from a chip string, looking each chip up in
 * config to choose its list, its rarity icon and a colored tooltip of its attribute effects.
 * GetUserInfo asks the server about the player in userID and fills the profile dialog from the
 * reply plus this panel's nickname and level labels. It remembers the id, so a repeat call only
 * reopens the dialog. Hiding the panel raises OnHideDetailInfo through OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine.EventSystems;
using ChipEquipType = TypeChip;

public class UserDetailInfo : MonoBehaviour {

    /// <summary>
    /// Invoked from OnDisable, so it fires whenever this object is deactivated, including through
    /// OnClickedHideInfo.
    /// </summary>
    public Action OnHideDetailInfo;

    public Image avatar;
    public Text lbNickname, lbLevel, lbNumKill, lbNumDead, lbNumAssist, lbNumBestKillstreak,
                lbArmor, lbSpeed, lbBulletDamage, lbFireRate;

    [Header("Info Chips")]
    public GameObject weaponChipContent;
    public GameObject bodyChipContent;
    public GameObject specialChipContent;
    public ChipInfoComp chipPrefab;

    [Header("Image Chips Weapon")]
    public Image imgWeaponCommon, imgWeaponRare, imgWeaponEpic;

    [Header("Image Chips Body")]
    public Image imgBodyCommon, imgBodyRare, imgBodyEpic;

    [Header("Image Chips Specific")]
    public Image imgSpecificCommon, imgSpecificRare, imgSpecificEpic;

    public const string KEY_CARID = "CAR_ID";
    public const string KEY_NUM_OF_PLAYED = "NUM_OF_PLAYED";
    /// <summary>
    /// Id of the last player whose profile loaded successfully. It starts null, and GetUserInfo
    /// compares userID with it to skip a second server request.
    /// </summary>
    private string tempUserID = null;
    /// <summary>
    /// Maps car id to times played. ParseArrayObject rebuilds it from each successful reply, and it
    /// is passed to the profile dialog.
    /// </summary>
    private Dictionary<int, int> listMCP = null;

    public string userID { get; set; }

    void OnDisable() {
        if (OnHideDetailInfo != null)
            OnHideDetailInfo();
    }

    /// <summary>
    /// Expects entries separated by ';', each written as id:level, for example "12:3;40:1". Blank
    /// entries, entries with fewer than two parts and ids with no chip record are skipped, and an
    /// unparsable id or level becomes 0. Children of all three lists are cleared first, so an empty
    /// string leaves the lists empty.
    /// </summary>
    public void SetCarChipsInfo(string strCarChips) {
        SGGameObjectUtils.ClearAllChild(weaponChipContent);
        SGGameObjectUtils.ClearAllChild(bodyChipContent);
        SGGameObjectUtils.ClearAllChild(specialChipContent);

        if (strCarChips != string.Empty) {
            string[] equippedChips = strCarChips.Split(';');
            for (int i = 0; i < equippedChips.Length; i++) {
                if (equippedChips[i].Trim() == string.Empty) continue;
                string[] equippedChipInfo = equippedChips[i].Split(':');
                if (equippedChipInfo.Length >= 2) {
                    int idChip = 0;
                    int.TryParse(equippedChipInfo[0], out idChip);
                    int chipLevel = 0;
                    int.TryParse(equippedChipInfo[1], out chipLevel);

                    ConfigChipRecord i_crd = new ConfigChipRecord().GetChipRecordByID(idChip);

                    if (i_crd != null) {
                        GameObject parentChipObj = null;

                        // Chip type picks the list: WEAPON goes to weapons, PLUGIN to body and
                        // SPECIAL to special. Any other type is dropped before an item is created.
                        if (i_crd.type == (int)ChipEquipType.WEAPON) {
                            parentChipObj = weaponChipContent;
                        } else if (i_crd.type == (int)ChipEquipType.PLUGIN) {
                            parentChipObj = bodyChipContent;
                        } else if (i_crd.type == (int)ChipEquipType.SPECIAL) {
                            parentChipObj = specialChipContent;
                        }

                        if (parentChipObj != null) {
                            ChipInfoComp tempChip = SGGameObjectUtils.LoadGameObject(parentChipObj.transform, chipPrefab.gameObject).GetComponent<ChipInfoComp>();
                            tempChip.lbChipName.text = i_crd.name;
                            tempChip.ShowChipIconLevel(chipLevel);

                            // The icon sprite is copied from the Inspector image matching the
                            // rarity and type; if no pair matches, the prefab's own icon stays.
                            if (ConfigChip.isCommonChip(idChip) && i_crd.type == (int)ChipEquipType.WEAPON) {
                                tempChip.iconChip.sprite = imgWeaponCommon.sprite;
                            }
                            else if (ConfigChip.isRareChip(idChip) && i_crd.type == (int)ChipEquipType.WEAPON) {
                                tempChip.iconChip.sprite = imgWeaponRare.sprite;
                            }
                            else if (ConfigChip.isEpicChip(idChip) && i_crd.type == (int)ChipEquipType.WEAPON) {
                                tempChip.iconChip.sprite = imgWeaponEpic.sprite;
                            }
                            else if (ConfigChip.isCommonChip(idChip) && i_crd.type == (int)ChipEquipType.PLUGIN) {
                                tempChip.iconChip.sprite = imgBodyCommon.sprite;
                            }
                            else if (ConfigChip.isRareChip(idChip) && i_crd.type == (int)ChipEquipType.PLUGIN) {
                                tempChip.iconChip.sprite = imgBodyRare.sprite;
                            }
                            else if (ConfigChip.isEpicChip(idChip) && i_crd.type == (int)ChipEquipType.PLUGIN) {
                                tempChip.iconChip.sprite = imgBodyEpic.sprite;
                            }
                            else if (ConfigChip.isCommonChip(idChip) && i_crd.type == (int)ChipEquipType.SPECIAL) {
                                tempChip.iconChip.sprite = imgSpecificCommon.sprite;
                            }
                            else if (ConfigChip.isRareChip(idChip) && i_crd.type == (int)ChipEquipType.SPECIAL) {
                                tempChip.iconChip.sprite = imgSpecificRare.sprite;
                            }
                            else if (ConfigChip.isEpicChip(idChip) && i_crd.type == (int)ChipEquipType.SPECIAL) {
                                tempChip.iconChip.sprite = imgSpecificEpic.sprite;
                            }

                            // Attribute ids and this level's values are parallel ';' lists. When
                            // their counts differ, the chip is logged and skipped, and its
                            // already-created item gets neither a tooltip nor the SetActive(true)
                            // call.
                            string[] listAttributeIDs = i_crd.idAttribute.Split(';');
                            string[] listAttributeVals = i_crd.GetChipValueByLevel(chipLevel).Split(';');

                            if (listAttributeIDs.Length != listAttributeVals.Length) {
                                Debug.LogFormat("Error Format Chip: {0}", idChip);
                                continue;
                            }

                            string tipText = string.Empty;
                            // Empty ids, id 0 and ids missing from the attribute config add
                            // nothing. A positive value formats the pros text in green and a
                            // negative one formats the cons text in red, with the value filling
                            // the format placeholder; zero adds no line. For example, value 5 with
                            // pros "+{0} armor" adds a green "+5 armor" line.
                            for (int j = 0; j < listAttributeIDs.Length; j++) {
                                if (listAttributeIDs[j] == string.Empty) continue;
                                int attributeID = 0;
                                int.TryParse(listAttributeIDs[j], out attributeID);

                                if (attributeID == 0) continue;
                                ConfigChipAttributeRecord i_cacrd = SGConfigManager.configChipAttribute.GetChipByID(attributeID);
                                if (i_cacrd != null) {
                                    float attributeVal = 0;
                                    float.TryParse(listAttributeVals[j], out attributeVal);

                                    if (attributeVal > 0) {
                                        tipText += string.Format("<color=#00ff00>" + i_cacrd.pros + "</color>" , attributeVal) + "\n";
                                    }
                                    else if (attributeVal < 0) {
                                        tipText += string.Format("<color=#ff0000>" + i_cacrd.cons + "</color>" , attributeVal) + "\n";
                                    }
                                }
                            }

                            tempChip.strChipAttribute = tipText;
                            tempChip.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    public void GetUserInfo() {
        // For the same player as the last successful load, this reopens the dialog without a new
        // request.
        if (tempUserID == userID) {
            UIManager.ShowDialog(UIDialogName.OtherPlayerProfile, null);
            return;
        }

        // The handler acts only when the request completes with error code SUCCESS. Any other
        // outcome leaves tempUserID unchanged, so the next call sends the request again.
        OverloadSFS.Instance.Request<GetUserInfoResponse>(new GetUserInfoRequest(userID), (GetUserInfoResponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit) => {
            if (state == SGSFRequestUnit.State.Completed) {
                if (res.ErrorCode == SGSFErrorCode.SUCCESS) {
                    // Parsed before the dialog opens, so listMCP is ready for
                    // ShowMostCharacterPlayed below.
                    ParseArrayObject(res.userMostCharacterPlayed);

                    UIManager.ShowDialog(UIDialogName.OtherPlayerProfile, null);
                    OtherPlayeProfileUI.Instance.SetPerformance(
                        res.userCountMatchesPlayed.ToString(),
                        res.userCountMatchesWin.ToString(),
                        res.userKillStreak.ToString(),
                        res.userCountKill.ToString(),
                        res.userCountDead.ToString(),
                        res.userCountAssist.ToString());
                    
                    // Nickname and level come from this panel's labels, not from the reply, so
                    // lbLevel has to hold a plain integer or int.Parse throws.
                    OtherPlayeProfileUI.Instance.SetPlayerInfo(
                        res.userFbId, 
                        lbNickname.text,
                        int.Parse(lbLevel.text), 
                        res.userExp);
                    
                    OtherPlayeProfileUI.Instance.ShowMostCharacterPlayed(listMCP);

                    tempUserID = userID;
                }
            }
        }, null, 15);
    }

    private void ParseArrayObject(ISFSArray arrMCP) {
        listMCP = new Dictionary<int, int>();

        // Each entry gives a car id and its play count, and a repeated car id keeps the last
        // count. An empty array leaves an empty dictionary.
        if (arrMCP.Size() > 0) {
            for (int i = 0; i < arrMCP.Size(); i++) {
                ISFSObject obj = arrMCP.GetSFSObject(i);
                int idCar = obj.GetInt(KEY_CARID);
                int cnt = obj.GetInt(KEY_NUM_OF_PLAYED);

                if (!listMCP.ContainsKey(idCar))
                    listMCP.Add(idCar, cnt);
                else listMCP[idCar] = cnt;
            }
        }
    }

    public void OnClickedHideInfo() {
        gameObject.SetActive(false);
    }
}
