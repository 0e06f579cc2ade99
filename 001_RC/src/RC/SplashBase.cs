using System;
using System.Collections;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Base of every popup. SplashController owns the stack of open popups: OpenSplash pushes this
    /// popup on it and CloseSplash takes it off; the controller shows, hides and closes the popup
    /// through the service methods.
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
        /// Called once the popup has closed, whichever way, and its closing effect has ended.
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

        /// <summary>
        /// Runs on the controller from a close until the popup is hidden.
        /// </summary>
        private Coroutine closing;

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
            if (gameObject.activeSelf && closing == null)
            {
                // Not in the controller's stack (or no controller): closed directly.
                close_thisIsServiceMethod();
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
            if (closing != null)
            {
                // Opened again while closing: it stays open.
                SplashController.Instance.StopCoroutine(closing);
                closing = null;
            }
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

        /// <summary>
        /// Closes the popup; only SplashController and CloseSplash call it. The closing effect plays
        /// and the popup hides when it ends (at once without one); OnClose follows, a frame later at
        /// the soonest, so it also comes after the closing code of an override. Without an active
        /// controller to wait on, the popup hides and OnClose is raised at once.
        /// </summary>
        public void close_thisIsServiceMethod()
        {
            SplashController host = SplashController.Instance;
            if (host == null || !host.isActiveAndEnabled)
            {
                closed();
                return;
            }
            if (tweenManager != null && gameObject.activeInHierarchy)
            {
                tweenManager.Close();
            }
            if (tweenManager == null || !tweenManager.IsClosing)
            {
                hide_thisIsServiceMethod();
            }
            closing = host.StartCoroutine(closeWhenEffectEnds());
        }

        private IEnumerator closeWhenEffectEnds()
        {
            do
            {
                yield return null;
            }
            while (tweenManager != null && tweenManager.IsClosing);
            closing = null;
            closed();
        }

        private void closed()
        {
            hide_thisIsServiceMethod();
            if (OnClose != null)
            {
                OnClose();
            }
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
