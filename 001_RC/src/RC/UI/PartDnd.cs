/*
 * Drag-and-drop view of a part. It holds the part's type and rotation, scales and rotates its
 * transform, and chooses the icon sprite. Width and Height come from the icon's bounds, and the
 * GlobalPosition setter shifts cabins by a quarter of the width and half of the height. SetType
 * must run before GlobalPosition is set, or a cabin gets no offset.
 */
using UnityEngine;
using RC.DataItem;

namespace RC.UI
{
	public class PartDnd : MonoBehaviour {
		[SerializeField]
		private tk2dSprite icon;
		private Transform elementTransformCache;

		private CoreDataShop.PartType partType;
		public CoreDataShop.PartType CurrntPartType
		{
			get { return this.partType; }
		}

		private float rotatePosition;
		public float GetRotatePosition
		{ 
			get{ return this.rotatePosition; }
		}

		public Transform elementTransform {
			get {
				// The transform is looked up lazily and cached; the setter can replace it with
				// another transform.
				if (elementTransformCache == null) {
					elementTransformCache = gameObject.transform;
				}
				return elementTransformCache;
			}
			set {
				elementTransformCache = value;
			}
		}

		public Vector3 GlobalPosition {
			get {
				if (elementTransformCache == null) {
					elementTransformCache = gameObject.transform;
				}
				
				return elementTransformCache.position;
			}
			set {
        if (this.partType == CoreDataShop.PartType.cabin)
        {
          // E.g. a cabin icon 2 wide and 1 high moves by (0.5, 0.5).
          value += new Vector3(Width/4, Height/2, 0);
        }
				// Goes through elementTransform, so the cache is filled on first use.
				elementTransform.position = value;
			}
		}

		public float Width {
			get {
				// Full size is twice the bounds extents.
				return 2 * icon.GetBounds().extents.x;
			}
		}
		
		public float Height {
			get {
				return 2 * icon.GetBounds().extents.y;
			}
		}

		public float Border {
			get {
				return 0.2f;
			}
		}

		public void SetType(CoreDataShop.PartType partType, float rotatePosition = 0f)
		{
      // Also goes through elementTransform, so the cache is filled on first use.
      // Cabins keep scale 1; all other parts use 1.25.
      elementTransform.localScale = (partType == CoreDataShop.PartType.cabin) ? new Vector3(1f, 1f, 1f) : new Vector3(1.25f, 1.25f, 1.25f);

			this.rotatePosition = rotatePosition;
			// The rotation is applied about z only, in degrees.
			this.elementTransform.rotation = Quaternion.Euler(new Vector3(0, 0, rotatePosition));

			this.partType = partType;

      if (this.partType == CoreDataShop.PartType.cabin)
      {
        // The cabin sprite id is the equipped cockpit's equipment id, so a cockpit entry must
        // exist in ActiveEquipmentPack.
        this.icon.SetSprite(CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.cockpit]);
      }
      else
      {
        // Other parts use their enum value as the sprite id.
        this.icon.SetSprite((int)this.partType);
      }
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}
	}
}
