using System;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Button on a tk2dUIItem: the item's down, up and click reach onBtnDown, onBtnUp and
    /// onBtnClick. Down and up are passed on to OnButtonDown and OnButtonUp; a subclass decides
    /// when a click is sent with sendOnButtonClickEvent.
    /// </summary>
    public class BaseButton : MonoBehaviour, IUIElement
    {
        /// <summary>
        /// Item whose events drive the button; the one on this object when not set.
        /// </summary>
        [SerializeField]
        protected tk2dUIItem uiItem;

        /// <summary>
        /// Sound played when the button sends its click.
        /// </summary>
        public AudioManager.ClipNameID clickType = AudioManager.ClipNameID.Click_base;

        public event Action<object> OnButtonClick;
        public event Action<object> OnButtonDown;
        public event Action<object> OnButtonUp;

        /// <summary>
        /// Space kept around the button.
        /// </summary>
        public virtual float Border
        {
            get { return 0f; }
        }

        /// <summary>
        /// Width of the button's collider, scaled.
        /// </summary>
        public virtual float Width
        {
            get
            {
                BoxCollider box = GetComponent<BoxCollider>();
                return box != null ? box.size.x * transform.localScale.x : 0f;
            }
        }

        public virtual float Height
        {
            get
            {
                BoxCollider box = GetComponent<BoxCollider>();
                return box != null ? box.size.y * transform.localScale.y : 0f;
            }
        }

        protected virtual void Awake()
        {
            if (uiItem == null)
            {
                uiItem = GetComponent<tk2dUIItem>();
            }
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// The item's events are followed only while the button is enabled, so a disabled button
        /// does not react.
        /// </summary>
        private void OnEnable()
        {
            if (uiItem != null)
            {
                uiItem.OnDown += itemDown;
                uiItem.OnUp += itemUp;
                uiItem.OnClick += itemClick;
            }
        }

        private void OnDisable()
        {
            if (uiItem != null)
            {
                uiItem.OnDown -= itemDown;
                uiItem.OnUp -= itemUp;
                uiItem.OnClick -= itemClick;
            }
        }

        protected virtual void onBtnDown(tk2dUIItem item)
        {
            if (OnButtonDown != null)
            {
                OnButtonDown(this);
            }
        }

        protected virtual void onBtnUp(tk2dUIItem item)
        {
            if (OnButtonUp != null)
            {
                OnButtonUp(this);
            }
        }

        protected virtual void onBtnClick(tk2dUIItem item)
        {
        }

        /// <summary>
        /// Plays the click sound and raises OnButtonClick with the given sender.
        /// </summary>
        protected void sendOnButtonClickEvent(object sender)
        {
            AudioManager.PlayFx(clickType);
            if (OnButtonClick != null)
            {
                OnButtonClick(sender);
            }
        }

        /// <summary>
        /// Drops every handler of the button's events.
        /// </summary>
        public void UnsubscribeAll()
        {
            OnButtonClick = null;
            OnButtonDown = null;
            OnButtonUp = null;
        }

        private void itemDown()
        {
            onBtnDown(uiItem);
        }

        private void itemUp()
        {
            onBtnUp(uiItem);
        }

        private void itemClick()
        {
            onBtnClick(uiItem);
        }
    }
}
