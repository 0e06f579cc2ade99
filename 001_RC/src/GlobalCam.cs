using System;
using UnityEngine;

/// <summary>
/// Position the game camera follows; setting it tells every listener.
/// </summary>
public static class GlobalCam
{
    public static event Action<Vector2> ChangeCameraPostion;

    public static Vector2 CameraPosition
    {
        set
        {
            if (ChangeCameraPostion != null)
            {
                ChangeCameraPostion(value);
            }
        }
    }
}
