/*
 * Shows a reusable message box with any mix of Yes, No and Ok buttons and runs a caller-supplied
 * callback after the box closes on a button press. Awake fills two lookup tables from button type
 * to button and to button text mesh, then hides the box. The detailed ShowMessageBox overload uses
 * those tables to choose the visible buttons from a bit mask and to set their labels. Every
 * overload then sets the message and calls OpenSplash. Each button handler closes the box and then
 * calls its matching Action field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RC.UI
{
    public class YesNoMessageBox : BaseWindow
    {
        /// <summary>
        /// Values are bit flags: Yes is 1, No is 2 and Ok is 4, and YesNo equals Yes plus No (3).
        /// </summary>
        public enum ButtonType
        {
            Yes = 1,
            No = 2,
            YesNo = 3,
            Ok = 4
        }

        [SerializeField]
        private SimpleBtn btnOk;
        [SerializeField]
        private SimpleBtn btnYes;
        [SerializeField]
        private SimpleBtn btnNo;

        [SerializeField]
        private tk2dTextMesh headerText;

        [SerializeField]
        private tk2dTextMesh messageText;
        [SerializeField]
        private tk2dTextMesh btnYesText;
        [SerializeField]
        private tk2dTextMesh btnNoText;
        [SerializeField]
        private tk2dTextMesh btnOkText;

        public string MessageText
        {
            get
            {
                return messageText.text;
            }
            set
            {
                setTk2dTextMeshText(messageText, value);
            }
        }

        public string ButtonYesText
        {
            get
            {
                return btnYesText.text;
            }
            set
            {
                setTk2dTextMeshText(btnYesText, value);
            }
        }

        public string ButtonNoText
        {
            get
            {
                return btnNoText.text;
            }
            set
            {
                setTk2dTextMeshText(btnNoText, value);
            }
        }

        public string ButtonOkText
        {
            get
            {
                return btnOkText.text;
            }
            set
            {
                setTk2dTextMeshText(btnOkText, value);
            }
        }

        /// <summary>
        /// Each callback defaults to an empty lambda, so a handler can invoke it without a null
        /// check unless a caller assigns null.
        /// </summary>
        public Action onOkButtonClick = () => { };
        public Action onYesButtonClick = () => { };
        public Action onNoButtonClick = () => { };
        public Action onCloseButtonClick = () => { };

        /// <summary>
        /// Filled by init in Awake; holds only Yes, No and Ok, never the combined YesNo.
        /// </summary>
        private Dictionary<ButtonType, BaseButton> buttons = new Dictionary<ButtonType, BaseButton>();
        private Dictionary<ButtonType, tk2dTextMesh> buttonsTextMesh = new Dictionary<ButtonType, tk2dTextMesh>();

        //A little dirty hack to allow YesNoMessageBox behave as singleton ▼▼▼
        /// <summary>
        /// YesNoMessageBox is siongleton scince it should be instantiated only once like a prefab, insted becomes
        /// cashed item. Then becomes a singleton.
        /// </summary>
        static YesNoMessageBox instanceCache;
        /// <summary>
        /// YesNoMessageBox instance.
        /// </summary>
        public static YesNoMessageBox instance
        {
            get
            {
                return instanceCache;
            }
        }
        /// <summary>
        /// Instantiate the specified YesNoMessageBox from instanceCache. If it is null (Not instantiated) method returns null.
        /// To active the YesNoMessageBox user should call OpenSplash() or ShowMessageBox();
        /// </summary>
        /// <returns>The instantiate.</returns>
        /// <param name="localPosition">YesNoMessageBox local to parent position.</param>
        /// <param name="parentTransform">You may add parent Transform to it.</param>
        public static YesNoMessageBox Instantiate(Vector3 localPosition, Transform parentTransform = null)
        {
            if (instanceCache != null)
            {
                YesNoMessageBox _effect = Instantiate < YesNoMessageBox >(instanceCache);
                _effect.transform.parent = parentTransform;
                _effect.transform.localPosition = localPosition;
                _effect.gameObject.SetActive(true);
                return _effect;
            }
            return null;
        }

        YesNoMessageBox()
            : base()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            // The tables are filled before anything else can ask for buttons or texts.
            init();
            if (instanceCache == null)
            {
                instanceCache = this;
            }
            gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            btnYes.OnButtonClick += clickYesBtnAction;
            btnNo.OnButtonClick += clickNoBtnAction;
            btnOk.OnButtonClick += clickOkBtnAction;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            btnYes.OnButtonClick -= clickYesBtnAction;
            btnNo.OnButtonClick -= clickNoBtnAction;
            btnOk.OnButtonClick -= clickOkBtnAction;
        }

        public override void OpenSplash()
        {
            // An already active box is not registered again, so repeated calls while it is visible
            // do nothing.
            if (!gameObject.activeSelf)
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
        }
        /// <summary>
        /// Message box will be closes only by any button event
        /// </summary>
        public override void CloseSplash()
        {
            if (SplashController.Instance != null)
            {
                SplashController.Instance.CloseSplash(splashName);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void ShowMessageBox(
                string messageText,
                int buttonMask,
                Dictionary<ButtonType, string> buttonsText = null,
                string _headerText = "",
                TextMeshConfigurator.TextSize MessageTextSize = TextMeshConfigurator.TextSize.None,
                int messageWrapSize = -1)
        {
            // Tests each single bit from 1 to 1 << 29, and only bits that are defined enum values
            // are used, so only 1, 2 and 4 match.
            for (int i = 0; i < 30; i++)
            {
                int bitMask = 1 << i;
                if (System.Enum.IsDefined(typeof(ButtonType), bitMask))
                {
                    // Each defined button is switched on or off by its bit: a mask of 3 shows Yes
                    // and No and hides Ok, and a mask of 4 shows only Ok.
                    setButtonActive((ButtonType)bitMask, (buttonMask & bitMask) == bitMask);
                }
            }

            // Header, font size and wrap width are applied only when buttonsText is non-null;
            // otherwise only the buttons and the message change.
            if (buttonsText != null)
            {
                foreach (var buttonType in buttonsText.Keys)
                {
                    SetButtonText(buttonType, buttonsText[buttonType]);
                }

                headerText.text = _headerText;
                //Setting message font size
                if (MessageTextSize != TextMeshConfigurator.TextSize.None)
                {
                    this.messageText.gameObject.GetComponent<TextMeshConfigurator>().textSize = MessageTextSize;
                }

                // -1 means keep the current wrap width.
                if (messageWrapSize != -1)
                {
                    this.messageText.wordWrapWidth = messageWrapSize;
                    this.messageText.Commit();
                }
            }

            // The mask and options are applied first, so OpenSplash shows the box already set up.
            ShowMessageBox(messageText);
        }

        public void ShowMessageBox(string messageText)
        {
            MessageText = messageText;

            OpenSplash();
        }

        public void ShowMessageBox(string messageText, string buttonOkText)
        {
            ButtonOkText = buttonOkText;
            ShowMessageBox(messageText);
        }

        public void ShowMessageBox(string messageText, string buttonYesText, string buttonNoText)
        {
            ButtonYesText = buttonYesText;
            ButtonNoText = buttonNoText;
            ShowMessageBox(messageText);
        }
        /// <summary>
        /// Gets the button text or null if buttonType was not found.
        /// </summary>
        /// <returns>The button text or null if buttonType was not found.</returns>
        /// <param name="buttonType">Button type.</param>
        public string GetButtonText(ButtonType buttonType)
        {
            // Types not in the table, such as YesNo, give null.
            if (buttonsTextMesh.ContainsKey(buttonType))
            {
                return buttonsTextMesh[buttonType].text;
            }
            return null;
        }
        /// <summary>
        /// Sets the button text. Parameter newText could be null, than text will not be changed.
        /// </summary>
        /// <param name="buttonType">Button type.</param>
        /// <param name="newText">New text.</param>
        public void SetButtonText(ButtonType buttonType, string newText)
        {
            if (buttonsTextMesh.ContainsKey(buttonType))
            {
                setTk2dTextMeshText(buttonsTextMesh[buttonType], newText);
            }
        }

        private void clickYesBtnAction(System.Object sender)
        {
            // Each handler closes the box before calling its callback, so a callback that opens a
            // new message calls OpenSplash after the close request.
            closeWindow();
            onYesButtonClick();
        }

        private void clickNoBtnAction(System.Object sender)
        {
            closeWindow();
            onNoButtonClick();
        }

        private void clickOkBtnAction(System.Object sender)
        {
            closeWindow();
            onOkButtonClick();
        }
        /// <summary>
        /// Sets the button active if buttonType exists.
        /// </summary>
        /// <param name="buttonType">Button type.</param>
        /// <param name="active">If set to <c>true</c> active.</param>
        private void setButtonActive(ButtonType buttonType, bool active)
        {
            // Types not in the table, such as YesNo, are ignored.
            if (buttons.ContainsKey(buttonType))
            {
                buttons[buttonType].gameObject.SetActive(active);
            }
        }

        private void init()
        {
            buttons[ButtonType.Yes] = btnYes;
            buttons[ButtonType.No] = btnNo;
            buttons[ButtonType.Ok] = btnOk;

            buttonsTextMesh[ButtonType.Yes] = btnYesText;
            buttonsTextMesh[ButtonType.No] = btnNoText;
            buttonsTextMesh[ButtonType.Ok] = btnOkText;
        }

        private void closeWindow()
        {
            CloseSplash();
        }

        private void setTk2dTextMeshText(tk2dTextMesh textMesh, string text)
        {
            // A missing mesh is skipped without error.
            if (textMesh == null)
            {
                return;
            }
            // The mesh is committed only when its text actually changes, which avoids an unneeded
            // rebuild.
            if (!textMesh.text.Equals(text))
            {
                textMesh.text = text;
                textMesh.Commit();
            }
        }
    }//YesNoMessageBox
}
