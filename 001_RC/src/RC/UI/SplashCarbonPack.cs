/*
 * Popup that sells a carbon pack in two forms. One includes an upgrade and its product is chosen
 * by the IapCarbonpackOptions setting; the other is the basic CARBONPACK1. Enabling the popup
 * subscribes the three buttons and writes both prices. A buy click hides both buy buttons and
 * starts the purchase, and the store callback event shows them again. The store subscription lasts
 * from Start to OnDestroy, so it stays active while the popup is hidden.
 */
using RC.DataItem.Purchase;
using RC.SDK;
using UnityEngine;

namespace RC.UI
{
	public class SplashCarbonPack : SplashBase
	{
		[SerializeField]
		private SimpleBtn btnClose;

		[SerializeField]
		private SimpleBtn buyButtonWithUpgrade;

		[SerializeField]
		private SimpleBtn buyButtonWithoutUpgrade;

		[SerializeField]
		private ShadowTextMesh priceWithUpgradeTextMesh;

		[SerializeField]
		private ShadowTextMesh priceWithoutUpgradeTextMesh;

		protected override void OnDestroy()
		{
			base.OnDestroy();
			NativeSDK.StoreSendCallbackEvent -= unlockButtons;
		}

		protected override void Start()
		{
			base.Start();
			NativeSDK.StoreSendCallbackEvent += unlockButtons;
		}

		protected override void OnEnable()
		{
			btnClose.OnButtonClick += btnCloseClick;
			buyButtonWithUpgrade.OnButtonClick += getPackWithUpgradeBtnClick;
			buyButtonWithoutUpgrade.OnButtonClick += getPackWithoutUpgradeBtnClick;
			priceUpdate();
		}

		protected override void OnDisable()
		{
			btnClose.OnButtonClick -= btnCloseClick;
			buyButtonWithUpgrade.OnButtonClick -= getPackWithUpgradeBtnClick;
			buyButtonWithoutUpgrade.OnButtonClick -= getPackWithoutUpgradeBtnClick;
		}

		private void btnCloseClick(object sender)
		{
			CloseSplash();
		}

		private void getPackWithUpgradeBtnClick(object sender)
		{
			// Hiding both buttons blocks a second purchase until the store answers.
			lockButtons();
			// Options 1, 2 and 3 map to CARBONPACK2, CARBONPACK3 and CARBONPACK4. Any other value,
			// such as 0, falls back to CARBONPACK2. priceUpdate uses the same mapping, so the
			// price shown matches the product bought.
			switch (CoreDataShop.IapCarbonpackOptions)
			{
			case 1:
				CoreDataShop.Purchases[CoreDataShop.PurchaseType.CARBONPACK2].PurchaseAction();
				break;
			case 2:
				CoreDataShop.Purchases[CoreDataShop.PurchaseType.CARBONPACK3].PurchaseAction();
				break;
			case 3:
				CoreDataShop.Purchases[CoreDataShop.PurchaseType.CARBONPACK4].PurchaseAction();
				break;
			default:
				CoreDataShop.Purchases[CoreDataShop.PurchaseType.CARBONPACK2].PurchaseAction();
				break;
			}
		}

		private void getPackWithoutUpgradeBtnClick(object sender)
		{
			lockButtons();
			CoreDataShop.Purchases[CoreDataShop.PurchaseType.CARBONPACK1].PurchaseAction();
		}

		private void lockButtons()
		{
			buyButtonWithUpgrade.gameObject.SetActive(false);
			buyButtonWithoutUpgrade.gameObject.SetActive(false);
		}

		private void unlockButtons()
		{
			buyButtonWithUpgrade.gameObject.SetActive(true);
			buyButtonWithoutUpgrade.gameObject.SetActive(true);
		}

		private void priceUpdate()
		{
			// Every branch of the switch below overwrites this starting value.
			string text = PackPurchaseInfo.GetPrice(CoreDataShop.PurchaseType.CARBONPACK2);
			switch (CoreDataShop.IapCarbonpackOptions)
			{
			case 1:
				text = PackPurchaseInfo.GetPrice(CoreDataShop.PurchaseType.CARBONPACK2);
				break;
			case 2:
				text = PackPurchaseInfo.GetPrice(CoreDataShop.PurchaseType.CARBONPACK3);
				break;
			case 3:
				text = PackPurchaseInfo.GetPrice(CoreDataShop.PurchaseType.CARBONPACK4);
				break;
			default:
				text = PackPurchaseInfo.GetPrice(CoreDataShop.PurchaseType.CARBONPACK2);
				break;
			}
			priceWithUpgradeTextMesh.setText(text);
			// The basic button always shows the CARBONPACK1 price, which matches the product
			// bought in getPackWithoutUpgradeBtnClick.
			priceWithoutUpgradeTextMesh.setText(PackPurchaseInfo.GetPrice(CoreDataShop.PurchaseType.CARBONPACK1));
		}
	}
}
