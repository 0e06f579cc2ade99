/*
 * Makes the camera follow the pilot's head and ends the run when the head hits something. Each
 * frame the camera is placed 5 units ahead of the head in x. A collision counts only when the roof
 * joint is off and no contact involves the VoidZone layer or the head's own layer. A counted hit
 * plays the hit sound once, sets pilotDown, shows the broken head and plays the kick effect.
 */
using RC.Fx;
using UnityEngine;

namespace RC
{
	public class Head : MonoBehaviour
	{
		[SerializeField]
		private CarElement.PartSPrCabin cabinSpecialProperties;

		[SerializeField]
		private GameObject BrokenHead;

		[SerializeField]
		private BangFX bangFx;

		private bool headHitFxAlreadyPlayed;

		private Transform transCache;

		private Transform headTransform {
			get {
				if (this.transCache == null) {
					this.transCache = this.transform;
				}

				return this.transCache;
			}
			set {
				this.transCache = value;
			}
		}

		private void OnEnable()
		{
		}

		void Update()
		{
			GlobalCam.CameraPosition = new Vector2(
				this.headTransform.position.x + 5,
				this.headTransform.position.y
			);
		}

		void OnCollisionEnter2D(Collision2D collision)
		{
			if (RoofJoint.EnableRoofJoint) return;

			foreach (var contact in collision.contacts) {
				var layer = contact.collider.gameObject.layer;
				if (layer == (int)Layers.VoidZone 
					||  layer == this.gameObject.layer) {
					return;
				}
			}

			if (!headHitFxAlreadyPlayed) {
				headHitFxAlreadyPlayed = true;
				AudioManager.PlayHitFx(AudioManager.ClipNameID.Part_hithead);
			}

			CoreData.gameState = CoreData.GameState.pilotDown;
			BrokenHead.SetActive(true);
			bangFx.Show(FxConfig.EffectType.HeadKick, transform.position);
		}
		
	}
}
