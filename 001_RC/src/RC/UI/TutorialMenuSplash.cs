/*
 * Tutorial overlay splash. Enabling it opens the splash and shows the tutorial objects; disabling
 * hides them and closes it. A static flag records whether it is showing. A release on the fade
 * sprite, or a menu item click, closes it and raises TutorialSplashClosedByClick with the splash
 * name. The base enable and disable handling runs only when paused is set.
 */
using UnityEngine;
using System;

namespace RC.UI{
	public class TutorialMenuSplash : SplashBase {

	    [SerializeField]
	    private BoxCollider fadeBoxCollider;
		[SerializeField]
		bool paused;
		[SerializeField]
		GameObject[] tutorialObject;

		private const float rayDistance = 100f;
		private RaycastHit hit;

		public static bool TutorialSplashWasActive = false;
		/// <summary>
		/// The empty default handler lets the event be invoked without a null check.
		/// </summary>
		public static Action<SplashController.SplashNames> TutorialSplashClosedByClick = (obj) => {};

		protected override void OnEnable () {
			enableMenu ();
			if (paused){
				base.OnEnable();
			}
		}

		protected override void Update()
		{
			// The raycast reaches 100 units and hits only layer 15, selected by mask 32768.
			if (Input.GetMouseButtonUp (0) && Physics.Raycast(Camera.main.ScreenPointToRay(BuildAreaUIView.GetMousePosition), out hit, rayDistance, 32768))
			{
				if (hit.collider.gameObject == fadeSlicedSprite.gameObject)
				{
					disableMenu();
					TutorialSplashClosedByClick(this.splashName);
				}
			}
		}

		protected override void OnDisable () {
			disableMenu ();
			if (paused){
				base.OnDisable();
			}
		}

		protected override void menuUIItemClick ()
		{
			base.menuUIItemClick ();
			TutorialSplashClosedByClick (this.splashName);
		}

		void disableMenu(){
			foreach (var obj in tutorialObject) {
				obj.SetActive (false);
			}
			TutorialSplashWasActive = false;
			CloseSplash ();
		}

		void enableMenu(){
			OpenSplash();
			foreach (var obj in tutorialObject) {
				obj.SetActive (true);
			}
			TutorialSplashWasActive = true;

		}
	}
}
