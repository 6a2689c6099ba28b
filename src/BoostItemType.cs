/*
 * Numeric codes for the two boost kinds: EXP is 1 and COIN is 2.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public enum BoostItemType
{
    EXP = 1,
    COIN = 2
}
