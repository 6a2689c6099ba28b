// Stand-in for DOTween's static class DG.Tweening.DOTween (To, Kill, TogglePause) and the DG.Tweening.Core names the
// code uses (getter/setter delegates, DOTween Pro's TargetType). Tweens run as Tween.cs says.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum TargetType { Unset, RectTransform }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.To(null, () => getter(), x => setter(x), endValue, duration, Tweener.Lerp);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Tweener.To(null, () => getter(), x => setter(x), endValue, duration, (a, b, p) => Mathf.RoundToInt(a + (b - a) * p));

        // Kills the tweens of this target (completing them first when complete is true); returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in Tween.With(targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static int TogglePause(object targetOrId)
        {
            int n = 0;
            foreach (var t in Tween.With(targetOrId)) { t.playing = !t.playing && !t.done; n++; }
            return n;
        }
    }
}
