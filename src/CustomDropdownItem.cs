/*
 * Runs a callback when its item becomes selected.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CustomDropdownItem : MonoBehaviour
{
    [HideInInspector]
    public int ItemValue;
    [HideInInspector]
    public Action OnItemClick;
    public Text ItemName;
    public void SelectItem(bool isSelected)
    {
        // Only true runs the callback, and it throws if OnItemClick has not been set.
        if (isSelected)
            OnItemClick();
    }
}
