/*
 * Visitor for tween settings. A translator calls one method per field and passes the field by ref,
 * so an implementation can read the value or replace it.
 */
using UnityEngine;
using DG.Tweening;

public abstract class DOEDataProcessor
{
    public abstract void Float(string name, ref float value);

    public abstract void RangFloat(string name, ref float value1, ref float value2);
    public abstract void Vector2(string name, ref Vector2 value);

    public abstract void Vector3(string name, ref Vector3 value);

    public abstract void Color(string name, ref Color value);

    /// <summary>
    /// Takes the ease and its curve together, because the curve matters only for the custom ease.
    /// </summary>
    public abstract void Ears(string name, ref Ease ease, string curveName, ref AnimationCurve curve);
}
