/*
 * Float-valued tween creators. The range variants store from and to and pick a random target
 * between them each time a tween is built, while the fixed variants store a single value. Fade
 * variants animate the alpha of the tk2dBaseSprite on the given object, and scale variants tween
 * the transform to a uniform scale. Translate extends the base layout with either a range (two
 * floats) or one value.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace DOE
{
    [Serializable]
    public abstract class DOERangFloat : DOETweenCreator
    {
        protected float from;
        protected float to;

        protected DOERangFloat() { }

        public override void Translate(DOEDataProcessor p)
        {
            base.Translate(p);
            // Written after Duration and easing, so a range creator's data ends with from, then
            // to.
            p.RangFloat("Rang", ref from, ref to);
        }
    }

    [Serializable]
    public class DOERangFade : DOERangFloat
    {
        public DOERangFade() { }

        public override DOETweenCreatorTypes Type
        {
            get { return DOETweenCreatorTypes.RandFade; }
        }

        protected override Tween createTween(MonoBehaviour obj)
        {
            // The sprite is looked up on every CreateTween call, not cached.
            tk2dBaseSprite sprite = obj.GetComponent<tk2dBaseSprite>();
            // For floats, Random.Range includes both ends. Example: from 0.2 and to 0.8 give a
            // target alpha anywhere in [0.2, 0.8], chosen anew for each tween.
            return sprite.DOFade(UnityEngine.Random.Range(from, to), Duration);
        }
    }

    [Serializable]
    public class DOERangScale : DOERangFloat
    {
        public DOERangScale() { }

        public override DOETweenCreatorTypes Type
        {
            get { return DOETweenCreatorTypes.RandScale; }
        }

        protected override Tween createTween(MonoBehaviour obj)
        {
            // One random number is used for all three axes, so the scale stays uniform.
            return obj.transform.DOScale(UnityEngine.Random.Range(from, to), Duration);
        }
    }

    [Serializable]
    public abstract class DOEFloat : DOETweenCreator
    {
        protected float value;

        protected DOEFloat() { }

        public override void Translate(DOEDataProcessor p)
        {
            base.Translate(p);
            // Uses the same name as the range version but writes only one float.
            p.Float("Rang", ref value);
        }
    }

    [Serializable]
    public class DOEFade : DOEFloat
    {
        public DOEFade() { }

        public override DOETweenCreatorTypes Type
        {
            get { return DOETweenCreatorTypes.Fade; }
        }

        protected override Tween createTween(MonoBehaviour obj)
        {
            tk2dBaseSprite sprite = obj.GetComponent<tk2dBaseSprite>();
            return sprite.DOFade(value, Duration);
        }
    }

    [Serializable]
    public class DOEScale : DOEFloat
    {
        public DOEScale() { }

        public override DOETweenCreatorTypes Type
        {
            get { return DOETweenCreatorTypes.Scale; }
        }

        protected override Tween createTween(MonoBehaviour obj)
        {
            return obj.transform.DOScale(value, Duration);
        }
    }
}
