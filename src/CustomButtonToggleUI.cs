/*
 * Drives a slide-in menu: each listed button raises TopMenuUI.MenuChanged with its index, and this
 * component, listening on its own static MenuChanged, slides the matching panel to its own
 * position and every other panel to HidePosition, deactivating them on arrival.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomButtonToggleUI : MonoBehaviour
{
    public static Action<int> MenuChanged;
    public GameObject ImgBackground;
    public Transform HidePosition;
    public Button[] ListButton;
    public GameObject[] ListUI;
    public float tweenDuration = 0.25f;
    public Ease easeType = Ease.Linear;

    private void Start()
    {
        for (int i = 0; i < ListButton.Length; i++)
        {
            var button = ListButton[i];
            var tempIdx = i;
            button.onClick.RemoveListener(() => { OnButtonClicked(tempIdx); });
            button.onClick.AddListener(() => { OnButtonClicked(tempIdx); });
        }

        // Removing first keeps this handler from being subscribed twice to the shared static
        // event.
        RemoveListeners();
        AddListeners();
        // An index of -1 matches no panel, so all panels slide out and the background hides.
        OnMenuChanged(-1);
    }

    private void OnDestroy()
    {
        RemoveListeners();
    }

    public void OnButtonClicked(int id)
    {
        TopMenuUI.MenuChanged?.Invoke(id);
    }

    public void OnMenuChanged(int id)
    {
        ImgBackground.SetActive(id >= 0);
        for (var i = 0; i < ListUI.Length; i++)
        {
            var temp = i;
            // Stops a running tween so the new move does not fight it.
            ListUI[i].transform.DOKill();
            if (i != id)
                ListUI[temp].transform.DOMove(HidePosition.position, tweenDuration).SetEase(easeType)
                    .OnComplete(() => { ListUI[temp].SetActive(false); });
            else
                ListUI[temp].transform.DOMove(transform.position, tweenDuration).SetEase(easeType)
                    .OnStart(() => { ListUI[temp].SetActive(true); })
                    .OnComplete(() => { ListUI[temp].SetActive(true); });
        }
    }

    public void CompleteAllTween()
    {
        // Jumps tweens to their end, running OnComplete so active states settle.
        for (var i = 0; i < ListUI.Length; i++) ListUI[i].transform.DOComplete();
    }


    private void AddListeners()
    {
        MenuChanged += OnMenuChanged;
    }

    private void RemoveListeners()
    {
        MenuChanged -= OnMenuChanged;
    }
}
