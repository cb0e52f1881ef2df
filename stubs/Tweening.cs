// Stand-in for the tween libraries the scripts call: DG.Tweening's DOMove with OnComplete, and
// iTween.MoveTo. Both move a transform over game time, run by the engine stand-in's frames.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Action onComplete;

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var tweener = new Tweener();
            FrameRunner.Move(target, endValue, duration, () => tweener.onComplete?.Invoke());
            return tweener;
        }
    }
}

public static class iTween
{
    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        FrameRunner.Move(target.transform, position, time, () => { });
    }
}
