/*
 * Part upgrade popup. InitMenu places it, shows the part name scaled to fit, and calls updateData,
 * which fills the level text, the property rows and the cost. The upgrade button spends the cached
 * cost through CurrencyManager; on success the part is upgraded, the view refreshed and the level
 * saved and logged. Parts whose CountOfUpgrades is zero are shown at max level with no price. The
 * part type is stored as an int and cast back wherever the shop tables need it.
 */
using UnityEngine;
using System.Collections.Generic;
using RC.RoverPart;
using RC.Currency;
using RC.DataItem;

namespace RC{
	public class UpgradeMenuSplash : MonoBehaviour {
		[SerializeField]
		tk2dSprite background;
		[SerializeField]
		tk2dUIItem uiItem;

		[SerializeField]
		Transform partNameTransform;

		[SerializeField]
		tk2dTextMesh partName;

		[SerializeField]
		tk2dTextMesh costMesh;
		[SerializeField]
		tk2dTextMesh textMesh;
		[SerializeField]
		tk2dTextMesh upgradeRange;
		[SerializeField]
		tk2dSprite saleSprite;


		[System.Serializable]
		public struct PropertyRow{
			public Transform propertyRowRoot;
			public tk2dTextMesh nameMesh;
			public tk2dTextMesh valueMesh;
			public tk2dTextMesh upgradeMesh;
			public PartUpgradeBar upgradeBar;
		}

		[SerializeField]
		PropertyRow[] propertyRows;

		[SerializeField]
		tk2dUIItem btnUpgrade;
		[SerializeField]
		GameObject btnUpgradeGo;

		int typeForUpgrade;
		CurrencyItem cost = new CurrencyItem(0, CurrencyType.COINS);

		/// <summary>
		/// Horizontal margin kept on each side of the part name when fitting it to the background
		/// width.
		/// </summary>
		readonly float padding = 0.5f;

		public bool IsActive{
			get{
				return gameObject.activeSelf;
			}
		}
		public bool IsPressed{
			get{
				return uiItem.IsPressed || btnUpgrade.IsPressed;
			}
		}

		public float Width{
			get{
				return 2f * this.background.GetBounds().extents.x;
			}
		}

		public float Height{
			get{
				return 2f * this.background.GetBounds().extents.y;
			}
		}

		public float Border{
			get{
				return 0.15f;
			}
		}

		public void InitMenu(CoreDataShop.PartType typeOfPart, Vector2 position){
			typeForUpgrade = (int)typeOfPart;
			gameObject.SetActive(true);
			transform.position = new Vector3(position.x, position.y, transform.position.z); 
			partName.text = TextPresets.Get(CoreDataShop.AllParts[typeOfPart].LocalizationCodeName);
			partName.Commit();
			// The name scale is the available width over the text width, clamped to 0..1, so it
			// only ever shrinks. For example, width 4 leaves 3 after padding: a 6-wide name scales
			// to 0.5 and a 2-wide name stays at 1.
			partNameTransform.localScale = Vector3.one * Mathf.Clamp01((Width - padding * 2) / partName.GetEstimatedMeshBoundsForString(partName.text).size.x);
			updateData();
		}

		public void DisableMenu(){
			gameObject.SetActive(false);
		}

		void OnEnable ()
		{
			btnUpgrade.OnRelease += btnUpgradeClick;
		}

		void OnDisable(){
			btnUpgrade.OnRelease -= btnUpgradeClick;
		}

		void updateData(){
			var t = (CoreDataShop.PartType)typeForUpgrade;
			int maxUpLvl = GamePartData.GetPartMaxLvlUpdate(t);
			// A part that cannot be upgraded shows max/max, such as 5/5, instead of its stored
			// level.
			int level = CoreDataShop.AllParts[t].CountOfUpgrades == 0 ? maxUpLvl : GamePartData.GetPartLevel(typeForUpgrade);
			upgradeRange.text = TextPresets.GetFormat("{0}: " + level + "/" + maxUpLvl, new string[]{TextPresets.UPGRADE});
			upgradeRange.Commit();

			List<PartPropertyInfo> props = CoreDataShop.AllParts[t].AllPartsPropertiesInfo;

			int idx = 0;
			// Properties fill rows in order. Leftover rows are hidden, and properties beyond the
			// row count are not shown.
			for (int i = 0; i < propertyRows.Length; i++) {
				var prop = propertyRows[i];
				if(idx < props.Count){
					var info = props[idx];
					var type = info.PartType;
					var upLevel = GamePartData.GetPartLevel(t);
					prop.propertyRowRoot.gameObject.SetActive(true);
					prop.nameMesh.text = TextPresets.Get(TextPresets.PartPropertiesName[type]);
					prop.upgradeBar.SetCurrentUpgradeValue = info.GetValueWithLevel(upLevel);
					// The bar's ceiling is the base value plus the per-level increment times the
					// max level. For example, base 10, increment 2 and max 5 give 20.
					prop.upgradeBar.SetUpgradeLimit = info.GetValueWithLevel(0) + info.UpgradeValue*maxUpLvl;
					prop.valueMesh.text = Mathf.CeilToInt(info.GetValueWithLevel(upLevel)).ToString();
					prop.upgradeMesh.text = string.Empty;
					// The next-upgrade delta is rounded up, with "+" added when positive. A delta
					// of 0 shows no text but is still passed to the bar.
					if(GamePartData.GetPartLevel(typeForUpgrade) < maxUpLvl && CoreDataShop.AllParts[t].CountOfUpgrades != 0){
						int upVal = Mathf.CeilToInt(info.UpgradeValue);
						if(upVal > 0){
							prop.upgradeMesh.text = "+" + (upVal);
						}
						if(upVal < 0){
							prop.upgradeMesh.text = (upVal).ToString();
						}
						prop.upgradeBar.SetNextUpgradeBonus = upVal;
					}
					idx++;
				}
				else{
					prop.propertyRowRoot.gameObject.SetActive(false);
				}
			}
			updateCost();
		}

		private void updateCost(){
			var t = (CoreDataShop.PartType)typeForUpgrade;
			saleSprite.gameObject.SetActive(false);
			if(GamePartData.GetPartLevel(typeForUpgrade) < GamePartData.GetPartMaxLvlUpdate(t) && CoreDataShop.AllParts[t].CountOfUpgrades != 0){
				cost = GamePartData.CostOfUpgrade(typeForUpgrade);
				if(GameEventsData.SomeGameEventIsActive){
					GameEvent gameEvent = GameEventsData.ActiveGameEvent;
					if(gameEvent.CurrentEventTarget == GameEvent.EventTarget.Upgrade && gameEvent.CurrentEventType == GameEvent.EventType.Discount25){
						// The 25% discount is truncated to an int before subtracting. For example,
						// 150 becomes 150 - 37 = 113.
						cost.Money -= (int)(cost.Money * 0.25f);
						saleSprite.gameObject.SetActive(true);
					}
				}
				costMesh.text = TextFormatter.FormatCurrency(cost);
				costMesh.Commit();
				btnUpgradeGo.gameObject.SetActive(true);

				textMesh.gameObject.SetActive(false);
			}
			else{
				textMesh.gameObject.SetActive(true);
				textMesh.text = TextPresets.Get(TextPresets.MAX_LEVEL);
				textMesh.Commit();
				btnUpgradeGo.gameObject.SetActive(false);
			}
		}

		void btnUpgradeClick(){
			// The level is checked again at click time. The price used is the one cached by the
			// last updateCost.
			if(GamePartData.GetPartLevel(typeForUpgrade) < GamePartData.GetPartMaxLvlUpdate(typeForUpgrade)){
				CurrencyManager.TryBuy(cost, CurrencyManager.REASON_OF_CHANGE.upgrade_part, null, buyUpgrade);
			}
		}
		void buyUpgrade(object sender = null){
			GamePartData.UpgradePart((CoreDataShop.PartType)typeForUpgrade);
			updateData();
			CoreDataSaver.SaveProperty(typeForUpgrade);
			
			//АНАЛИТИКА
			if(RC.SDK.Analytics.Instance != null){
				RC.SDK.Analytics.Instance.LogEventBuyUpgradeItem(typeForUpgrade, GamePartData.GetPartLevel(typeForUpgrade));
			}
		}
	}
}
