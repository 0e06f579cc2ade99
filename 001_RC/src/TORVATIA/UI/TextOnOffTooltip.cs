/*
 * Text tooltip that appends an on/off label tracking a BtnOnOff. Start copies the button's state,
 * writes the text and subscribes to changes, and OnDestroy unsubscribes, so each change rewrites
 * the text mesh.
 */
using UnityEngine;
using DG.Tweening;

namespace RC.UI {
	public class TextOnOffTooltip : TextTooltip {
		[SerializeField]
		private BtnOnOff buttonOnOff;

		string OnString;
		string OffString;

		protected bool cachedEnabled;



		protected override void Start () {
			base.Start();

			cachedEnabled = buttonOnOff.stateOn;
			updateTextMesh();

			buttonOnOff.OnStateChanged += onButtonStateChange; 
		}

		protected override void OnDestroy () {
			buttonOnOff.OnStateChanged -= onButtonStateChange; 

			base.OnDestroy();
		}

		public bool Enabled { 
			get { return cachedEnabled; }
			set { 
				// Skips the rebuild when the state has not changed.
				if (cachedEnabled != value) {
					cachedEnabled = value;
					updateTextMesh();
				}
			}
		}

		public override string TooltipText {
			get {
				return base.TooltipText;
			}
			set {
				// Sets the cache directly; the base getter may still replace it with the
				// translated key text when a key is set.
				cachedText = value;
				updateTextMesh();
			}
		}

		protected override void ShowTooltipAction (Transform parentTransform) {
			// Does not call the base; for example, tooltip text "Sound" with the state on shows
			// "Sound", a space, then the ON preset's text.
			tooltipMesh.text = TooltipText + " " + (cachedEnabled ? TextPresets.Get(TextPresets.ON) : TextPresets.Get(TextPresets.OFF));
			tooltipTransform.DOLocalMove(Vector3.zero, tweenDuration).From().SetAutoKill(true);
			tooltipTransform.DOScale(0.0f, tweenDuration).From().SetAutoKill(true);
		}

		private void onButtonStateChange (bool newState) {
			Enabled = newState;
		}

		private void updateTextMesh () {
			tooltipMesh.text = TextPresets.GetFormat(TooltipText + " {0}", cachedEnabled ? TextPresets.ON : TextPresets.OFF);
		}

		private void ChangedLanguage (LanguageCode code) {
			updateTextMesh();
		}
	}

}
