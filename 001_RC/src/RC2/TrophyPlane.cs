/*
 * Shows one trophy as a clickable panel whose look follows that trophy's state in
 * CoreDataShop.AllTrophies. SetContent stores the ID, re-checks the state and draws the title and
 * icon. updateContent rebuilds the visuals on every enable and on each TrophyChangedState event.
 * Click and claim handlers are attached through two cached boolean setters, so each is subscribed
 * at most once, and both are detached on disable. The previous state is remembered so that a
 * change into EMPTY from COMPLETE or NOT_COMPLETE plays a fade, which then calls updateContent
 * again to settle on the static finished look.
 */
using DG.Tweening;
using RC;
using RC.UI;
using System;
using RC.SDK;

namespace RC2
{
	[UnityEngine.RequireComponent(typeof(tk2dUIItem))]
    public class TrophyPlane : BasePlane
    {
        [UnityEngine.SerializeField]
        private tk2dSprite iconSprite;
        [UnityEngine.SerializeField]
        private ShadowTextMesh titleText;
        [UnityEngine.SerializeField]
        private ShadowTextMesh infoText;
        [UnityEngine.SerializeField]
        private SimpleBtn claimBtn;
        [UnityEngine.SerializeField]
        private tk2dSprite bgInactive;
        [UnityEngine.SerializeField]
        private tk2dSprite bgActive;
        [UnityEngine.SerializeField]
        private float border = 0.2f;
        [UnityEngine.SerializeField]
        private float durationBackground = 0.4f;
        [UnityEngine.SerializeField]
        private float durationText = 0.4f;
        [UnityEngine.SerializeField]
        private UnityEngine.AnimationCurve infoTextCurve;
        [UnityEngine.SerializeField]
        private UnityEngine.AnimationCurve claimBtnCurve;
        [UnityEngine.SerializeField]
        private UnityEngine.AnimationCurve bgActiveCurve;
        [UnityEngine.SerializeField]
        private tk2dUIItem item;
        [UnityEngine.SerializeField]
        private UnityEngine.Events.UnityEvent OnUp;
        [UnityEngine.SerializeField]
        private UnityEngine.Events.UnityEvent OnDown;
        [UnityEngine.SerializeField]
        private DOEOpeningClosing showAndHideAnimation;
        /// <summary>
        /// -1 means no trophy is assigned; updateContent does nothing until SetContent replaces it.
        /// </summary>
        private int trophyID = -1;
        /// <summary>
        /// State seen on the last updateContent pass, starting as the enum's default value; it
        /// decides whether reaching EMPTY animates.
        /// </summary>
        private RC.DataItem.TrophyData.TrophyState oldState;
        public override float Border
        {
            get
            {
                return this.border;
            }
        }
        /// <summary>
        /// Attaches or detaches the panel's press, release and click handlers, and the cache check
        /// keeps repeated true assignments from subscribing twice. Removing this.OnDown.Invoke
        /// works because a new delegate for the same target and method compares equal to the one
        /// that was added.
        /// </summary>
        private bool isClickEnable
        {
            set
            {
                if (this.isClickEnableCache == value)
                {
                    return;
                }
                this.isClickEnableCache = value;
                if (this.isClickEnableCache)
                {
                    this.item.OnDown += this.OnDown.Invoke;
                    this.item.OnUp += this.OnUp.Invoke;
                    this.item.OnClick += this.clickPanel;
                }
                else
                {
                    this.item.OnDown -= this.OnDown.Invoke;
                    this.item.OnUp -= this.OnUp.Invoke;
                    this.item.OnClick -= this.clickPanel;
                }
            }
        }
        private bool isClickEnableCache;
        /// <summary>
        /// Attaches or detaches claimBtnclick, with the same once-only guard as isClickEnable.
        /// </summary>
        private bool isClaimButtonEnable
        {
            set
            {
                if (this.isClaimButtonEnableCache == value)
                {
                    return;
                }
                this.isClaimButtonEnableCache = value;
                if (this.isClaimButtonEnableCache)
                {
                    this.claimBtn.OnButtonClick += this.claimBtnclick;
                }
                else
                {
                    this.claimBtn.OnButtonClick -= this.claimBtnclick;
                }
                // While the object is inactive in the hierarchy, the value is forced back to
                // false. The nested assignment unsubscribes again and then stops at the cache
                // check, so the claim handler is left attached only on an active panel.
                if (!this.gameObject.activeInHierarchy)
                {
                    isClaimButtonEnable = false;
                }
            }
        }
        private bool isClaimButtonEnableCache;
        /// <summary>
        /// Subscribes first and then refreshes, so state changes that arrive while the panel is
        /// visible redraw it. A SetContent call made while the panel was inactive gets drawn here.
        /// </summary>
        private void OnEnable()
        {
            TrophyActivityManager.Instance.TrophyChangedState += this.updateContent;
            this.updateContent();
        }
        /// <summary>
        /// Leaves no handlers attached on a hidden panel; the next updateContent turns on only what
        /// the current state needs.
        /// </summary>
        private void OnDisable()
        {
            TrophyActivityManager.Instance.TrophyChangedState -= this.updateContent;
            this.isClickEnable = false;
            this.isClaimButtonEnable = false;
        }
        /// <summary>
        /// The trophy's state is re-evaluated before drawing, so the first updateContent sees it
        /// current. An ID of -1 skips that check and makes updateContent return, and an ID absent
        /// from AllTrophies is drawn with title and icon only.
        /// </summary>
        public void SetContent(RC.DataItem.TrophyData trData)
        {
            this.trophyID = trData.ID;
            if (this.trophyID != -1 && CoreDataShop.AllTrophies.ContainsKey(this.trophyID))
            {
                CoreDataShop.AllTrophies[this.trophyID].CheckState();

            }
            this.titleText.setText(TextPresets.Get(trData.LocalizationCodeName));
            this.iconSprite.SetSprite(trData.ID);
            this.updateContent();
        }
        public override void OnEnter()
        {
            this.showAndHideAnimation.Open();
        }
        public override void OnExit()
        {
            this.showAndHideAnimation.Close();
        }
        /// <summary>
        /// Claim click detaches the panel-click handlers. It stops there if the trophy is already
        /// EMPTY, and otherwise calls GetAllPartsAndEquips on it.
        /// </summary>
        private void claimBtnclick(object sender)
        {
            this.isClickEnable = false;
            if (CoreDataShop.AllTrophies[this.trophyID].State == RC.DataItem.TrophyData.TrophyState.EMPTY)
            {
                return;
            }
            if (CoreDataShop.AllTrophies.ContainsKey(this.trophyID))
            {
                CoreDataShop.AllTrophies[this.trophyID].GetAllPartsAndEquips();

            }
        }
        /// <summary>
        /// Opens the completion splash for an EMPTY trophy and the progress splash for a
        /// NOT_COMPLETE one; any other state, or an unknown ID, does nothing.
        /// </summary>
        private void clickPanel()
        {
            if (!CoreDataShop.AllTrophies.ContainsKey(this.trophyID))
            {
                return;
            }
            if (CoreDataShop.AllTrophies[this.trophyID].State == RC.DataItem.TrophyData.TrophyState.EMPTY)
            {
                SplashController.Instance.splashTrophiesComplete.SetContent(this.trophyID);
                SplashController.Instance.splashTrophiesComplete.OpenSplash();
            }
            else if (CoreDataShop.AllTrophies[this.trophyID].State == RC.DataItem.TrophyData.TrophyState.NOT_COMPLETE)
            {
                SplashController.Instance.splashTrophies.SetContent(this.trophyID);
                SplashController.Instance.splashTrophies.OpenSplash();
            }
        }
        private void changeGameObjectState()
        {
            this.bgInactive.gameObject.SetActive(false);
        }
        /// <summary>
        /// Rebuilds the panel from the trophy's current state; the int parameter is ignored. It
        /// returns without change when no trophy is set or the panel is inactive, in which case
        /// OnEnable draws it later.
        /// </summary>
        private void updateContent(int a = -1)
        {
            if (this.trophyID == -1)
            {
                return;
            }
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }
            if (CoreDataShop.AllTrophies.ContainsKey(this.trophyID))
            {
                if (SplashDevMenu.isLogDebugInfo)
                    UnityEngine.Debug.Log("TrophyPlane.UpdateConten : " + CoreDataShop.AllTrophies[this.trophyID].State);
                // Every pass starts from a blank slate: all four visuals hidden, scales and colour
                // reset and both handler sets detached, so each case below turns on only what it
                // shows.
                this.infoText.gameObject.SetActive(false);
                this.claimBtn.gameObject.SetActive(false);
                this.bgActive.gameObject.SetActive(false);
                this.bgInactive.gameObject.SetActive(false);
                this.infoText.transform.localScale = UnityEngine.Vector3.one;
                this.claimBtn.transform.localScale = UnityEngine.Vector3.one;
                this.bgInactive.color = ColorPresets.NORMAL;
                this.isClaimButtonEnable = false;
                this.isClickEnable = false;
                switch (CoreDataShop.AllTrophies[this.trophyID].State)
                {
                    case RC.DataItem.TrophyData.TrophyState.BLOCKED:
                        this.infoText.setText(TextPresets.Get(TextPresets.Blocked));
                        this.bgActive.gameObject.SetActive(true);
                        break;
                    // A claimable trophy shows the inactive background with the claim button,
                    // which is the only interactive part in this state.
                    case RC.DataItem.TrophyData.TrophyState.COMPLETE:
                        this.bgInactive.gameObject.SetActive(true);
                        this.claimBtn.gameObject.SetActive(true);
                        this.claimBtn.SetText(TextPresets.Get(TextPresets.Claim), 0.65f);
                        this.isClaimButtonEnable = true;
                        break;
                    case RC.DataItem.TrophyData.TrophyState.EMPTY:

                        // Only a previous state of NOT_COMPLETE or COMPLETE animates. Any other
                        // previous state, including EMPTY on the pass that claimAnimation
                        // triggers, takes the static branch that shows the Done label and allows
                        // panel clicks.
                        if (this.oldState == RC.DataItem.TrophyData.TrophyState.NOT_COMPLETE || this.oldState == RC.DataItem.TrophyData.TrophyState.COMPLETE)
                        {
                            claimAnimation();
                            // For this one trophy ID, the change into EMPTY also reports an
                            // achievement at 100 percent.
                            if (this.trophyID == 561)
                            {
                                GameCenterSDK.SetAchievements(100f, CoreDataSocial.Achievements.ViewFromAbove);
                            }
                        }
                        else
                        {
                            this.bgActive.gameObject.SetActive(true);
                            this.infoText.gameObject.SetActive(true);
                            this.infoText.setText(TextPresets.Get(TextPresets.Done));
                            this.isClickEnable = true;
                        }

                        break;
                    case RC.DataItem.TrophyData.TrophyState.NOT_COMPLETE:
                        this.bgInactive.gameObject.SetActive(true);
                        this.infoText.gameObject.SetActive(true);
                        // Progress is completed tasks over total tasks; for example, 3 of 5 tasks
                        // done shows the localized progress label followed by ": 3/5".
                        string progress = CoreDataShop.AllTrophies[this.trophyID].GetCountCompletedTask().ToString() +
                                         "/" + CoreDataShop.AllTrophies[this.trophyID].TaskList.Count.ToString();
                        this.infoText.setText(TextPresets.Get(TextPresets.Progress) + ": " + progress);
                        this.isClickEnable = true;
                        break;
                }
                // Stored after the switch so the next pass knows the previous state.
                // claimAnimation's fade completes after this line has already stored EMPTY.
                this.oldState = CoreDataShop.AllTrophies[this.trophyID].State;
            }
        }
        /// <summary>
        /// Cross-fades to the finished look: the inactive background stays up while the active
        /// background fades in from transparent over durationBackground. The fade's completion
        /// hides the inactive background and calls updateContent for the final static layout.
        /// </summary>
        private void claimAnimation()
        {
            this.bgInactive.gameObject.SetActive(true);
            this.infoText.gameObject.SetActive(false);
            this.infoText.transform.localScale = UnityEngine.Vector3.one;
            this.infoText.MainMesh.color = ColorPresets.NORMAL;
            this.infoText.setText(TextPresets.Get(TextPresets.Done));

            // If the claim button is showing, it shrinks to zero over half of durationText and is
            // then replaced by the Done label, which grows from zero over the same time.
            if (this.claimBtn.gameObject.activeSelf)
            {
                this.claimBtn.transform.localScale = UnityEngine.Vector3.one;
                this.claimBtn.transform.DOScale(0f, this.durationText / 2.0f).SetEase(this.claimBtnCurve).OnComplete(() =>
                {
                    this.claimBtn.gameObject.SetActive(false);
                    this.infoText.gameObject.SetActive(true);
                    this.infoText.transform.DOScale(0f, this.durationText / 2.0f).SetEase(this.infoTextCurve).From();
                });
            }
            this.bgActive.gameObject.SetActive(true);
            this.bgActive.color = ColorPresets.TRANSPARENT;
            this.bgActive.DOFade(1f, this.durationBackground).SetEase(this.bgActiveCurve).OnComplete(() =>
            {
                this.bgInactive.gameObject.SetActive(false);
                updateContent();
            });
        }
    }
}
