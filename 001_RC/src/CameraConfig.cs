/*
 * Keeps one global camera zoom factor that raises OnCameraZoomFactorChanged on every set, and
 * derives the screen size in world units from the tk2d camera's target resolution, PixelsPerMeter
 * and that zoom.
 */
using System;
using UnityEngine;
using RC.UI;

public static class CameraConfig
{
    public static event Action OnCameraZoomFactorChanged = delegate { };
	private static float cameraZoomFactorCache = 1f;
	public static float CameraZoomFactor
	{
		get { return cameraZoomFactorCache; }
		set
		{
			if (SplashDevMenu.isLogDebugInfo)
			    Debug.Log("CameraConfig.set_CameraZoomFactor : change old value: " + cameraZoomFactorCache + " to new value: " + value + " in game state: " + RC.CoreData.gameState);
		    cameraZoomFactorCache = value;
			OnCameraZoomFactorChanged();
		}
	}
	public static float ScreenWidth { get { return tk2dCamera.Instance.TargetResolution.x; } }
	public static float ScreenHeight { get { return tk2dCamera.Instance.TargetResolution.y; } }

	public static float PixelsPerMeter = 50;

	/// <summary>
	/// Example: a 1280-wide target at 50 pixels per meter with zoom 2 gives 1280 / 100 = 12.8 units
	/// across.
	/// </summary>
	public static float ScreenWidthPerUnits { get { return tk2dCamera.Instance.TargetResolution.x / (PixelsPerMeter * CameraZoomFactor); } }
	public static float ScreenHeightPerUnits { get { return tk2dCamera.Instance.TargetResolution.y / (PixelsPerMeter * CameraZoomFactor); } }
}
