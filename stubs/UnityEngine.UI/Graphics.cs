// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Text, Image, RawImage): nothing is drawn; they keep
// what is set on them. A change of Text.text is what the player would see: it is written out through StandIn.Show.
// Without a font or layout, a Text's preferred size is estimated from its lines and characters.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        const float FontSize = 14;
        string shown = "";

        public virtual string text
        {
            get { return shown; }
            set { StandIn.ShowChange(this, ref shown, value); }
        }

        // What an InputField puts in its text component: shown as the field's own text, not as a second line.
        internal void Keep(string value) => shown = value ?? "";

        string[] Lines => shown.Length == 0 ? new string[0] : shown.Split('\n');
        public float preferredWidth => Lines.Select(l => l.Length).DefaultIfEmpty(0).Max() * FontSize * 0.5f;
        public float preferredHeight => Lines.Length * FontSize * 1.15f;
    }

    public class Image : MaskableGraphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        public override void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
