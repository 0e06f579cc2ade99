using System;
using UnityEngine;

namespace RC2
{
    /// <summary>
    /// Money bar of the menu: a click on its item raises OnClick; the plus icon shows that money
    /// can be bought from it.
    /// </summary>
    public class MoneyBar : MonoBehaviour
    {
        [SerializeField]
        private tk2dUIItem uiItem;

        [SerializeField]
        private GameObject plusIcon;

        public Action OnClick;

        private void OnEnable()
        {
            if (uiItem != null)
            {
                uiItem.OnClick += itemClick;
            }
        }

        private void OnDisable()
        {
            if (uiItem != null)
            {
                uiItem.OnClick -= itemClick;
            }
        }

        public void enablePlusIcon()
        {
            if (plusIcon != null)
            {
                plusIcon.SetActive(true);
            }
        }

        public void disablePlusIcon()
        {
            if (plusIcon != null)
            {
                plusIcon.SetActive(false);
            }
        }

        private void itemClick()
        {
            if (OnClick != null)
            {
                OnClick();
            }
        }
    }
}
