/*
 * Holds one int-to-int chip map and the string keys for a chip's id and level.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryChipModel {

    public const string KEY_ID_CHIP = "ID_CHIP"; //chip id
    public const string KEY_LEVEL = "LEVEL"; //chip level

    public Dictionary<int, int> listChips = new Dictionary<int, int>();
}
