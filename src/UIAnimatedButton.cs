/*
 * A button that reacts on pointer down rather than on release. A left press, while interactable
 * and active, sets the Animator's Pressed trigger and then fires onClick 0.1 seconds later, so the
 * animation starts before the handlers run.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIAnimatedButton : UIBehaviour, IPointerDownHandler
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }

    public Animator m_animator;

    public bool interactable = true;

    protected override void Start()
    {
        base.Start();
        // Replaces any Animator assigned in the Inspector with the one on this object, or with
        // null if there is none.
        m_animator = GetComponent<Animator>();
    }

    [SerializeField]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    public ButtonClickedEvent onClick
    {
        get { return m_OnClick; }
        set { m_OnClick = value; }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (interactable == false) return;
        Press();
    }

    private void Press()
    {
        if (!IsActive())
            return;

        if (m_animator)
        {
            m_animator.SetTrigger("Pressed");
        }
        // Invoke uses scaled time and finds the method by name, so a time scale of 0 delays the
        // click indefinitely.
        Invoke("InvokeOnClickAction", 0.1f);
    }

    private void InvokeOnClickAction()
    {
        m_OnClick.Invoke();
    }
}
