using System;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Base of every popup. SplashController owns the stack of open popups: OpenSplash pushes this
    /// popup on it and CloseSplash takes it off; the controller shows and hides the popup through
    /// the service methods.
    /// </summary>
    public abstract class SplashBase : MonoBehaviour
    {
        /// <summary>
        /// Set by SplashController when the popup is registered.
        /// </summary>
        public SplashController.SplashNames splashName;

        /// <summary>
        /// When set, opening this popup hides every popup already open, and closing it shows the
        /// one underneath again.
        /// </summary>
        public bool hidePrevious;

        public bool canBeClosedByBackButton = true;

        /// <summary>
        /// Called after the popup has closed through CloseSplash.
        /// </summary>
        public Action OnClose;

        /// <summary>
        /// Collider that blocks the view behind the popup.
        /// </summary>
        [SerializeField]
        protected BoxCollider menuCollider;

        [SerializeField]
        protected tk2dSlicedSprite fadeSlicedSprite;

        /// <summary>
        /// Item whose click closes the popup (menuUIItemClick); the one on menuCollider when not set.
        /// </summary>
        [SerializeField]
        protected tk2dUIItem menuUIItem;

        /// <summary>
        /// Opening and closing effects of the content.
        /// </summary>
        [SerializeField]
        protected DOEOpeningClosing tweenManager;

        protected virtual void Awake()
        {
            if (menuUIItem == null && menuCollider != null)
            {
                menuUIItem = menuCollider.GetComponent<tk2dUIItem>();
            }
            if (menuUIItem != null)
            {
                menuUIItem.OnClick += menuUIItemClick;
            }
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
            if (menuUIItem != null)
            {
                menuUIItem.OnClick -= menuUIItemClick;
            }
        }

        public virtual void OpenSplash()
        {
            if (SplashController.Instance != null)
            {
                SplashController.Instance.RegisterOpenedSplash(this);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        public virtual void CloseSplash()
        {
            if (SplashController.Instance != null)
            {
                SplashController.Instance.CloseSplash(splashName);
            }
            if (gameObject.activeSelf)
            {
                // Not in the controller's stack (or no controller): hidden directly.
                hide_thisIsServiceMethod();
            }
            if (OnClose != null)
            {
                OnClose();
            }
        }

        /// <summary>
        /// Android back button on the top popup. Acts as a click on the menu item.
        /// </summary>
        public virtual bool AndroindBackButtonPress()
        {
            menuUIItemClick();
            return true;
        }

        /// <summary>
        /// Shows the popup; only SplashController calls it.
        /// </summary>
        public void show_thisIsServiceMethod()
        {
            gameObject.SetActive(true);
            if (tweenManager != null)
            {
                tweenManager.Open();
            }
        }

        /// <summary>
        /// Hides the popup; only SplashController calls it.
        /// </summary>
        public void hide_thisIsServiceMethod()
        {
            gameObject.SetActive(false);
        }

        protected virtual void menuUIItemClick()
        {
            CloseSplash();
        }

        /// <summary>
        /// Sizes the blocking collider and the fade to twice the screen, so they cover the whole
        /// view at any zoom.
        /// </summary>
        protected void resizeBgFade()
        {
            if (menuCollider != null)
            {
                menuCollider.size = new Vector3(CameraConfig.ScreenWidth * 2.0f / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter),
                                                CameraConfig.ScreenHeight * 2.0f / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter), 0.1f);
            }
            if (fadeSlicedSprite != null)
            {
                fadeSlicedSprite.dimensions = new Vector2(CameraConfig.ScreenWidth * 2.0f / CameraConfig.CameraZoomFactor,
                                                          CameraConfig.ScreenHeight * 2.0f / CameraConfig.CameraZoomFactor);
            }
        }
    }
}
