/*
 * Fills twelve statistic texts and then opens the popup. Four values come from CoreData.MainData
 * counters, and eight are sums over every level record in CoreData.AllLevel, built with the Linq
 * Sum imported here. Each value is formatted as a number or as a time, then joined to its
 * localised label by setStatistic.
 */
using System.Linq;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Player statistics popup, opened from the settings: the game's counters and the sums of the level
    /// records, each in its own text as "label: value".
    /// </summary>
    public class SplashStatistics : SplashBase
    {
        [SerializeField]
        ShadowTextMesh totalGameTimeText;
        [SerializeField]
        ShadowTextMesh racesStartedText;
        [SerializeField]
        ShadowTextMesh racesCompletedText;
        [SerializeField]
        ShadowTextMesh endOfEnergyFailsText;
        [SerializeField]
        ShadowTextMesh pilotDownFailsText;
        [SerializeField]
        ShadowTextMesh roverBreakdownFailsText;
        [SerializeField]
        ShadowTextMesh coinsCollectedText;
        [SerializeField]
        ShadowTextMesh energyCollectedText;
        [SerializeField]
        ShadowTextMesh totalAirtimeText;
        [SerializeField]
        ShadowTextMesh totalDistanceText;
        [SerializeField]
        ShadowTextMesh skullFramesDeliveredText;
        [SerializeField]
        ShadowTextMesh differentRoversBuiltText;

        /// <summary>
        /// Fills the texts from the current counters, then opens the popup from the settings.
        /// </summary>
        public void OpenAndSetContent()
        {
            // The level records are summed once per statistic below; with no level records, each
            // sum is zero.
            var levels = CoreData.AllLevel.Values;
            // Times, both game time here and airtime below, go through FormatTimeHhmmss; the
            // counts go through FormatNumber.
            setStatistic(totalGameTimeText, TextPresets.Statistics_Total_gametime, TextFormatter.FormatTimeHhmmss(CoreData.MainData.TotalGameTime));
            setStatistic(racesStartedText, TextPresets.Statistics_Races_started, CoreData.MainData.TotalRaceCount.FormatNumber());
            setStatistic(racesCompletedText, TextPresets.Statistics_Races_completed, CoreData.MainData.CountOfFinishingLevels.FormatNumber());
            setStatistic(endOfEnergyFailsText, TextPresets.Statistics_End_of_energy_fails, levels.Sum(l => l.TotalDeathsByGazoline).FormatNumber());
            setStatistic(pilotDownFailsText, TextPresets.Statistics_Pilot_Down_fails, levels.Sum(l => l.TotalDeathsByPilotDown).FormatNumber());
            setStatistic(roverBreakdownFailsText, TextPresets.Statistics_Rover_breakdown_fails, levels.Sum(l => l.TotalPartsWereBrake).FormatNumber());
            setStatistic(coinsCollectedText, TextPresets.Statistics_Coins_collected, levels.Sum(l => l.TotalCoinsCollected).FormatNumber());
            setStatistic(energyCollectedText, TextPresets.Statistics_Energy_collected, levels.Sum(l => l.TotalJerrycansCollected).FormatNumber());
            setStatistic(totalAirtimeText, TextPresets.Statistics_Total_airtime, TextFormatter.FormatTimeHhmmss(levels.Sum(l => l.TotalFlyTime)));
            // The int cast cuts the summed distance to a whole number before formatting, so 1234.9
            // shows as the formatted 1234 followed by "m".
            setStatistic(totalDistanceText, TextPresets.Statistics_Total_distance, ((int)levels.Sum(l => l.TotalDistanceTravelled)).FormatNumber() + "m");
            setStatistic(skullFramesDeliveredText, TextPresets.Statistics_SkullFrames_delivered, levels.Sum(l => l.TotalDeliveredSkullFrame).FormatNumber());
            setStatistic(differentRoversBuiltText, TextPresets.Statistics_Different_rovers_built, CoreData.MainData.GetCountOfDifferentRovers.FormatNumber());
            // The popup opens only after all twelve texts are set, so it shows the current values.
            OpenSplash();
        }

        void setStatistic(ShadowTextMesh text, string key, string value)
        {
            // The text becomes the localised label, a colon and a space, then the value; a key
            // that localises to "Races started" with value "12" gives "Races started: 12".
            text.setText(TextPresets.Get(key) + ": " + value);
        }
    }
}
