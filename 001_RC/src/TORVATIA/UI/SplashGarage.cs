/*
 * Splash that closes itself through the base CloseSplash when its close button is clicked; the
 * handler is added in OnEnable and removed in OnDisable, so repeated openings keep a single
 * subscription, and Update is overridden with an empty body.
 */
using RC.DataItem;
using UnityEngine;
namespace RC.UI
{
    public class SplashGarage : SplashBase
    {
        [SerializeField]
        private SimpleBtn closeButton;
        protected override void OnEnable()
        {
            closeButton.OnButtonClick += onCloseButtonClick;
        }

        protected override void Update()
        {
        }

        protected override void OnDisable()
        {
            closeButton.OnButtonClick -= onCloseButtonClick;
        }

        public void SetContent(SpecialEventItem specialEvent)
        {
           
        }
        public void SetContent(GameEvent gameEvent)
        {
        }

        private void onCloseButtonClick(object sender)
        {
            CloseSplash();
        }
    }
}
