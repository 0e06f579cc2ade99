/*
 * A help splash with three buttons. Two of them close it and then open a Helpshift view, either
 * the FAQ or a support conversation, and the third only closes it. Handlers are attached on enable
 * and removed on disable, and Awake hides the splash.
 */
using UnityEngine;
using RC.SDK;

namespace RC.UI
{
    public class SplashHelp : SplashBase
    {
    
        // members
        #region Inspector Value
        [SerializeField]
        private SimpleBtn btnFaq;
        [SerializeField]
        private SimpleBtn btnHelpshift;
        [SerializeField]
        private SimpleBtn btnClose;
        #endregion

        #region Unity Message
        protected override void Awake()
        {
            base.Awake();
            this.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            btnFaq.OnButtonClick += onFaqBtnClick;
            btnHelpshift.OnButtonClick += onBtnHelpshiftClick;
            btnClose.OnButtonClick += tnCloseClick;
        }
        protected override void OnDisable()
        {
            btnFaq.OnButtonClick -= onFaqBtnClick;
            btnHelpshift.OnButtonClick -= onBtnHelpshiftClick;
            btnClose.OnButtonClick -= tnCloseClick;
        }
        #endregion

        private void onFaqBtnClick(object sender)
        {
            // The splash is closed first, before the Helpshift FAQ is opened.
            CloseSplash();
            HelpshiftSDK.ShowFAQ();
        }

        private void onBtnHelpshiftClick(object sender)
        {   
            CloseSplash();
            HelpshiftSDK.ShowConversation();
        }

        private void tnCloseClick(object sender)
        {
            CloseSplash();
        }
    }
}
