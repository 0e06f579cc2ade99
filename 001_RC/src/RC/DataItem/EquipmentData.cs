/*
 * Editor-authored asset describing one piece of equipment. It holds the item's serialized
 * identity, style, pack type, price, shop placement, event tie-in, localization keys, linked
 * splash window and part map, each exposed through a plain get/set property.
 * GetExperienceByEquipment is the only computed member: it turns the price into experience,
 * weighting crystal prices far more heavily than coins.
 */
using RC.Currency;
using UnityEngine;

namespace RC.DataItem
{
    public class EquipmentData : ScriptableObject
    {
        [SerializeField]
        private int _id;
        [SerializeField]
        private string _name;
        [SerializeField]
        private string _style;
        [SerializeField]
        private CoreDataShop.EquipmentPackType _packType;
        [SerializeField]
        private CurrencyItem _currencyPrice;
        [SerializeField]
        private int _inVersion;
        [SerializeField]
        private float _massLimit;
        [SerializeField]
        private bool _isViewed;
        [SerializeField]
        private CoreDataShop.GameSpecialEvents _equipmentOfEvent;
        [SerializeField]
        private float _inShopPosition;
        #region SERIALIZED FIELDS

        /// <summary>
        /// Both localization keys default to empty strings, so an unset asset has no text key
        /// rather than null.
        /// </summary>
        [SerializeField]
        private string _localizationCodeName = string.Empty;
        [SerializeField]
        private string _localizationCodeAnnotation = string.Empty;
        /// <summary>
        /// Defaults to SplashNames.Null when no linked window is chosen.
        /// </summary>
        [SerializeField]
        private SplashController.SplashNames _subWin = SplashController.SplashNames.Null;
        /// <summary>
        /// Fraction of the price converted to experience; 0.05 turns a 200 coin price into 10
        /// experience.
        /// </summary>
        [SerializeField]
        private float _coinsXpCoef = 0.05f;

        /// <summary>
        /// Public serialized map edited directly in the inspector; no property wraps it.
        /// </summary>
        [SerializeField]
        public SerDictEquptypeInt Parts = new SerDictEquptypeInt();

        #endregion

        //---------------------------------------------------

        private static readonly int CRYSTALL_XP_COEFF = 125;
        //---------------------------------------------------


        public EquipmentData()
        {

        }

        //---------------------------------------------------

        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }

        public CoreDataShop.EquipmentPackType PackType
        {
            get
            {
                return _packType;
            }
            set
            {
                _packType = value;
            }
        }

        public CurrencyItem CurrencyPrice
        {
            get
            {
                return _currencyPrice;
            }
            set
            {
                _currencyPrice = value;
            }
        }

        public string LocalizationCodeName
        {
            get
            {
                return _localizationCodeName;
            }
            set
            {
                _localizationCodeName = value;
            }
        }

        public string LocalizationCodeAnnotation
        {
            get
            {
                return _localizationCodeAnnotation;
            }
            set
            {
                _localizationCodeAnnotation = value;
            }
        }

        public int InVersion
        {
            get
            {
                return _inVersion;
            }
            set
            {
                _inVersion = value;
            }
        }

        public SplashController.SplashNames SubWin
        {
            get
            {
                return _subWin;
            }
            set
            {
                _subWin = value;
            }
        }

        public float MassLimit
        {
            get
            {
                return _massLimit;
            }
            set
            {
                _massLimit = value;
            }
        }

        public bool IsViewed
        {
            get
            {
                return _isViewed;
            }
            set
            {
                _isViewed = value;
            }
        }

        public CoreDataShop.GameSpecialEvents EquipmentOfEvent
        {
            get
            {
                return _equipmentOfEvent;
            }
            set
            {
                _equipmentOfEvent = value;
            }
        }

        /// <summary>
        /// Changing this at runtime changes the experience that GetExperienceByEquipment returns
        /// for this asset.
        /// </summary>
        public float CoinsXpCoef
        {
            get
            {
                return _coinsXpCoef;
            }
            set
            {
                _coinsXpCoef = value;
            }
        }

        public float InShopPosition
        {
            get
            {
                return _inShopPosition;
            }
            set
            {
                _inShopPosition = value;
            }
        }

        /// <summary>
        /// Multiplies the price by CoinsXpCoef, scales crystal prices by CRYSTALL_XP_COEFF, and
        /// truncates toward zero. With the default coefficient, 30 coins give 1.5, truncated to 1.
        /// Four crystals give 4 × 0.05 × 125 = 25. Any currency other than crystals gets no extra
        /// multiplier.
        /// </summary>
        public ExperienceItem GetExperienceByEquipment()
        {
            // CurrencyPrice must be assigned before calling; a null price throws here.
            float xpFormYellow = CurrencyPrice.Money * CoinsXpCoef;

            if (CurrencyPrice.CurrencyType == CurrencyType.CRYSTALS)
            {
                xpFormYellow *= CRYSTALL_XP_COEFF;
            }
            return new ExperienceItem((int)xpFormYellow);
        }
    }
}
