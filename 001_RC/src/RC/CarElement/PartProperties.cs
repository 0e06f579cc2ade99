/*
 * Holds a car part's serialized stats and connector flags and applies placement to the part.
 * SetProperty positions and parents the part's transform, then rotates it and turns the connector
 * flags to match. Finally it raises health and break force by the part level from the game mode
 * and passes that level on to SpecialProperties. The transform and rigidbody are found lazily
 * through the GameObject of SpecialPhysics.
 */
using System;

using UnityEngine;

namespace RC.CarElement
{

	[Serializable]
	public class PartProperties
	{

		/// <summary>
		/// These numeric values are not used here; rotatePart works on the separate connector
		/// booleans.
		/// </summary>
		public enum PartConnectorSide {
			Top	   = 4,
			Bottom = 2,
			Left   = 1,
			Right  = 3
		}

		[Serializable]
		public struct PartConnectors
		{
			public bool Top;
			public bool Bottom;
			public bool Left;
			public bool Right;
		}

		public PartSpecialProperties SpecialProperties;

		public PartSpecialPhysics SpecialPhysics;

		[SerializeField]
		private tk2dSprite icon;

		public tk2dSprite Icon {
			get {
				return this.icon;
			}
			set {
				this.icon = value;
			}
		}

		[SerializeField] private float health = 100.0f;

		public float Health {
			get {
				return this.health;
			}
			set {
				this.health = value;
			}
		}

		[SerializeField]
		private float breakForce = 20.0f;

		public float BreakForce {
			get {
				return this.breakForce;
			}
			set {
				this.breakForce = value;
			}
		}

		[SerializeField]
		private float healthUpgradeStep = 2.0f;

		public float HealthUpgradeStep {
			get {
				return this.healthUpgradeStep;
			}
			set {
				this.healthUpgradeStep = value;
			}
		}

		[SerializeField]
		private float breakForceUpgradeStep = 1.5f;

		public float BreakForceUpgradeStep {
			get {
				return this.breakForceUpgradeStep;
			}
			set {
				this.breakForceUpgradeStep = value;
			}
		}

		[SerializeField]
		private PartConnectors connectors;

		public PartConnectors Connectors {
			get {
				return this.connectors;
			}
			set {
				this.connectors = value;
			}
		}

		private Transform partTransform;

		public Transform PartTransform {
			get {
				if (partTransform == null) {
					this.partTransform = this.SpecialPhysics.gameObject.transform;
				}

				return this.partTransform;
			}
			set {
				this.partTransform = value;
			}
		}

		private Rigidbody partRigidbody;

		public Rigidbody PartRigidbody {
			get {
				if (partRigidbody == null) {
					this.partRigidbody = this.SpecialPhysics.gameObject.GetComponent<Rigidbody>();
				}
				return this.partRigidbody;
			}
			set {
				this.partRigidbody = value;
			}
		}

		public void SetProperty(Vector3 position, float rotatePosition, Transform parent, CoreDataShop.PartType partType)
		{
			this.PartTransform.position = position;
			this.PartTransform.parent = parent;

			this.rotatePart(rotatePosition);

			var partLevel = CoreData.gameMode.GetPartLevel(partType);
			// Level 0 leaves the base values untouched. Upgrades add to the current fields, so
			// each repeated call adds again: health 100 with step 2 at level 3 becomes 106, then
			// 112.
			if (partLevel != 0) {
				this.upgradingPart(partLevel);
			}
		}

		private void rotatePart(float rotatePosition)
		{
			var quat = Quaternion.Euler(new Vector3(0, 0, rotatePosition));

			this.PartTransform.rotation = quat;

			// The flags are listed clockwise, so one left shift moves each side's flag a quarter
			// turn. After 90 degrees, Top takes Right's old value and Left takes Top's.
			bool[] pos = {
				this.connectors.Top,
				this.connectors.Right,
				this.connectors.Bottom,
				this.connectors.Left
			};

			// The shift count is rotatePosition / 90 truncated toward zero. 270 gives three
			// shifts, 135 gives one, and a negative angle gives none while the transform still
			// turns.
			for (var i = 0; i < (int)(rotatePosition / 90); i++) {
				var temp = pos[0];
				for (var t = 0; t < pos.Length - 1; t++) {
					pos[t] = pos[t + 1];
				}
				pos[pos.Length - 1] = temp;
			}

			this.connectors.Top = pos[0];
			this.connectors.Right = pos[1];
			this.connectors.Bottom = pos[2];
			this.connectors.Left = pos[3];
		}

		private void upgradingPart(int partLevel)
		{
			this.health += this.HealthUpgradeStep * partLevel;
			this.breakForce += this.BreakForceUpgradeStep * partLevel;

			this.SpecialProperties.UpgradeSpecialProperties(partLevel);
		}
	}
}
