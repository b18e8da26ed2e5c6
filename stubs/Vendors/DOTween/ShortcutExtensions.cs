// Stand-in for DOTween's shortcut and settings extensions: DOScale, DOAnchorPos, DOKill and SetEase.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            TweenRunner.Add(new Tweener<Vector3>(target, () => target.localScale, v => target.localScale = v,
                Vector3.LerpUnclamped, endValue, duration));

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            TweenRunner.Add(new Tweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                (a, b, t) => snapping ? Round(Vector2.LerpUnclamped(a, b, t)) : Vector2.LerpUnclamped(a, b, t), endValue, duration));

        // Returns how many tweens of this target were killed.
        public static int DOKill(this Component target, bool complete = false) => TweenRunner.Kill(target, complete);

        private static Vector2 Round(Vector2 v) => new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }
}
