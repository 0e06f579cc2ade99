/*
 * Skins the pilot's body and cockpit sprites from an equipment selection. Awake fills a table that
 * maps element types to the serialized sprites. UpdateSprite then applies each pack in the
 * selection: cockpit and helmet take a sprite id directly, while top and bottom packs resolve to
 * EquipmentData whose Parts give a sprite id per element type. If a pack id is missing from
 * AllEquipComplect, it falls back to ActiveEquipmentPack's id for that pack, and a pack with
 * neither is skipped.
 */
using System.Collections.Generic;
using UnityEngine;

using RC.CarElement;
using RC.DataItem;

namespace RC
{
	public class Hero : MonoBehaviour
	{
		[SerializeField]
		public tk2dSprite headSprite;
		[SerializeField]
		public tk2dSprite neckSprite;
		[SerializeField]
		public tk2dSprite armSprite;
		[SerializeField]
		public tk2dSprite backarmSprite;
		[SerializeField]
		public tk2dSprite footSprite;
		[SerializeField]
		public tk2dSprite backfootSprite;
		[SerializeField]
		public tk2dSprite forearmSprite;
		[SerializeField]
		public tk2dSprite backforearmSprite;
		[SerializeField]
		public tk2dSprite legSprite;
		[SerializeField]
		public tk2dSprite backlegSprite;
		[SerializeField]
		public tk2dSprite bellySprite;
		[SerializeField]
		public tk2dSprite assSprite;
		[SerializeField]
		public tk2dSprite torsoSprite;
		[SerializeField]
		public tk2dSprite cockpitSprite;

		[SerializeField]
		public PartSPrCabin cabinProperties;


		/// <summary>
		/// Sprite ids in the cockpit collection. During play, the assembled cabin is replaced by
		/// the bottom-only sprite so the separate roof can be shown.
		/// </summary>
		private const int BigfootAssembledCabinSpriteID = 556;
		private const int BigfootBottomCabinSpriteID = 555;

		/// <summary>
		/// Filled once from the serialized fields. Null fields are stored too, so a lookup can
		/// return null.
		/// </summary>
		public Dictionary<CoreDataShop.EquipmentElementType, tk2dSprite> allSprites = new Dictionary<CoreDataShop.EquipmentElementType, tk2dSprite>();

		/// <summary>
		/// Set by UpdateSprite. When a caller passes true before Start runs, Start keeps that skin
		/// instead of reapplying ActiveEquipmentPack.
		/// </summary>
		private bool notUpdatable;

		private void Awake()
		{
			this.loadAllSprites();
		}

		private void Start()
		{
			if (!this.notUpdatable) {
				this.UpdateSprite();
			}
		}

		public tk2dSprite GetSpriteByType(CoreDataShop.EquipmentElementType type)
		{
			// Loading here lets callers query before Awake has run; once the table has entries,
			// this does nothing.
			this.loadAllSprites();
			if (this.allSprites.ContainsKey(type)) {
				return this.allSprites[type];
			}

			return null;
		}

		public void SetCocpitSprite(tk2dSprite cockpitSprite)
		{
			// Only the field changes; the table keeps the cockpit sprite it captured when it was
			// loaded.
			this.cockpitSprite = cockpitSprite;
			this.customizeCocpit(CoreDataShop.ActiveEquipmentPack);
		}

		public void UpdateSprite()
		{
			this.UpdateSprite(CoreDataShop.ActiveEquipmentPack);
		}

		public void UpdateSprite(Dictionary<CoreDataShop.EquipmentPackType, int> skin, bool notUpdatable = false)
		{
			this.notUpdatable = notUpdatable;

			// The four packs are independent, and each returns early on its own when the selection
			// lacks it.
			this.customizeCocpit(skin);
			this.customizeHelmet(skin);
			this.customizeTopPart(skin);
			this.customizeBottomPart(skin);
		}

		private void customizeCocpit(Dictionary<CoreDataShop.EquipmentPackType, int> skin)
		{
			if (!skin.ContainsKey(CoreDataShop.EquipmentPackType.cockpit)) {
				return;
			}

			if (this.cockpitSprite == null) {
				return;
			}

			int key;
			// Example: if the selection's cockpit id is unknown but the active pack's id is known,
			// the active id is used. The chosen id is applied only if the sprite collection
			// contains it.
			if (CoreDataShop.AllEquipComplect.ContainsKey(skin[CoreDataShop.EquipmentPackType.cockpit])) {
				key = skin[CoreDataShop.EquipmentPackType.cockpit];
			}
			else if (CoreDataShop.AllEquipComplect.ContainsKey(CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.cockpit])) {
				key = CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.cockpit];
			}
			else {
				return;
			}

			if (this.cockpitSprite.Collection.IsValidSpriteId(key)) {
				this.cockpitSprite.SetSprite(key);
			}

			// Modes that cannot change cockpits override the chosen id with the fixed sprite 49
			// and keep the roof off.
			if (CoreData.gameMode == null || !CoreData.gameMode.CanChangeCockpit) {
				this.cockpitSprite.SetSprite(49);
				if (this.cabinProperties != null) {
					this.cabinProperties.roofJoint.SwitchRoof(false);
				}
				return;
			}


			if (this.cabinProperties != null) {
				// The main menu, car build and rover builder keep the assembled sprite with the
				// roof off. In every other state the bottom sprite is shown and the roof follows
				// RoofJoint.EnableRoofJoint.
				if (key == BigfootAssembledCabinSpriteID && CoreData.gameState != CoreData.GameState.mainMenu
					&& CoreData.gameState != CoreData.GameState.carBuild && CoreData.gameState != CoreData.GameState.roverBuilderMenu) {
					this.cockpitSprite.SetSprite(BigfootBottomCabinSpriteID);
					this.cabinProperties.roofJoint.SwitchRoof(RoofJoint.EnableRoofJoint);
				}
				else {
					this.cabinProperties.roofJoint.SwitchRoof(false);
				}
			}
		}

		private void customizeHelmet(Dictionary<CoreDataShop.EquipmentPackType, int> skin)
		{
			if (!skin.ContainsKey(CoreDataShop.EquipmentPackType.helmet)) {
				return;
			}

			if (this.headSprite == null) {
				return;
			}

			int key;
			if (CoreDataShop.AllEquipComplect.ContainsKey(skin[CoreDataShop.EquipmentPackType.helmet])) {
				key = skin[CoreDataShop.EquipmentPackType.helmet];
			}
			else if (CoreDataShop.AllEquipComplect.ContainsKey(CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.helmet])) {
				key = CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.helmet];
			}
			else {
				return;
			}

			if (this.headSprite.Collection.IsValidSpriteId(key)) {
				this.headSprite.SetSprite(key);
			}
		}

		private void customizeTopPart(Dictionary<CoreDataShop.EquipmentPackType, int> skin)
		{
			if (!skin.ContainsKey(CoreDataShop.EquipmentPackType.top_part)) {
				return;
			}

			EquipmentData equipmentSkin = null;
			if (CoreDataShop.AllEquipComplect.ContainsKey(skin[CoreDataShop.EquipmentPackType.top_part])) {
				equipmentSkin = CoreDataShop.AllEquipComplect[skin[CoreDataShop.EquipmentPackType.top_part]];
			}
			else if (CoreDataShop.AllEquipComplect.ContainsKey(CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.top_part])) {
				equipmentSkin = CoreDataShop.AllEquipComplect[CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.top_part]];
			}
			else {
				return;
			}

			// Only element types with a non-null sprite in the table change. Types the pack does
			// not list keep their current sprite.
			foreach (KeyValuePair<CoreDataShop.EquipmentElementType, int> kvp in equipmentSkin.Parts) {
				if (this.allSprites.ContainsKey(kvp.Key)
					&& this.allSprites[kvp.Key] != null
				) {
					this.allSprites[kvp.Key].SetSprite(kvp.Value);
				}
			}
		}

		private void customizeBottomPart(Dictionary<CoreDataShop.EquipmentPackType, int> skin)
		{
			if (!skin.ContainsKey(CoreDataShop.EquipmentPackType.bottom_part)) {
				return;
			}

			EquipmentData equipmentSkin = null;
			if (CoreDataShop.AllEquipComplect.ContainsKey(skin[CoreDataShop.EquipmentPackType.bottom_part])) {
				equipmentSkin = CoreDataShop.AllEquipComplect[skin[CoreDataShop.EquipmentPackType.bottom_part]];
			}
			else if (CoreDataShop.AllEquipComplect.ContainsKey(CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.bottom_part])) {
				equipmentSkin = CoreDataShop.AllEquipComplect[CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.bottom_part]];
			}
			else {
				return;
			}

			// Follows the same rules as the top part. If both packs set the same element, this
			// call wins because it runs last.
			foreach (KeyValuePair<CoreDataShop.EquipmentElementType, int> kvp in equipmentSkin.Parts) {
				if (this.allSprites.ContainsKey(kvp.Key)
					&& this.allSprites[kvp.Key] != null
				) {
					this.allSprites[kvp.Key].SetSprite(kvp.Value);
				}
			}
		}

        private void loadAllSprites()
        {
            // Any entry means the table is already complete. Dictionary.Add throws on a duplicate
            // key, so a second fill without this guard would fail.
            if (this.allSprites.Count <= 0)
            {
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_head, headSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_neck, neckSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_arm, armSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_backarm, backarmSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_foot, footSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_backfoot, backfootSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_forearm, forearmSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_backforearm, backforearmSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_leg, legSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_backleg, backlegSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_belly, bellySprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_ass, assSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_torso, torsoSprite);
                this.allSprites.Add(CoreDataShop.EquipmentElementType.hero_cockpit, cockpitSprite);
            }
        }
	}
}
