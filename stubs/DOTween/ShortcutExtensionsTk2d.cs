// Stand-in for the DOTween tweening library's 2D Toolkit module (DG.Tweening.ShortcutExtensionsTk2d), written for this project's build.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// These shortcuts cover color, fade and scale only. DOTween's tk2d module also offers DOText
    /// on text meshes and dimension tweens on sliced sprites.
    /// </summary>
    public static class ShortcutExtensionsTk2d
    {
        public static Tweener DOScale(this tk2dBaseSprite target, Vector3 endValue, float duration)
        {
            return ShortcutExtensions.Vector(target, () => target.scale, x => target.scale = x, endValue, duration);
        }

        public static Tweener DOColor(this tk2dBaseSprite target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTo(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static Tweener DOFade(this tk2dBaseSprite target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this tk2dTextMesh target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTo(target, () => target.color, x => { target.color = x; target.Commit(); }, endValue, duration);
        }

        public static Tweener DOFade(this tk2dTextMesh target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; target.Commit(); }, endValue, duration);
        }
    }
}
