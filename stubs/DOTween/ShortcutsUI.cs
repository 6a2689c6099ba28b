// Stand-in for DOTween's UI shortcuts (ShortcutExtensions46 on UnityEngine.UI): a Text's alpha and its typed-in text,
// a Slider's value. They run as Tween.cs says; DOText shows the new text one more character at a time.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions46
    {
        public static Tweener DOFade(this Text target, float endValue, float duration) =>
            Tweener.To(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Tweener.Lerp);

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            Tweener.To(target, () => target.value, x => target.value = x, endValue, duration, Tweener.Lerp);

        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true) =>
            Tweener.To(target, () => "", x => { if (target.text != x) target.text = x; }, endValue ?? "", duration,
                (a, b, p) => b.Substring(0, Mathf.Clamp(Mathf.RoundToInt(b.Length * p), 0, b.Length)));
    }
}
