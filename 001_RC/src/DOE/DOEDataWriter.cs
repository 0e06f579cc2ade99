/*
 * Flattens tween settings into one list of floats. Each DOEDataProcessor callback appends its
 * values in the order it is called and ignores the names, so only the order of calls in a
 * creator's Translate fixes the layout of the result. To reuse one writer, call Reset, then run
 * Translate, then read ToArray.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace DOE
{
    public class DOEDataWriter : DOEDataProcessor
    {
        /// <summary>
        /// Holds the values in the order they were written; they stay across Translate calls until
        /// Reset clears them.
        /// </summary>
        List<float> data = new List<float>();

        public DOEDataWriter() { }

        public void Reset()
        {
            data.Clear();
        }

        public override void Float(string name, ref float value)
        {
            data.Add(value);
        }

        public override void RangFloat(string name, ref float value1, ref float value2)
        {
            data.Add(value1);
            data.Add(value2);
        }

        public override void Vector2(string name, ref Vector2 value)
        {
            data.Add(value.x);
            data.Add(value.y);
        }

        public override void Vector3(string name, ref Vector3 value)
        {
            data.Add(value.x);
            data.Add(value.y);
            data.Add(value.z);
        }

        public override void Color(string name, ref Color value)
        {
            data.Add(value.r);
            data.Add(value.g);
            data.Add(value.b);
            data.Add(value.a);
        }

        public override void Ears(string name, ref Ease ease, string curveName, ref AnimationCurve curve)
        {
            // The ease is stored as its enum number. The curve block follows only for the custom
            // ease, so anything reading the data must check this value before expecting curve
            // floats.
            data.Add((float)ease);
            if (ease == Ease.INTERNAL_Custom)
            {
                if (curve == null)
                {
                    // A missing curve is replaced through the ref with a straight 0-to-1 line, so
                    // the caller's field is filled in as well and keyframes are still written.
                    curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                }

                int count = curve.length;
                // The keyframe count is stored as a float ahead of the keys. Example: a two-key
                // curve makes this method add 1 + 1 + 2×4 = 10 floats, counting the ease.
                data.Add(count);

                for (int i = 0; i < count; i++)
                {
                    Keyframe keyframe = curve[i];
                    data.Add(keyframe.time);
                    data.Add(keyframe.value);
                    data.Add(keyframe.inTangent);
                    data.Add(keyframe.outTangent);
                }
            }
        }

        /// <summary>
        /// Returns a new array, so later writes or a Reset don't change an array that was already
        /// taken.
        /// </summary>
        public float[] ToArray()
        {
            return data.ToArray();
        }
    }

}
