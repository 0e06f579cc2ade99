/*
 * A menu tile that shows how long the current tournament has left and opens the tournament
 * launcher page when tapped. The countdown is refreshed once per second from Update, on every
 * enable, and whenever the Game Center connection succeeds.
 */
namespace RC2
{
    using RC;
    using RC.SDK;
    using UnityEngine;
    
    public class TournamentTypePlane : RC2StandartPlane
    {
        [SerializeField]
        private tk2dBaseSprite icon;
        [SerializeField]
        private ShadowTextMesh timer;

        private float realTime;
        
        protected override void OnEnable()
        {
            base.OnEnable();
            this.getRealTimeLeft();
            item.OnClick += this.onClick;
            GameCenterSDK.ConnectWasSuccess += getRealTimeLeft;
        }
        
        protected override void Update()
        {
            // Time is added up across frames. Once it reaches one second, the text is refreshed
            // and one second is subtracted, keeping the remainder. For example, 0.98 plus 0.05
            // gives 1.03, which refreshes the text and leaves 0.03.
            if (this.realTime >= 1)
            {
                getRealTimeLeft();
                this.realTime--;
            }
            else
            {
                this.realTime += Time.deltaTime;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            item.OnClick -= this.onClick;
            GameCenterSDK.ConnectWasSuccess -= this.getRealTimeLeft;
        }
        
        private void getRealTimeLeft() 
        {
            // Before Game Center is initialised, the time left is -1, so the no-time branch is
            // taken.
            float realLeftTime = GameCenterManager.WasInit ? GlobalTimeCounter.GetLeftTime(CoreDataSocial.Tournament.LeftTime) : -1;

            // With no time left, the icon is hidden. The timer is hidden if tournaments are
            // unavailable. In any status other than Start, a content update is requested and a
            // please-wait text is centred. In Start, the timer text is left unchanged.
            if (realLeftTime <= 0) 
            {
                TournamentsLauncherMenu.TournamentsStatus status = TournamentsLauncherMenu.Instance.Status;
                this.icon.gameObject.SetActive(false);
                if (status == TournamentsLauncherMenu.TournamentsStatus.Unavailable)
                {
                    this.timer.gameObject.SetActive(false);
                }
                //NOTE: fix bug with incorrect timer and waiting on start app 
                else if (status != TournamentsLauncherMenu.TournamentsStatus.Start)
                {
                    TournamentsLauncherMenu.Instance.UpdateContent();
                    this.timer.setText(TextPresets.Get(TextPresets.PLEASE_WAIT));
                    this.timer.transform.localPosition = Vector3.zero;
                }
                //EN NOTE
                return;
            }

            this.timer.gameObject.SetActive(true);
            this.icon.gameObject.SetActive(true);
            this.timer.setText(TextFormatter.FormatTimeHhmmss(realLeftTime));
            // Lays out the icon next to the timer text after the new text is set, because the text
            // width changes with it.
            RC2Utill.PositionIconAndText(this.icon, this.timer.MainMesh, RC2Utill.Anchor.Middle, 0.1f, false, true); //NOTE: _SYNC_FORMATTING_
        }

        private void onClick()
        {
            // Runs alongside the base class click sound, because both are attached to the same
            // item click event.
            PageController.MoveToPageFunc(Pages.Instance.TournamentsLauncher);
        }
    }
}
