/*
 * Displays the mission's finishing real time, or its difference from the stored record, once the
 * mission is complete. OnEnable subscribes updateMesh to the current level's
 * RealTimePointWasChanged and OnDisable unsubscribes. With no current level, the object
 * deactivates itself instead. The text stays empty until missionWasComplete becomes true.
 */
using System;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Секундомер времени выполнения миссии.
    /// </summary>
    public class StopwatchReal : MonoBehaviour
    {
        [SerializeField] private ShadowTextMesh textMesh;

        private void OnEnable()
        {
            if (CoreData.CurrentLevel == null)
            {
                gameObject.SetActive(false);
                return;
            }

            if (CoreData.CurrentLevel.missionWasComplete == false)
            {
                // Clears the text so that no time is shown while the mission is incomplete.
                textMesh.setText(string.Empty);
            }
            else
            {
                gameObject.SetActive(true);
            }

            CoreData.CurrentLevel.RealTimePointWasChanged += updateMesh;
        }

        private void OnDisable()
        {
            if (CoreData.CurrentLevel == null)
            {
                return;
            }

            CoreData.CurrentLevel.RealTimePointWasChanged -= updateMesh;
        }

        private void updateMesh()
        {
            if (CoreData.CurrentLevel.missionWasComplete == false)
            {
                return;
            }

            // The last entry of RealTimePoint is taken as the finishing time. This requires at
            // least one entry once the mission is complete, since index -1 would throw.
            var missionLastCheckPointIndex = CoreData.CurrentLevel.RealTimePoint.Count - 1;
            var checkPoint = CoreData.CurrentLevel.RealTimePoint[missionLastCheckPointIndex];

            var textForShow = string.Empty;
            var textColor = ColorPresets.NORMAL;

            // There are three cases. With no record, the plain time is shown. With a record list
            // at least as long, the record at the same index is compared. With a shorter record
            // list, the full time is shown in green with a "-" sign.
            if (CoreData.CurrentLevel.RecordTimePoint.Count > 0)
            {
                if (CoreData.CurrentLevel.RecordTimePoint.Count >= CoreData.CurrentLevel.RealTimePoint.Count)
                {
                    var record = CoreData.CurrentLevel.RecordTimePoint[missionLastCheckPointIndex];

                    // For example, a record of 62.5 and a time of 60.0 give 2.5, shown green as
                    // "-" followed by 2.5. A time of 65.0 gives -2.5, shown magenta as "+"
                    // followed by 2.5. Equal times are shown with no sign.
                    var pointsDifference = record - checkPoint;

                    if (pointsDifference > 0)
                    {
                        textColor = ColorPresets.LIGHT_GREEN;
                        textForShow = "-" + TextFormatter.FormatTimeForStopwatcher(Math.Abs(pointsDifference));
                    }
                    else if (pointsDifference < 0)
                    {
                        textColor = ColorPresets.MAGENTA;
                        textForShow = "+" + TextFormatter.FormatTimeForStopwatcher(Math.Abs(pointsDifference));
                    }
                    else
                    {
                        textColor = ColorPresets.NORMAL;
                        textForShow = TextFormatter.FormatTimeForStopwatcher(Math.Abs(pointsDifference));
                    }
                }
                else
                {
                    textColor = ColorPresets.LIGHT_GREEN;
                    textForShow = "-" + TextFormatter.FormatTimeForStopwatcher(Math.Abs(checkPoint));
                }
            }
            else
            {
                textForShow = TextFormatter.FormatTimeForStopwatcher(checkPoint);
            }

            textMesh.setText(textForShow, textColor);
        }
    }
}
