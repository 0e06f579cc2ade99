using System;
using UnityEngine;

/// <summary>
/// Position of the game camera; setting it moves that camera there (its depth kept) and tells
/// every listener.
/// </summary>
public static class GlobalCam
{
    public static event Action<Vector2> ChangeCameraPostion;

    public static Vector2 CameraPosition
    {
        set
        {
            Transform camera = Camera.main.transform;
            camera.position = new Vector3(value.x, value.y, camera.position.z);
            if (ChangeCameraPostion != null)
            {
                ChangeCameraPostion(value);
            }
        }
    }
}
