/*
 * A splash that sets its localized updating text once in Awake and starts hidden.
 */
using UnityEngine;

namespace RC.UI{
	public class SplashUpdateScreen : SplashBase {
		[SerializeField]
		ShadowTextMesh updateTextMesh;
		protected override void Awake () {
			base.Awake ();
			updateTextMesh.setText(TextPresets.Get(TextPresets.UPDATING));
			gameObject.SetActive (false);
		}
	}
}
