/*
 * Maps its own anchor enum to tk2d sprite anchors and to positions relative to the screen.
 * VectorFromAnchor gives each anchor as a fraction of the screen from the lower-left corner, 0 to
 * 1 on each axis. SetVector shifts that fraction so the screen centre becomes the origin and
 * scales it by the sizes it is given. ToTk2dAnchor reads the serialized anchor field, while
 * ToTk2dAnnchor takes the anchor as an argument.
 */
using UnityEngine;

public class RCCameraAnchor : MonoBehaviour
{
    public enum Anchor
    {
        /// <summary>
        /// No is 0, so it is the value a new serialized field starts with.
        /// </summary>
        No = 0,
        LowerLeft,
        LowerCenter,
        LowerRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        UpperLeft,
        UpperCenter,
        UpperRight,

        /// <summary>
        /// Ext values continue the numbering from 10. None of the switches in this class lists
        /// them, so they reach the logged default branch.
        /// </summary>
        ExtLowerLeft,
        ExtLowerCenter,
        ExtLowerRight,
        ExtMiddleLeft,
        ExtMiddleCenter,
        ExtMiddleRight,
        ExtUpperLeft,
        ExtUpperCenter,
        ExtUpperRight
    }

    [SerializeField]
    private Anchor anchor;

    [SerializeField]
    private float xDist;

    [SerializeField]
    private float yDist;

    public tk2dBaseSprite.Anchor ToTk2dAnchor()
    {
        switch (anchor)
        {
            case Anchor.LowerLeft:
                return tk2dBaseSprite.Anchor.LowerLeft;
            case Anchor.LowerCenter:
                return tk2dBaseSprite.Anchor.LowerCenter;
            case Anchor.LowerRight:
                return tk2dBaseSprite.Anchor.LowerRight;
            case Anchor.MiddleLeft:
                return tk2dBaseSprite.Anchor.MiddleLeft;
            case Anchor.MiddleCenter:
                return tk2dBaseSprite.Anchor.MiddleCenter;
            case Anchor.MiddleRight:
                return tk2dBaseSprite.Anchor.MiddleRight;
            case Anchor.UpperLeft:
                return tk2dBaseSprite.Anchor.UpperLeft;
            case Anchor.UpperCenter:
                return tk2dBaseSprite.Anchor.UpperCenter;
            case Anchor.UpperRight:
                return tk2dBaseSprite.Anchor.UpperRight;
            // No and every Ext value end here: the error is logged and LowerLeft is returned, so
            // callers still get a usable anchor.
            default:
                Debug.LogError("RCCameraAnchor Anchor " + anchor + " did not found!");
                return tk2dBaseSprite.Anchor.LowerLeft;
        }
    }

    /// <summary>
    /// Same mapping as ToTk2dAnchor but for a passed-in value, so it works without an instance.
    /// ObjectToFullScreen skips No before calling it.
    /// </summary>
    public static tk2dBaseSprite.Anchor ToTk2dAnnchor(Anchor anchor)
    {
        switch (anchor)
        {
            case Anchor.LowerLeft:
                return tk2dBaseSprite.Anchor.LowerLeft;
            case Anchor.LowerCenter:
                return tk2dBaseSprite.Anchor.LowerCenter;
            case Anchor.LowerRight:
                return tk2dBaseSprite.Anchor.LowerRight;
            case Anchor.MiddleLeft:
                return tk2dBaseSprite.Anchor.MiddleLeft;
            case Anchor.MiddleCenter:
                return tk2dBaseSprite.Anchor.MiddleCenter;
            case Anchor.MiddleRight:
                return tk2dBaseSprite.Anchor.MiddleRight;
            case Anchor.UpperLeft:
                return tk2dBaseSprite.Anchor.UpperLeft;
            case Anchor.UpperCenter:
                return tk2dBaseSprite.Anchor.UpperCenter;
            case Anchor.UpperRight:
                return tk2dBaseSprite.Anchor.UpperRight;
            default:
                Debug.LogError("RCCameraAnchor Anchor " + anchor + " did not found!");
                return tk2dBaseSprite.Anchor.LowerLeft;
        }
    }

    public static Vector3 VectorFromAnchor (Anchor anchor)
    {
        // x and y are 0, 0.5 or 1 for left, center or right and lower, middle or upper; z is
        // always 0.
        switch (anchor)
        {
            case Anchor.LowerLeft:
                return new Vector3(0f, 0f, 0f);
            case Anchor.LowerCenter:
                return new Vector3(0.5f, 0f, 0f);
            case Anchor.LowerRight:
                return new Vector3(1f, 0f, 0f);
            case Anchor.MiddleLeft:
                return new Vector3(0f, 0.5f, 0f);
            case Anchor.MiddleCenter:
                return new Vector3(0.5f, 0.5f, 0f);
            case Anchor.MiddleRight:
                return new Vector3(1f, 0.5f, 0f);
            case Anchor.UpperLeft:
                return new Vector3(0f, 1f, 0f);
            case Anchor.UpperCenter:
                return new Vector3(0.5f, 1f, 0f);
            case Anchor.UpperRight:
                return new Vector3(1f, 1f, 0f);
            // No and any value not listed fall back to the lower-left corner after the error is
            // logged.
            default:
                Debug.LogError("RCCameraAnchor Anchor " + anchor + " did not found!");
                return new Vector3(0f, 0f, 0f);
        }
    }

    public static void SetVector(ref Vector3 vector, Anchor anchor, float orthoSizeX, float orthoSizeY)
    {
        // Example: UpperRight gives (1,1) - (0.5,0.5) = (0.5,0.5), so sizes 10 and 6 set x to 5
        // and y to 3. MiddleCenter gives (0,0), and LowerLeft gives (-5,-3).
        Vector3 offset = VectorFromAnchor(anchor) - new Vector3(0.5f, 0.5f, 0f);
        vector.x = offset.x * orthoSizeX;
        // z is left as it was passed in, so depth is kept.
        vector.y = offset.y * orthoSizeY;

    }
}
