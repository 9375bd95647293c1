// Stand-in for DOTween (DG.Tweening), which no registry here serves: each shortcut that the game
// calls applies its end value at once, since no caller waits on a tween.
using UnityEngine;

namespace DG.Tweening
{
    public class Sequence { }

    public static class ShortcutExtensions
    {
        public static void DOScale(this Transform transform, float endValue, float duration) { transform.localScale = Vector3.one * endValue; }
        public static void DOLookAt(this Transform transform, Vector3 towards, float duration) { transform.LookAt(towards); }
        public static void DOMove(this Transform transform, Vector3 endValue, float duration) { transform.position = endValue; }
        public static void DOLocalRotate(this Transform transform, Vector3 endValue, float duration) { transform.localEulerAngles = endValue; }
        public static void DOFade(this Material material, float endValue, float duration) { material.color.a = endValue; }
    }
}
