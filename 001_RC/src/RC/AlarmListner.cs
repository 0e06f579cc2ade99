/*
 * Relays GlobalTimeCounter alarm and new-day events to this type's static actions for as long as
 * the component exists. Start subscribes and then fires CheckAlarms once, and the new-day path
 * also zeroes ChallengeData.TodayLiveBoughtCount.
 */
using RC.UI;
using UnityEngine;

namespace RC {
   public class AlarmListner : MonoBehaviour {
      #region public static actions

      /// <summary>
      /// Starts as an empty delegate, so invoking it with no subscribers does nothing instead of
      /// throwing.
      /// </summary>
      public static System.Action<string> OnAlarmAction = delegate { };

      public static System.Action NewDayHasCome = delegate { };

      public static System.Action CheckAlarms = delegate { };

      #endregion



      #region MonoBehaviour

      private void OnDestroy () {
         GlobalTimeCounter.AlarmActivate -= onAlarmAction;
         GlobalTimeCounter.NewDayHasCome -= newDayHasCome;
      }

      private void Start () {
         GlobalTimeCounter.AlarmActivate += onAlarmAction;
         GlobalTimeCounter.NewDayHasCome += newDayHasCome;
         CheckAlarms ();
      }

      #endregion

      #region main method
      
      void onAlarmAction (string alarmID) {
         OnAlarmAction (alarmID);
         if(alarmID.Equals("starterPackAlarm"))
            PlayerPrefs.SetInt("StarterPackComplete", 1);
      }

      void newDayHasCome(){
         NewDayHasCome ();
         ChallengeData.TodayLiveBoughtCount = 0;
      }
        
      #endregion
   }
}
