/*
 * On Awake, sets the shared zoom factor from the target resolution and copies it to every camera
 * in allCam, doubling it for cameras whose name contains BackgroundCamera.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using RC.UI;

public class CameraController : MonoBehaviour
{
	public tk2dCamera[] allCam;
	void Awake ()
	{
		// Example: 1920x1080 gives min(1080, 1920 / 1.5 = 1280) / 640 = 1.6875; a 960x640 target
		// gives exactly 1.
		CameraConfig.CameraZoomFactor = Mathf.Min(CameraConfig.ScreenHeight, CameraConfig.ScreenWidth / 1.5f) / 640f;
		if (SplashDevMenu.isLogDebugInfo)
		    Debug.Log("CameraController.Awake : ScreenRezolution: ScreenHeight: " + CameraConfig.ScreenHeight + " ScreenWidth: " + CameraConfig.ScreenWidth + " deviceModel: " + SystemInfo.deviceModel + " CameraConfig.CameraZoomFactor: " + CameraConfig.CameraZoomFactor + " scene: " + SceneManager.GetActiveScene().name);
		foreach (var t in allCam)
		{
			t.ZoomFactor = CameraConfig.CameraZoomFactor;
			if (  t.name.Contains("BackgroundCamera")  ) t.ZoomFactor  =  t.ZoomFactor  *  2;
		}
	}

}
