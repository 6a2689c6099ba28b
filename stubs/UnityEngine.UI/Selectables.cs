// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, ToggleGroup, InputField, Slider, Scrollbar, Dropdown):
// no pointer or keyboard exists; they keep what is set on them. Button.onClick and Toggle.onValueChanged call the listeners
// the code added when invoked; a toggle switched on turns the others of its group off (their listeners hear it too).
// A change of InputField.text is written out through StandIn.Show, as a Text's is.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        Image img;
        public bool interactable { get; set; } = true;
        // The graphic the scene would have pointed at: the Image on the same object.
        public Image image { get { return img ?? (img = GetComponent<Image>()); } set { img = value; } }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;
        bool on;

        public ToggleGroup group
        {
            get { m_Group?.Join(this); return m_Group; }
            set { m_Group?.toggles.Remove(this); m_Group = value; m_Group?.Join(this); }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (value) group?.OthersOff(this);
                onValueChanged.Invoke(value);
            }
        }

        protected override void OnEnable() => m_Group?.Join(this);
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        internal void Join(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void OthersOff(Toggle keep) { foreach (var t in toggles.ToArray()) if (t != keep) t.isOn = false; }
        public void SetAllTogglesOff() => OthersOff(null);
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
    }

    public class InputField : Selectable
    {
        [SerializeField] Text m_TextComponent;
        string shown = "";
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

        public string text
        {
            get { return shown; }
            set
            {
                if (StandIn.ShowChange(this, ref shown, value)) m_TextComponent?.Keep(shown);
            }
        }
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    public class Scrollbar : Selectable
    {
        float v;
        public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
    }

    public class Dropdown : Selectable
    {
        public int value { get; set; }
    }
}
