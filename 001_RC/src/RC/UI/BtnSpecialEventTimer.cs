/*
 * Binds a special event through SetContent, then redraws the time left until the event's EndTime
 * on every Update. Once that time reaches zero, the button hides its own game object. A click
 * plays the click sound, raises OnButtonClick through sendOnButtonClickEvent, and then calls the
 * event's own click callback when it has one.
 */
using System;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Button of a special event that shows the time left until the event ends; a click is passed
    /// to the event's OnSpecialEventTimerButtonClick.
    /// </summary>
    public class BtnSpecialEventTimer : BaseButton
    {
        [SerializeField] private ShadowTextMesh timerTextMesh;
        [SerializeField] private tk2dSprite iconEvent;

        private SpecialEventItem specialEvent;

        protected override void Update()
        {
            base.Update();
            updateTimer();
        }

        public void SetContent(SpecialEventItem specialEvent)
        {
            this.specialEvent = specialEvent;
            if (iconEvent != null)
            {
                iconEvent.SetSprite(specialEvent.IconID);
            }
            // Draws the timer at once, so the label is right before the first Update runs.
            updateTimer();
        }

        protected override void onBtnClick(tk2dUIItem item)
        {
            base.onBtnClick(item);
            sendOnButtonClickEvent(this);
            // The event's callback is optional, so it is checked for null before the call.
            if (specialEvent != null && specialEvent.OnSpecialEventTimerButtonClick != null)
            {
                specialEvent.OnSpecialEventTimerButtonClick(specialEvent);
            }
        }

        private void updateTimer()
        {
            if (specialEvent == null)
            {
                return;
            }
            // Measured against the local clock; a negative or zero span means the event is over.
            TimeSpan timeLeft = specialEvent.EndTime - DateTime.Now;
            if (timeLeft.TotalSeconds > 0)
            {
                string text = TextFormatter.FormatTimeHhmmss(timeLeft);
                if (timerTextMesh != null)
                {
                    timerTextMesh.setText(text);
                }
            }
            else
            {
                // An inactive object gets no Update calls, so the timer stops here until something
                // reactivates the button.
                gameObject.SetActive(false);
            }
        }
    }
}
