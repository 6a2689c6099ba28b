/*
 * Holds each car's equipped chips and turns a saved time into a stamina value. CarChipDetail keeps
 * three int-to-int chip maps and merges them on request. CarChipModel maps int keys to a
 * CarChipDetail and to a long, and names the string keys for stored fields. Both
 * GetMineStaminaByTime overloads use one formula, one of them first looking up the refill record
 * by level.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CarChipDetail {
    public Dictionary<int, int> dictBodyChip = new Dictionary<int, int>();
    public Dictionary<int, int> dictWeaponChip = new Dictionary<int, int>();
    public Dictionary<int, int> dictSpecificChip = new Dictionary<int, int>();

    /// <summary>
    /// Static, so one subscriber list is shared by every CarChipDetail.
    /// </summary>
    public static Action<int> OnEquippedChipChanged = null;

    /// <summary>
    /// Builds a new map on each call, so changing it leaves the three source maps alone. Add throws
    /// ArgumentException when a key appears in more than one source map, so chip indexes must be
    /// unique across the body, weapon and specific groups.
    /// </summary>
    public Dictionary<int, int> GetEquippedChips() {
        Dictionary<int, int> dictEquiped = new Dictionary<int, int>();
        dictEquiped.Clear();

        foreach (KeyValuePair<int, int> item in dictBodyChip) {
            dictEquiped.Add(item.Key, item.Value);
        }

        foreach (KeyValuePair<int, int> item in dictWeaponChip) {
            dictEquiped.Add(item.Key, item.Value);
        }

        foreach (KeyValuePair<int, int> item in dictSpecificChip) {
            dictEquiped.Add(item.Key, item.Value);
        }

        return dictEquiped;
    }
}

public class CarChipModel {

    public const string KEY_CAR_ID = "CAR_ID"; //carID
    public const string KEY_BODY_CHIP = "BODY_CHIP"; //Dictionary Chip data: key = chip index, value = chip id
    public const string KEY_WEAPON_CHIP = "WEAPON_CHIP"; //Dictionary Chip data: key = chip index, value = chip id
    public const string KEY_SPECIFIC_CHIP = "SPECIFIC_CHIP"; //Dictionary Chip data: key = chip index, value = chip id
    public const string KEY_TIME_FULL_STAMINA = "TIME_FULL_STAMINA";

    public Dictionary<int, CarChipDetail> listCarChip = new Dictionary<int, CarChipDetail>();
    public Dictionary<int, long> listCarTimeStamina = new Dictionary<int, long>();

    /// <summary>
    /// Starts from 100 and subtracts quantity once for each refill step begun. With a span of 125
    /// seconds and timeRefill 1, the steps are (int)(2.08 / 1) + 1 = 3, so quantity 10 leaves 70. A
    /// span of zero or less leaves 100. The result is clamped to 0..100 before the byte cast, and a
    /// level with no record gives 100.
    /// </summary>
    public static byte GetMineStaminaByTime(long time, int userLevel) {
        TimeSpan span = Utils.GetTimeSpanFromNowByMilsec(time);
        ConfigRefillStaminaRecord confRefillStamina = SGConfigManager.configRefillStamina.GetConfigByLevel(userLevel);

        if (confRefillStamina != null) {
            int staminaRefillTime = 0;
            if (span.TotalSeconds > 0) {
                staminaRefillTime = (int)((span.TotalSeconds / 60) / confRefillStamina.timeRefill) + 1;
            }
            int userStamina = 100 - staminaRefillTime * confRefillStamina.quantity;
            userStamina = Mathf.Clamp(userStamina, 0, 100);
            return (byte)userStamina;
        }
        return 100;
    }

    /// <summary>
    /// Runs the same formula for a caller that already holds the record.
    /// </summary>
    public static byte GetMineStaminaByTime(long time, ConfigRefillStaminaRecord conf) {
        TimeSpan span = Utils.GetTimeSpanFromNowByMilsec(time);

        if (conf != null) {
            int staminaRefillTime = 0;
            if (span.TotalSeconds > 0) {
                staminaRefillTime = (int)((span.TotalSeconds / 60) / conf.timeRefill) + 1;
            }
            int userStamina = 100 - staminaRefillTime * conf.quantity;
            userStamina = Mathf.Clamp(userStamina, 0, 100);
            return (byte)userStamina;
        }
        return 100;
    }
}
