/*
 * An information splash whose single OK button closes it; the handler is attached while enabled
 * and removed when disabled.
 */
using UnityEngine;
using RC.SDK;

namespace RC.UI {
    public class SplashHelpshiftInfo : SplashBase
    {
        #region Inspector Values
        [SerializeField]
        SimpleBtn btnOK;
        #endregion
        #region Unity Message


        protected override void OnEnable()
        {
            btnOK.OnButtonClick += clickOkBtnAction;
        }

        protected override void OnDisable()
        {
            btnOK.OnButtonClick -= clickOkBtnAction;
        }
        #endregion
        private void clickOkBtnAction(object sender)
        {
            CloseSplash();
        }
    }
}
