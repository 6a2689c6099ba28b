// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, ShortcutExtensions46): tweens of a Transform's
// position and scale, a CanvasGroup's alpha and a RectTransform's size, and the per-target Kill/Complete/Pause/Play.
// Each tween's target is the object it was called on; it runs as Tween.cs says.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here, as in DOLocalMoveX, DOLocalMoveY and DOSizeDelta; in DOTween,
        /// true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Tweener.To(target, () => target.position, x => target.position = x, endValue, duration, Tweener.Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.To(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, Tweener.Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.To(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, Tweener.Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.To(target, () => target.localScale, x => target.localScale = x, endValue, duration, Tweener.Lerp);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in Tween.With(target)) { t.Complete(); n++; }
            return n;
        }

        public static int DOPause(this Component target)
        {
            int n = 0;
            foreach (var t in Tween.With(target)) { t.playing = false; n++; }
            return n;
        }

        public static int DOPlay(this Component target)
        {
            int n = 0;
            foreach (var t in Tween.With(target)) { t.playing = !t.done; n++; }
            return n;
        }
    }

    public static partial class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tweener.To(target, () => target.alpha, x => target.alpha = x, endValue, duration, Tweener.Lerp);

        /// <summary>
        /// The snapping argument is ignored, so the size is never rounded; in DOTween, snapping
        /// makes each step land on whole numbers.
        /// </summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Tweener.To(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, (a, b, p) => a + (b - a) * p);
    }
}
