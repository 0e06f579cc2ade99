/*
 * Calls a natively linked startCleaningCache routine only on the iPhone player, with optional
 * debug logging around it.
 */
using System.Runtime.InteropServices;
using RC.UI;
using UnityEngine;

public class RCiOSCacheCleaner
{
	/// <summary>
	/// "__Internal" binds to a function linked into the iOS player binary itself.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void startCleaningCache ();

	/// <summary>
	/// Invokes the function that implements the NSUserDefaults cleaning
	/// </summary>
	public static void StartCleaningCache ()
	{
		// Other platforms skip the call entirely.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			if (SplashDevMenu.isLogDebugInfo) {
				Debug.Log ("RCiOSCacheCleaner.StartCleaningCache : StartCleanCache");
			}
			
			startCleaningCache ();
			
			if (SplashDevMenu.isLogDebugInfo) {
				Debug.Log ("RCiOSCacheCleaner.StartCleaningCache : EndCleanCache");
			}
		}
	}
}
