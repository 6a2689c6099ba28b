// Stand-in for DOTween Pro's DOTweenAnimation component (and its base ABSAnimationComponent): keeps the settings the
// code gives it; CreateTween makes a tween of its duration, delay and ease on the engine's clock that raises onComplete
// (when hasOnComplete is set) at its end. What it animates would come from the scene, which is missing, so it changes
// no value.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public bool hasOnComplete;
        public UnityEvent onComplete = new UnityEvent();
        public Tween tween;
    }

    public class DOTweenAnimation : ABSAnimationComponent
    {
        public float delay;
        public float duration = 1;
        public Ease easeType = Ease.OutQuad;
        public bool autoKill = true;
        public Component target;
        public Core.TargetType targetType;

        public void CreateTween()
        {
            if (tween != null) tween.Kill(false);
            var t = new Tweener { target = gameObject, duration = duration, delay = delay, ease = easeType, autoKill = autoKill };
            t.onComplete = () => { if (hasOnComplete && onComplete != null) onComplete.Invoke(); };
            tween = t;
            t.Run();
        }

        public void DOPlay()
        {
            if (tween != null && !tween.killed) tween.playing = !tween.done;
        }
    }
}
