// Stand-in for the 2D Toolkit (tk2d) camera and camera anchor, written for this project's build.
using System;
using UnityEngine;

[Serializable]
public class tk2dCameraSettings
{
    public float orthographicPixelsPerMeter = 100.0f;
}

/// <summary>
/// A pixel-perfect 2D camera. TargetResolution is forceResolution when set, else the screen size;
/// ScreenExtents is the visible rectangle in world units around the camera.
/// </summary>
public class tk2dCamera : MonoBehaviour
{
    private static tk2dCamera inst;

    [SerializeField] private tk2dCameraSettings cameraSettings = new tk2dCameraSettings();
    [SerializeField] private float zoomFactor = 1.0f;
    public Vector2 forceResolution = new Vector2(0, 0);

    public static tk2dCamera Instance
    {
        get
        {
            if (inst == null)
                inst = FindObjectOfType<tk2dCamera>();
            return inst;
        }
    }

    public tk2dCameraSettings CameraSettings
    {
        get { return cameraSettings; }
    }

    public float ZoomFactor
    {
        get { return zoomFactor; }
        set { zoomFactor = Mathf.Max(0.001f, value); }
    }

    public Vector2 TargetResolution
    {
        get
        {
            if (forceResolution.x > 0 && forceResolution.y > 0)
                return forceResolution;
            return new Vector2(Screen.width, Screen.height);
        }
    }

    public Rect ScreenExtents
    {
        get
        {
            Vector2 res = TargetResolution;
            float unit = cameraSettings.orthographicPixelsPerMeter * zoomFactor;
            float w = res.x / unit;
            float h = res.y / unit;
            return new Rect(-w / 2, -h / 2, w, h);
        }
    }

    private void Awake()
    {
        if (inst == null)
            inst = this;
    }

    private void OnDestroy()
    {
        if (inst == this)
            inst = null;
    }
}

/// <summary>Pins its object to a point of the camera's view.</summary>
public class tk2dCameraAnchor : MonoBehaviour
{
    [SerializeField] private tk2dBaseSprite.Anchor anchorPoint = tk2dBaseSprite.Anchor.UpperLeft;

    public tk2dBaseSprite.Anchor AnchorPoint
    {
        get { return anchorPoint; }
        set { anchorPoint = value; }
    }
}
