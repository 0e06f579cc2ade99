using System.Collections.Generic;
using RC.Currency;
using UnityEngine;

namespace RC.DataItem
{
    /// <summary>
    /// Editor-authored asset for one part of the shop (Resources/DataStorage/Parts), the sibling
    /// of EquipmentData. Prices, shop position, event and properties are replaced by the remote
    /// config (CoreDataConfigLoader.applyPartsConfig).
    /// </summary>
    public class PartData : ScriptableObject
    {
        public CoreDataShop.PartType PartType;
        public CoreDataShop.PartCategory Category;
        /// <summary>How many copies of the part can be owned.</summary>
        public int CountOfParts;
        /// <summary>Sprite id of the part's icon in the menus.</summary>
        public int IconForMenuID;
        public int InVersion;
        public bool IsViewed;
        public float InShopPosition;
        public CoreDataShop.GameSpecialEvents PartOfEvent;
        public SplashController.SplashNames SubWin = SplashController.SplashNames.Null;

        public string LocalizationCodeName = string.Empty;
        public string LocalizationCodeAnnotation = string.Empty;
        public string LocalizationCodeFullAnnotation = string.Empty;

        /// <summary>Price of the n-th copy (index = copies already owned).</summary>
        public List<CurrencyItem> CurrencyPrices = new List<CurrencyItem>();
        /// <summary>Price of the n-th upgrade (index = upgrade level already reached).</summary>
        public List<CurrencyItem> UpgradeCurrencyPrices = new List<CurrencyItem>();
        public List<PartPropertyInfo> AllPartsPropertiesInfo = new List<PartPropertyInfo>();

        /// <summary>
        /// Coins spent times this gives XP, as for equipment: 1000 coins at 0.05 give 50 XP.
        /// </summary>
        public float CoinsXpCoef = 0.05f;

        private static readonly int CRYSTALL_XP_COEFF = 125;

        /// <summary>Number of upgrades the part has: one price per upgrade, 0 when it cannot be upgraded.</summary>
        public int CountOfUpgrades
        {
            get
            {
                return UpgradeCurrencyPrices == null ? 0 : UpgradeCurrencyPrices.Count;
            }
        }

        /// <summary>XP for buying the copy with this index (its price times the XP coefficient).</summary>
        public int GetExperienceByAddPart( int partIndex )
        {
            return getExperienceByPrice( CurrencyPrices, partIndex );
        }

        /// <summary>XP for the upgrade with this index (its price times the XP coefficient).</summary>
        public int GetExperienceByUpgradePart( int upgradeIndex )
        {
            return getExperienceByPrice( UpgradeCurrencyPrices, upgradeIndex );
        }

        private int getExperienceByPrice( List<CurrencyItem> prices, int index )
        {
            if ( prices == null || prices.Count == 0 || index < 0 )
                return 0;

            // Copies or levels beyond the list are priced like the last entry, as in
            // CoreDataShop.GetCurrencyPriceOfPart.
            CurrencyItem price = prices[ Mathf.Min( index, prices.Count - 1 ) ];
            if ( price == null || price.Money <= 0 )
                return 0;

            float xp = price.Money * CoinsXpCoef;
            if ( price.CurrencyType == CurrencyType.CRYSTALS )
            {
                xp *= CRYSTALL_XP_COEFF;
            }
            return (int)xp;
        }
    }
}
