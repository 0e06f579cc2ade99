/*
 * Button that shows the time left in a game event and opens the event info splash when tapped.
 * SetContent stores the event, sets its banner sprite and draws the timer; Update then redraws it
 * every frame. A tap counts only if press and release are within 10 pixels on each axis. Once the
 * event's end time has passed, the button deactivates itself.
 */
using RC.Currency;
using System;
using UnityEngine;

namespace RC.UI
{
    public class BtnGameEventTimer : BaseButton
    {
        [SerializeField] private ShadowTextMesh timerTextMesh;
        [SerializeField] private tk2dSprite iconEvent;

        private bool isClicked;
        private Vector3 startClickPosition;
        private const float mouseMoveOffset = 10f;
        /// <summary>
        /// This stays null until SetContent is called, and updateTimer does nothing while it is
        /// null.
        /// </summary>
        private DataItem.GameEvent gameEvent;

        protected override void Update()
        {
            base.Update();
            updateTimer();
        }

        public void SetContent(DataItem.GameEvent gameEvent)
        {
            this.gameEvent = gameEvent;
            iconEvent.SetSprite(this.gameEvent.SpriteBannerID);
            updateTimer();
        }

        protected override void onBtnDown(tk2dUIItem item)
        {
            base.onBtnDown(item);

            startClickPosition = Input.mousePosition;
            isClicked = true;
        }

        protected override void onBtnUp(tk2dUIItem item)
        {
            base.onBtnUp(item);

            if (isClicked)
            {
                if (Math.Abs(Input.mousePosition.x - startClickPosition.x) < mouseMoveOffset)
                {
                    if (Math.Abs(Input.mousePosition.y - startClickPosition.y) < mouseMoveOffset)
                    {
                        sendOnButtonClickEvent(this);
                        // The splash is opened first, and its content is filled from the stored
                        // event afterwards.
                        SplashController.Instance.splashGameEventInfo.OpenSplash();
                        SplashController.Instance.splashGameEventInfo.SetContent(gameEvent);
                    }
                }
            }

            isClicked = false;
        }

        private void updateTimer()
        {
            if (gameEvent != null)
            {
                // The event starts at midnight on DayActivated of the current month, or of the previous
                // month while that date is still ahead; a day the month lacks rolls into the next month.
                var now = DateTime.Now;
                var monthStart = new DateTime(now.Year, now.Month, 1, 0, 0, 0);
                // For example, on day 10 with DayActivated 5, the start is day 5 of this month at
                // 00:00. On day 3, day 5 is still ahead, so day 5 of the previous month is used.
                var gameEventStart = monthStart.AddDays(gameEvent.DayActivated - 1);
                if (gameEventStart > now)
                {
                    gameEventStart = monthStart.AddMonths(-1).AddDays(gameEvent.DayActivated - 1);
                }
                // From here on the variable holds the event's end time, start plus Duration. With
                // a 3-day event that started on day 5, the remaining time on day 10 is negative.
                gameEventStart = gameEventStart.Add(gameEvent.Duration);
                
                var dateTimeDifference = gameEventStart - now;

                if (dateTimeDifference.TotalSeconds > 0)
                {
                    var gameEventRemainingHhmmss = TextFormatter.FormatTimeHhmmss(dateTimeDifference);
                    // setText is called only when the formatted hh:mm:ss string differs, which in
                    // practice means about once a second rather than every frame.
                    if (!gameEventRemainingHhmmss.Equals(timerTextMesh.text))
                    {
                        timerTextMesh.setText(gameEventRemainingHhmmss);
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
