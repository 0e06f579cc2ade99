/*
 * Static timing presets, mostly durations in seconds, plus a helper that picks the next daily spin
 * slot from a time-of-day list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TimerPresets
{
    public static float Starter_pack_alarm_time = 2 * 24 * 60 * 60;

    /// <summary>
    /// Seconds until midnight of the day after now plus one hour: at 10:00 this gives 14 hours
    /// (50400), while at 23:30 it gives 24.5 hours.
    /// </summary>
    public static float RestartNewDailyTime {get {
    DateTime tommorrow = DateTime.Now.AddDays(1).AddHours(1);
    DateTime dateForRestart = new DateTime (tommorrow.Year, tommorrow.Month, tommorrow.Day, 0, 0, 0); 
        return Mathf.Abs ((float)(dateForRestart - DateTime.Now).TotalSeconds);
    }}


    public static float Life_spawntime = 10 * 60;
    public static float Block_ad_time = 3 * 60 * 60;
    public static float DailyChallengeTimer = 24 * 60 * 60;
    public static float Restart_new_daily_notif = 13 * 60 * 60;
    public static float VerificationSignatureValidtime = 2 * 60 * 60;


    public static List<DateTime> notificationList = 
        new List<DateTime> {new DateTime(2014, 12, 22, 16, 0, 0), 
            new DateTime(2014, 12, 23, 16, 0, 0), new DateTime(2014, 12, 24, 16, 0, 0), new DateTime(2014, 12, 25, 16, 0, 0)};

    public static List<DateTime> SpinsTimes = new List<DateTime>() {
        new DateTime(2000, 1, 1, 5, 0, 0),
    };

    /// <summary>
    /// Only each entry's time of day is used; the shared list is sorted in place so slots follow
    /// clock order.
    /// </summary>
    public static DateTime TimeToGiveSpin(DateTime prevTime)
    {
        DateTime nowDate = DateTime.Now.Date;

        SpinsTimes.Sort((DateTime firstTime, DateTime secondTime) => firstTime.CompareTo(secondTime));

        // A later calendar day returns today's earliest slot, whatever the clock now shows.
        if (nowDate > prevTime.Date) {
            var firstTimeSpin = SpinsTimes[0];
            return new DateTime(nowDate.Year, nowDate.Month, nowDate.Day, 
                firstTimeSpin.Hour, firstTimeSpin.Minute, firstTimeSpin.Second);
        }

        foreach(DateTime spinTime in SpinsTimes) {
            if (prevTime.TimeOfDay < spinTime.TimeOfDay) {
                return new DateTime(prevTime.Year, prevTime.Month, prevTime.Day, 
                    spinTime.Hour, spinTime.Minute, spinTime.Second);
            }
        }
        // With the single 05:00 slot, prevTime at 03:00 yields 05:00 that day; at 06:00 nothing
        // matches, so 05:00 next day.
        prevTime = prevTime.AddDays(1);
        var firstTimeSpin2 = SpinsTimes[0];
        return new DateTime(prevTime.Year, prevTime.Month, prevTime.Day, 
            firstTimeSpin2.Hour, firstTimeSpin2.Minute, firstTimeSpin2.Second);
    }
}
