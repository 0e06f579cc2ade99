/*
 * A developer panel for testing local notifications. The arrow buttons cycle through four preset
 * delays and show the selected one. The test button schedules a notification whose text is built
 * from the selected index. The cancel buttons remove that notification or all of them through the
 * Android manager.
 */
using RC.SDK;
using System;
using UnityEngine;

namespace RC.UI
{
    [Serializable]
    class Notification
    {
        [SerializeField]
        SimpleBtn idPrevButton;
        [SerializeField]
        SimpleBtn idNextButton;
        [SerializeField]
        tk2dTextMesh text;
        [SerializeField]
        SimpleBtn test;
        [SerializeField]
        SimpleBtn cancellNotificationBtn;
        [SerializeField]
        SimpleBtn cancellAllNotificationBtn;

        /// <summary>
        /// Each delay is shown through FormatTimeHhmmss and passed as the alert time; currentIndex
        /// selects among them.
        /// </summary>
        float[] alarmTimes = new[] { 5.0f, 10f, 30f, 60f };

        int index = 0;

        float currentAlarmTime;
        int currentIndex;

        public void OnEnable()
        {
            idPrevButton.OnButtonClick += prev;
            idNextButton.OnButtonClick += next;
            test.OnButtonClick += testClick;
            cancellNotificationBtn.OnButtonClick += cancellNotifClick;
            cancellAllNotificationBtn.OnButtonClick += cancellAllNotifClick;
            updateData();
        }

        public void OnDisable()
        {
            idPrevButton.OnButtonClick -= prev;
            idNextButton.OnButtonClick -= next;
            test.OnButtonClick -= testClick;
            cancellNotificationBtn.OnButtonClick -= cancellNotifClick;
            cancellAllNotificationBtn.OnButtonClick -= cancellAllNotifClick;
        }

        private void updateData()
        {
            // C# % keeps the sign of the dividend, so -1 % 4 is -1; adding the length maps it to
            // 3, and next from 3 gives 4 % 4 = 0, wrapping both ways.
            currentIndex = currentIndex % alarmTimes.Length;

            if (currentIndex < 0)
            {
                currentIndex += alarmTimes.Length;
            }
            currentAlarmTime = alarmTimes[currentIndex];
            text.text = TextFormatter.FormatTimeHhmmss(currentAlarmTime);
        }

        private void testNotification(string text, double alertTime)
        {
            NotificationManager.SetOnesNotification(text, text, alertTime);
        }

        void testClick(object obj = null)
        {
            // The cancel button rebuilds the same string from currentIndex and passes it to
            // CancelNotificationBuId, so it refers to the notification scheduled while the same
            // delay was selected.
            testNotification("Test" + currentIndex, currentAlarmTime);
            index++;
        }

        void cancellNotifClick(object obj = null)
        {
            NotificationManager.CancelNotificationBuId("Test" + currentIndex);
        }

        void cancellAllNotifClick(object obj = null)
        {
            // Goes straight to AndroidNotificationManager rather than through NotificationManager.
            AndroidNotificationManager.CancelAll();
        }

        void prev(object obj = null)
        {
            currentIndex--;
            updateData();
        }

        void next(object obj = null)
        {
            currentIndex++;
            updateData();
        }
    }
}
