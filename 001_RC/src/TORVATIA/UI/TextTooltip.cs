/*
 * Tooltip that shows localized text. TooltipText takes the string from a localization key, the
 * cached value or the mesh's current text, and showing the tooltip refreshes the mesh and tweens
 * it in.
 */
using UnityEngine;
using DG.Tweening;

namespace RC.UI {
	public class TextTooltip : BaseTooltip {
	    [SerializeField]
		protected tk2dTextMesh tooltipMesh;

		[SerializeField]
		protected float tweenDuration = 0.3f;

		[SerializeField]
		private bool needToTranslate = true;

		[SerializeField]
		private string LocalizationKey = "ENTER LOCALISATION KEY";

		protected string cachedText = string.Empty;
	    protected override void Awake () {}

		public virtual string TooltipText {
			get {
				// The placeholder key logs an error and keeps the cached text; otherwise each read
				// overwrites the cache with the translation.
				if (LocalizationKey == "ENTER LOCALISATION KEY") {
					Debug.LogError("TextTooltip.TooltipText : Error with tooltip " + gameObject.name + "Enter correct translation key!");
				} else if (needToTranslate) {
					cachedText = Language.Get(LocalizationKey);
				}

				// An empty cache falls back to the mesh's existing text, so an untranslated
				// tooltip keeps its authored label.
				if (cachedText == string.Empty) {
					cachedText = tooltipMesh.text;
				}
		
				return cachedText;
			}
			set {
				cachedText = value;		
				tooltipMesh.text = value;
			}
		}

		private void ChangedLanguage (LanguageCode code) {
			tooltipMesh.text = TooltipText;
		}

		protected override void ShowTooltipAction (Transform parentTransform) {
			base.ShowTooltipAction(parentTransform);
			tooltipMesh.text = TooltipText;
			// From() makes both tweens start at the local origin and zero scale, then animate to
			// the current values.
			tooltipTransform.DOLocalMove(Vector3.zero, tweenDuration).From().SetAutoKill(true);
			tooltipTransform.DOScale(0.0f, tweenDuration).From().SetAutoKill(true);
		}

		protected override void HideTooltipAction (Transform parentTransform) {
			base.HideTooltipAction(parentTransform);
		}
	}

}
