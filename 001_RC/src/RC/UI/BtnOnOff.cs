/*
 * Two-state toggle button. Each click flips stateOn, which shows btnFirstSprite when on and
 * btnSecondSprite when off, invokes OnStateChanged with the new value, and then sends the click
 * event.
 */
using System;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Кнопка on/off
    /// </summary>
    public class BtnOnOff: TooltipBtn
    {
        private bool stateOnCache = true;

        /// <summary>
        /// The empty default lets Invoke run without a null check. Adding with += keeps it, while
        /// assigning with = replaces it.
        /// </summary>
        public Action<bool> OnStateChanged = (bool state)=>{};

        public bool stateOn
        {
            get
            {
                return stateOnCache;
            }

            set
            {
                // The setter notifies listeners even when the value is unchanged.
                stateOnCache = value;
                setSpriteState();
                
                OnStateChanged.Invoke(value);
            }
        }

        protected override void Start()
        {
            base.Start();
            // Applies the initial state, true by default, to the sprites without invoking
            // OnStateChanged.
            setSpriteState();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void onBtnClick(tk2dUIItem item)
        {
            stateOn = !stateOn;
            sendOnButtonClickEvent(gameObject);
        }
        
        private void setSpriteState()
        {
            btnFirstSprite.gameObject.SetActive(stateOn);
            btnSecondSprite.gameObject.SetActive(!stateOn);
        }
    }
}
