/*
 * Vector tween creators that move or rotate a transform toward a target derived from two corner
 * vectors. DOERangVector adds From and To after the base duration and easing, so each creator
 * serializes as Duration, then the ease block, then six floats. Each subclass picks world or local
 * space, and the rotations are allowed to turn past 360 degrees.
 */
using UnityEngine;
using DG.Tweening;
using System;
using RC2;

namespace DOE
{
    public abstract class DOERangVector : DOETweenCreator
    {
        protected Vector3 from;
        protected Vector3 to;

        protected DOERangVector() { }

        public override void Translate(DOEDataProcessor p)
        {
            base.Translate(p);
            // From and To are written as three floats each, in x, y, z order.
            p.Vector3("From", ref from);
            p.Vector3("To", ref to);
        }
    }

    [Serializable]
    public class DOERangMove : DOERangVector
    {
        public DOERangMove() { }

        public override DOETweenCreatorTypes Type
        {
            get { return DOETweenCreatorTypes.RandMove; }
        }

        protected override Tween createTween(MonoBehaviour obj)
        {
            // The target is computed from from and to by RC2Utill.GetRandomVector3 each time
            // CreateTween runs, not once at load.
            return obj.transform.DOMove(RC2Utill.GetRandomVector3(from, to), Duration);
        }
    }

    [Serializable]
    public class DOERangLocalMove : DOERangVector
    {
        public DOERangLocalMove() { }

        public override DOETweenCreatorTypes Type
        {
            get { return DOETweenCreatorTypes.RandLocalMove; }
        }

        protected override Tween createTween(MonoBehaviour obj)
        {
            return obj.transform.DOLocalMove(RC2Utill.GetRandomVector3(from, to), Duration);
        }
    }

    [Serializable]
    public class DOERangRotate : DOERangVector
    {
        public DOERangRotate() { }

        public override DOETweenCreatorTypes Type
        {
            get { return DOETweenCreatorTypes.RandRotate; }
        }

        protected override Tween createTween(MonoBehaviour obj)
        {
            // FastBeyond360 keeps the full angle, so a z target of 720 spins two turns instead of
            // taking the shortest path.
            return obj.transform.DORotate(RC2Utill.GetRandomVector3(from, to), Duration, RotateMode.FastBeyond360);
        }
    }

    [Serializable]
    public class DOERangLocalRotate : DOERangVector
    {
        public DOERangLocalRotate() { }

        public override DOETweenCreatorTypes Type
        {
            get { return DOETweenCreatorTypes.RandLocalRotate; }
        }

        protected override Tween createTween(MonoBehaviour obj)
        {
            // Same as the world rotation but in the parent's space.
            return obj.transform.DOLocalRotate(RC2Utill.GetRandomVector3(from, to), Duration, RotateMode.FastBeyond360);
        }
    }

}
