/*
 * Base for tooltips that toggle a tooltip GameObject and let subclasses react through the
 * ShowTooltipAction and HideTooltipAction hooks. The visible flag makes repeated show or hide
 * calls do nothing, so the hooks fire only on real state changes.
 */
using UnityEngine;

namespace RC.UI {
	public class BaseTooltip : MonoBehaviour {

		[SerializeField]
		protected Transform tooltipTransform;

		[SerializeField]
		protected bool visible;

		protected virtual void Awake () {}

		protected virtual void Start () {
			// Matches the object to the serialized visible flag.
			tooltipTransform.gameObject.SetActive(visible);
		}

		protected virtual void OnDestroy () {}

		public void ShowTooltip(Transform parentTransform) {
			if (!visible) {
				tooltipTransform.gameObject.SetActive(true);
				visible = true;

				ShowTooltipAction(parentTransform);
			}
		}

		public void HideTooltip (Transform parentTransform) {
			if (visible) {
				tooltipTransform.gameObject.SetActive(false);
				visible = false;

				HideTooltipAction(parentTransform);
			}
		}

		protected virtual void ShowTooltipAction (Transform parentTransform) {}
		protected virtual void HideTooltipAction (Transform parentTransform) {}
	}

}
