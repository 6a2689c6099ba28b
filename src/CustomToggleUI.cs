/*
 * Tab controller pairing UI[i] with toggleTabs[i]: toggle changes re-sync panels, the step button
 * advances one panel with wrap-around, and the static OnActiveByNumber event reaches every
 * instance but switches only those whose GroupID matches.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomToggleUI : MonoBehaviour
{
    public static Action<int, int> OnActiveByNumber;
    public int GroupID;
    public Button ButtonToggleByStep;
    public GameObject[] UI;
    public Toggle[] toggleTabs;
    public int tabNum { get; set; }

    private void Awake()
    {
        for (var i = 0; i < toggleTabs.Length; i++)
        {
            toggleTabs[i].onValueChanged.RemoveListener(ActiveTab);
            toggleTabs[i].onValueChanged.AddListener(ActiveTab);
        }

        if (ButtonToggleByStep)
        {
            ButtonToggleByStep.onClick.RemoveListener(ActiveTabByStep);
            ButtonToggleByStep.onClick.AddListener(ActiveTabByStep);
        }

        // Removing first keeps one subscription on the shared static event.
        OnActiveByNumber -= OnActivatedByNumber;
        OnActiveByNumber += OnActivatedByNumber;
    }

    private void OnDestroy()
    {
        if (ButtonToggleByStep)
        {
            ButtonToggleByStep.onClick.RemoveListener(ActiveTabByStep);
        }

        OnActiveByNumber -= OnActivatedByNumber;
    }


    private void OnActivatedByNumber(int groupID, int num)
    {
        if (groupID == GroupID)
        {
            ActiveUIByNumber(num);
            ActiveTabByNumber(num);
        }
    }

    public void ActivateUIByAction(int num)
    {
        OnActiveByNumber?.Invoke(GroupID, num);
    }

    public void ActiveUIByNumber(int num)
    {
        // An index outside the array, such as -1, deactivates every panel.
        for (var i = 0; i < UI.Length; i++)
            UI[i].SetActive(i == num);
    }

    public void ActiveTabByNumber(int num)
    {
        for (var i = 0; i < toggleTabs.Length; i++)
        {
            // Clearing a toggle that was on fires ActiveTab, which reads toggleTabs for every UI
            // index, so toggleTabs needs at least as many entries as UI.
            toggleTabs[i].isOn = false;
            if (i < UI.Length)
                UI[i].SetActive(toggleTabs[i].isOn);
        }

        // Only upper bounds are checked; num is expected to be non-negative.
        if (num < toggleTabs.Length)
            toggleTabs[num].isOn = true;
        if (num < UI.Length)
            UI[num].SetActive(true);
    }

    public void ActiveTab(bool isOn)
    {
        // Rebuilds every panel's state from its toggle rather than from the one value passed in.
        for (var i = 0; i < UI.Length; i++)
            UI[i].SetActive(toggleTabs[i].isOn);
    }

    public void ActiveTabByStep()
    {
        var next = 0;
        var current = 0;

        // Each panel is checked once, so nothing changes if no panel is active in the hierarchy
        // or the UI array is empty.
        for (var checkedCount = 0; checkedCount < UI.Length; checkedCount++)
        {
            // With three panels and UI[2] active, next is 0, so the cycle wraps to the first
            // panel.
            next = current + 1;
            next %= UI.Length;
            if (UI[current].activeInHierarchy)
            {
                UI[current].SetActive(false);
                UI[next].SetActive(true);
                return;
            }

            current = next;
        }
    }
}
