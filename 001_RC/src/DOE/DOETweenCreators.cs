/*
 * Registers the concrete tween creators and builds them by type. Makers is indexed by the integer
 * value of DOETweenCreatorTypes, so Make and the entry order must stay in step. Translators lazily
 * holds one shared instance per maker. Each DOETweenCreator writes its duration and easing through
 * Translate, and CreateTween asks the subclass for the tween and then applies either the custom
 * curve or the stock ease.
 */
using UnityEngine;
using DG.Tweening;
using System;
using RC2;

namespace DOE
{
    public static class DOETweenCreators
    {
        public delegate DOETweenCreator MakeCreator();

        /// <summary>
        /// Order matters here: Make casts the type to int and uses it as the index, so inserting or
        /// reordering entries changes which class a stored type builds.
        /// </summary>
        public static readonly MakeCreator[] Makers = new MakeCreator[]
        {
            ()=> { return new DOERangMove(); },
            ()=> { return new DOERangLocalMove(); },
            ()=> { return new DOERangRotate(); },
            ()=> { return new DOERangLocalRotate(); },
            ()=> { return new DOERangScale(); },
            ()=> { return new DOERangFade(); },
            ()=> { return new DOEFade(); },
            ()=> { return new DOEScale(); },
        };

        /// <summary>
        /// Filled on the first access to Translators and reused after that.
        /// </summary>
        static DOEDataTranslator[] translatorsCache = null;

        public static DOEDataTranslator[] Translators
        {
            get
            {
                if (translatorsCache == null)
                {
                    translatorsCache = new DOEDataTranslator[Makers.Length];
                    for (int i = 0; i < Makers.Length; i++)
                    {
                        translatorsCache[i] = Makers[i]();
                    }
                }
                return translatorsCache;
            }
        }

        /// <summary>
        /// An enum value outside 0..Makers.Length-1 throws IndexOutOfRangeException.
        /// </summary>
        public static DOETweenCreator Make(DOETweenCreatorTypes type)
        {
            return Makers[(int)type]();
        }
    }

    [Serializable]
    public abstract class DOETweenCreator : DOEDataTranslator
    {
        public float Duration;
        public Ease Ease;
        /// <summary>
        /// The default curve is a straight line from (0,0) to (1,1).
        /// </summary>
        public AnimationCurve Curve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f), new Keyframe(1f, 1f) });
        /// <summary>
        /// Starts as an empty action so it can be invoked without a null check.
        /// </summary>
        public Action OnChange = () => { };

        public abstract DOETweenCreatorTypes Type { get; }

        protected DOETweenCreator() { }

        public virtual void Translate(DOEDataProcessor p)
        {
            // Duration comes first, then easing. Every subclass shown calls base first, so these
            // two always lead the serialized data.
            p.Float("Duration", ref Duration);
            p.Ears("Ears", ref Ease, "Curve", ref Curve);
        }

        public Tween CreateTween(MonoBehaviour obj)
        {
            Tween tween = createTween(obj);
            // INTERNAL_Custom means the tween uses Curve instead of a built-in ease.
            if (Ease == Ease.INTERNAL_Custom)
            {
                tween.SetEase(Curve);
            }
            else
            {
                tween.SetEase(Ease);
            }
            return tween;
        }

        protected abstract Tween createTween(MonoBehaviour obj);
    }
}
