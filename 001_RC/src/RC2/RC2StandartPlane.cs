/*
 * Base for clickable menu tiles. It forwards the press and release events of the tk2dUIItem to
 * serialized UnityEvents and plays a click sound on each click. OnEnter and OnExit run the open
 * and close animations. Handlers are attached in OnEnable and detached in OnDisable, so they are
 * only live while the object is enabled.
 */
namespace RC2
{
    using UnityEngine;
    using RC;
    using RC.UI;
    using Events = UnityEngine.Events;

    [RequireComponent(typeof(tk2dUIItem))]
	public class RC2StandartPlane : BasePlane
    {
        [Header("RC2StandartPlane")]
        [SerializeField]
        protected float border;
        [SerializeField]
        protected DOEOpeningClosing openCloseAnimation;
        [SerializeField]
        protected Events.UnityEvent onUp;
        [SerializeField]
        protected Events.UnityEvent onDown;
        [SerializeField]
        protected tk2dUIItem item;

        private AudioManager.ClipNameID clickTypeCache = AudioManager.ClipNameID.Click_base;

        // abstract & virtual
        public override float Border { get { return border; } }
        // ==================

        public AudioManager.ClipNameID clickType
        {
            get { return clickTypeCache; }
            set { clickTypeCache = value; }
        }

        protected virtual void Awake()
        {
            // Falls back to the required component on the same object when none was assigned in
            // the inspector. This must happen before OnEnable uses item.
            if (item == null)
            {
                item = GetComponent<tk2dUIItem>();
            }
        }
        
        protected virtual void OnEnable()
        {
            item.OnDown += this.onDownAction;
            item.OnUp += this.onUpAction;
            item.OnClick += this.onClickAction;
        }

        protected virtual void OnDisable()
        {
            item.OnDown -= this.onDownAction;
            item.OnUp -= this.onUpAction;
            item.OnClick -= this.onClickAction;
        }

        public override void OnEnter()
        {
            openCloseAnimation.Open();
        }

        public override void OnExit()
        {
            openCloseAnimation.Close();
        }

        private void onDownAction()
        {
            onDown.Invoke();
        }

        private void onUpAction()
        {
            onUp.Invoke();
        }

        private void onClickAction()
        {
            // Always plays Click_base.
            AudioManager.PlayFx(AudioManager.ClipNameID.Click_base);
        }
    }
}
