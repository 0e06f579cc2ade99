/*
 * A developer keypad that edits game resources. Digit buttons build a non-negative decimal number,
 * delete drops its last digit, and next cycles the selected resource among six kinds: coins,
 * crystals, experience, level, spins and attempts. Plus and minus add or subtract the number from
 * the selected resource, and set assigns it, each through its manager or CoreData. The number is
 * not cleared after it is applied, so the same amount can be applied again. Every change ends in
 * updateText, which shows the number followed by the resource's suffix.
 */
using UnityEngine;
using System;
namespace RC.UI
{
    [Serializable]
    class Setter
    {
        #region Inspector Values

        /// <summary>
        /// The six indices below select the switch cases in addVal and btn_set_Action and also the
        /// entry in _typeToText. Adding a kind means updating the count, the array and both
        /// switches in the same order.
        /// </summary>
        const int NUMBER_OF_TYPS = 6;
        const int COINS = 0;
        const int CRYSTALS = 1;
        const int XP = 2;
        const int LVL = 3;
        const int SPIN = 4;
        const int ATTEMPTS = 5;

        /// <summary>
        /// Suffix shown after the number, indexed by _type.
        /// </summary>
        static readonly string[] _typeToText = new string[] { "‰", "Œ", "XP", "LVL", "¾", "Attempts" };
        [SerializeField]
        tk2dTextMesh valueText;
        [SerializeField]
        SimpleBtn btn_0;
        [SerializeField]
        SimpleBtn btn_1;
        [SerializeField]
        SimpleBtn btn_2;
        [SerializeField]
        SimpleBtn btn_3;
        [SerializeField]
        SimpleBtn btn_4;
        [SerializeField]
        SimpleBtn btn_5;
        [SerializeField]
        SimpleBtn btn_6;
        [SerializeField]
        SimpleBtn btn_7;
        [SerializeField]
        SimpleBtn btn_8;
        [SerializeField]
        SimpleBtn btn_9;

        [SerializeField]
        SimpleBtn btn_del;
        [SerializeField]
        SimpleBtn btn_minus;
        [SerializeField]
        SimpleBtn btn_set;
        [SerializeField]
        SimpleBtn btn_plus;
        [SerializeField]
        SimpleBtn btn_next;

        /// <summary>
        /// Changed only by appending digits and dividing by ten, so it starts at 0 and never goes
        /// below it.
        /// </summary>
        private int _value = 0;
        /// <summary>
        /// The modulo in btn_next_Action keeps this within 0..NUMBER_OF_TYPS-1, so the array lookup
        /// stays in range and the default branches are not reached.
        /// </summary>
        private int _type = 0;
        #endregion

        public void OnEnable()
        {
            btn_0.OnButtonClick += btn_0_Action;
            btn_1.OnButtonClick += btn_1_Action;
            btn_2.OnButtonClick += btn_2_Action;
            btn_3.OnButtonClick += btn_3_Action;
            btn_4.OnButtonClick += btn_4_Action;
            btn_5.OnButtonClick += btn_5_Action;
            btn_6.OnButtonClick += btn_6_Action;
            btn_7.OnButtonClick += btn_7_Action;
            btn_8.OnButtonClick += btn_8_Action;
            btn_9.OnButtonClick += btn_9_Action;
            btn_del.OnButtonClick += btn_del_Action;
            btn_minus.OnButtonClick += btn_minus_Action;

            btn_set.OnButtonClick += btn_set_Action;
            btn_plus.OnButtonClick += btn_plus_Action;
            btn_next.OnButtonClick += btn_next_Action;
            // Shows the current number and suffix as soon as the panel is enabled, before any
            // button press.
            updateText();
        }

        public void OnDisable()
        {
            btn_0.OnButtonClick -= btn_0_Action;
            btn_1.OnButtonClick -= btn_1_Action;
            btn_2.OnButtonClick -= btn_2_Action;
            btn_3.OnButtonClick -= btn_3_Action;
            btn_4.OnButtonClick -= btn_4_Action;
            btn_5.OnButtonClick -= btn_5_Action;
            btn_6.OnButtonClick -= btn_6_Action;
            btn_7.OnButtonClick -= btn_7_Action;
            btn_8.OnButtonClick -= btn_8_Action;
            btn_9.OnButtonClick -= btn_9_Action;
            btn_del.OnButtonClick -= btn_del_Action;
            btn_minus.OnButtonClick -= btn_minus_Action;

            btn_set.OnButtonClick -= btn_set_Action;
            btn_plus.OnButtonClick -= btn_plus_Action;
            btn_next.OnButtonClick -= btn_next_Action;
        }

        void addNum(int num)
        {
            // Appends a digit on the right: 12 followed by 3 gives 12 * 10 + 3 = 123.
            _value = _value * 10 + num;
            updateText();
        }
        /// <summary>
        /// val is signed, and minus passes the negated number, so one switch handles both
        /// directions.
        /// </summary>
        void addVal(int val)
        {
            switch (_type)
            {
                case COINS://coins
                    RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.COINS).AddMoney(val);
                    break;
                case CRYSTALS://cristals
                    RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.CRYSTALS).AddMoney(val);
                    break;
                case XP://xp
                    ExperienceManager.AddExperience(new ExperienceItem(val), ExperienceManager.REASON_OF_CHANGE.dev.ToString());
                    break;
                case LVL://lvl
                    // Level is changed by adding to it directly, rather than through an experience
                    // item as XP is.
                    ExperienceManager.Level += val;
                    break;
                case SPIN://spin
                    CoreData.SpinsAvailable += val;
                    break;
                case ATTEMPTS://attempts
                    CoreData.GameModes.Moon.ChallengeData.Attempts += val;
                    break;
                default:
                    break;
            }
            updateText();
        }

        void updateText()
        {
            // Example: value 250 with type XP shows "250XP".
            valueText.text = _value.ToString() + _typeToText[_type];
        }

        #region Action
        void btn_0_Action(object obj = null)
        {
            addNum(0);
        }
        void btn_1_Action(object obj = null)
        {
            addNum(1);
        }
        void btn_2_Action(object obj = null)
        {
            addNum(2);
        }
        void btn_3_Action(object obj = null)
        {
            addNum(3);
        }
        void btn_4_Action(object obj = null)
        {
            addNum(4);
        }
        void btn_5_Action(object obj = null)
        {
            addNum(5);
        }
        void btn_6_Action(object obj = null)
        {
            addNum(6);
        }
        void btn_7_Action(object obj = null)
        {
            addNum(7);
        }
        void btn_8_Action(object obj = null)
        {
            addNum(8);
        }
        void btn_9_Action(object obj = null)
        {
            addNum(9);
        }
        void btn_plus_Action(object obj = null)
        {
            // The number is added as it is and is kept afterwards.
            addVal(_value);
        }
        void btn_minus_Action(object obj = null)
        {
            addVal(-_value);
        }
        void btn_set_Action(object obj = null)
        {
            switch (_type)
            {
                case COINS://coins
                    // Set replaces the balance or amount with the typed number instead of adding
                    // to it.
                    RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.COINS).SetBalance(_value);
                    break;
                case CRYSTALS://cristals
                    RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.CRYSTALS).SetBalance(_value);
                    break;
                case XP://xp
                    ExperienceManager.SetExperience(new ExperienceItem(_value));
                    break;
                case LVL://lvl
                    ExperienceManager.Level = _value;
                    break;
                case SPIN://spin
                    CoreData.SpinsAvailable = _value;
                    break;
                case ATTEMPTS://attempts
                    CoreData.GameModes.Moon.ChallengeData.Attempts = _value;
                    break;
                default:
                    break;
            }
            updateText();
        }
        void btn_next_Action(object obj = null)
        {
            // Wraps from ATTEMPTS (5) back to COINS (0).
            _type = (_type + 1) % NUMBER_OF_TYPS;
            updateText();
        }
        void btn_del_Action(object obj = null)
        {
            // Integer division drops the last digit: 123 becomes 12, and 0 stays 0.
            _value /= 10;
            updateText();
        }
        #endregion

      
    }
}
