/*
 * Works out how much experience a returning player should have from progress data saved by earlier
 * play, by summing five independent recounts: best distance on each planet, completed moon
 * challenges, completed trophies, parts added and upgraded, and purchased equipment sets.
 * CalculateUserXP is the one-shot entry point that grants the sum and stores it under
 * PrefsPresets.ExperienceCalculated, so the presence of that key acts as the "already converted"
 * flag. CalculateXPByData returns the same sum without granting or saving anything. Each helper
 * builds a log string while counting but prints it only when SplashDevMenu.isLogDebugInfo is on.
 */
namespace RC
{
    using RC.DataItem;
    using RC.Level;
    using RC.RoverPart;
    using RC.UI;
    using UnityEngine;

    /// <summary>
    /// Если игрок ранее начнал играть, то чтобы не обнулять ему прогресс надо посчитать его опыт из старых данных. 
    /// </summary>
    public class ExperiencyByContentConvertor : MonoBehaviour
    {
        /// <summary>
        /// Returns the same total that CalculateUserXP would grant, with no side effect besides
        /// optional logging, so it can be called any number of times.
        /// </summary>
        public static int CalculateXPByData()
        {
            int allExperiency = 0;
            allExperiency += calculateAllPlanetsXP();
            allExperiency += calculateAllChelengesXP();
            allExperiency += calculateAllTrophyXP();
            allExperiency += calculateAllPartsXP();
            allExperiency += calculateAllEquipmentsXP();
            return allExperiency;
        }

        public static void CalculateUserXP()
        {
			// A first launch (count 0 or 1) has no old progress to convert; writing 0 under the
			// flag key makes the HasKey check below true on every later launch, so a new player
			// never receives the conversion.
			if (CoreData.MainData.CountOfStartingGame <= 1)
			{
				PlayerPrefs.SetInt(PrefsPresets.ExperienceCalculated, 0);
				if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreData.MainData.CountOfStartingGame <= 1 :" + CoreData.MainData.CountOfStartingGame);
				return;
			}

            // Once the key exists, written by either branch, the conversion is skipped, which
            // keeps old users from being granted the XP twice.
            if (PlayerPrefs.HasKey(PrefsPresets.ExperienceCalculated))
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("PlayerPrefs.HasKey(PrefsPresets.ExperienceCalculated)");
                return;
            }
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("CalculateUserXP start");

            int allExperiency = 0;

            allExperiency += calculateAllPlanetsXP();
            allExperiency += calculateAllChelengesXP();
            allExperiency += calculateAllTrophyXP();
            allExperiency += calculateAllPartsXP();
            allExperiency += calculateAllEquipmentsXP();

            // The key is written only after the grant, so if AddExperienceForOldUsers throws, the
            // key stays absent and the next launch tries again.
            ExperienceManager.AddExperienceForOldUsers(new ExperienceItem (allExperiency), "old_user_convert_xp");
            PlayerPrefs.SetInt(PrefsPresets.ExperienceCalculated, allExperiency);
        }


        static int calculateAllPlanetsXP()
        {
            int allExperiency = 0;
            int tmpExp = 0;
            string str = "ExperiencyByContentConvertor.calculateAllPlanetsXP : \r\n";
            // Levels missing from CoreDataShop.AllLevelsInfo are skipped; each known level
            // contributes the XP its getExpByMeters assigns to the player's record mileage there.
            foreach (var curLevel in CoreData.AllLevel)
            {
                if (CoreDataShop.AllLevelsInfo.ContainsKey((Level.Level.LevelName)curLevel.Key))
                {
                    tmpExp = CoreDataShop.AllLevelsInfo[(Level.Level.LevelName)curLevel.Key].getExpByMeters(curLevel.Value.RecordMileage);
                    str += (Level.Level.LevelName)curLevel.Key + " : " + tmpExp + "exp\r\n";
                    allExperiency += tmpExp;
                }
            }
            str +=  "totalXP : " + allExperiency;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log(str);
            return allExperiency;
        }


        /// <summary>
        /// Хардкодно пересчитываем опыт за каждое пройденное полностью задание из Ежедневной миссии
        /// </summary>
        /// <returns>The all chelenges XP.</returns>
        static int calculateAllChelengesXP()
        {
            int allExperiency = 0;
            int tmpExp = 0;
            string str = "ExperiencyByContentConvertor.calculateAllChelengesXP : \r\n";
            ChallengeData.ChallengeStatus[] moonChelenges = CoreData.GameModes.Moon.ChallengeData.LevelsStatus;
            // Index i holds challenge i+1, and each COMPLETED one is worth (i+1) times
            // CHALLANGE_XP_COEF, truncated to int; with a coefficient of 10, completing challenges
            // 1 and 3 gives 10 + 30 = 40. This matches xpReward in
            // GameModeChallenges.ChallengeMissionOnEnable, so a converted player gets what a first
            // completion would have paid.
            for (int i = 0; i < moonChelenges.Length; i++)
            {
                if (moonChelenges[i] == ChallengeData.ChallengeStatus.COMPLETED)
                {
                    tmpExp = (int) ((i + 1) * ChallengeData.CHALLANGE_XP_COEF);
                    str += (i + 1) + "lvl : " + tmpExp + "exp\r\n";
                    allExperiency += tmpExp;
                }
            }

            str +=  "totalXP : " + allExperiency;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log(str);
            return allExperiency;
        }

        /// <summary>
        /// Хардкодно пересчитываем опыт за каждый выполненный трофей.
        /// </summary>
        static int calculateAllTrophyXP()
        {
            int allExperiency = 0;
            int tmpExp = 0;
            string str = "ExperiencyByContentConvertor.calculateAllTrophyXP : \r\n";
            foreach (var curTrophy in CoreDataShop.AllTrophyTask)
            {
                // Only COMPLETE trophies count; each adds its own configured Experience value.
                if (curTrophy.Value.State == BaseTrophyTask.TrophyTaskState.COMPLETE)
                {
                    tmpExp = curTrophy.Value.Experience.Value;
                    str += curTrophy.Key.ToString() + " : " + tmpExp + "exp\r\n";
                    allExperiency += tmpExp;
                }
            }

            str +=  "totalXP : " + allExperiency;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log(str);

            return allExperiency;
        }

        /// <summary>
        /// Хардкодно пересчитываем опыт игрока за каждую добавленную или изменённую деталь.
        /// </summary>
        static int calculateAllPartsXP()
        {
            int allExperiency = 0;
            int tmpExp = 0;
            string str = "ExperiencyByContentConvertor.calculateAllPartsXP : \r\n";
            // UserParts maps a part to how many are owned; a count of 3 sums
            // GetExperienceByAddPart(0), (1) and (2), so each additional copy can be worth a
            // different amount. Parts unknown to CoreDataShop.AllParts are skipped.
            foreach(var curParts in GamePartData.UserParts)
            {
                if (CoreDataShop.AllParts.ContainsKey(curParts.Key))
                {
                    for (int i = 0; i < curParts.Value; i++)
                    {
                        tmpExp = CoreDataShop.AllParts[curParts.Key].GetExperienceByAddPart(i);
                        str += curParts.Key.ToString() + " : " + tmpExp + "exp\r\n";
                        allExperiency += tmpExp;
                    }
                }
            }

            // PartsLevels works the same way for upgrades: a part at level 2 sums
            // GetExperienceByUpgradePart(0) and (1), the XP for reaching levels 1 and 2.
            foreach(var curParts in GamePartData.PartsLevels)
            {
                if (CoreDataShop.AllParts.ContainsKey(curParts.Key))
                {
                    for (int i = 0; i < curParts.Value; i++)
                    {
                        tmpExp = CoreDataShop.AllParts[curParts.Key].GetExperienceByUpgradePart(i);
                        str += curParts.Key.ToString() + " : " + (i + 1) + " lvl : " + tmpExp + "exp\r\n";
                        allExperiency += tmpExp;
                    }
                }
            }

            str +=  "totalXP : " + allExperiency;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log(str);

            return allExperiency;
        }

        /// <summary>
        /// Хардкодно пересчитываем опыт за каждый комплект элиментов, который бы куплен.
        /// </summary>
        static int calculateAllEquipmentsXP()
        {
            int allExperiency = 0;
            int tmpExp = 0;
            string str = "ExperiencyByContentConvertor.calculateAllEquipmentsXP : \r\n";
            // Iterates the purchase list rather than a set, so an ID listed twice is counted
            // twice; IDs not found in AllEquipComplect add nothing.
            foreach (var curComplectId in CoreDataShop.ListPurchasedEquipmentId)
            {
                if (CoreDataShop.AllEquipComplect.ContainsKey(curComplectId))
                {
                    tmpExp = CoreDataShop.AllEquipComplect[curComplectId].GetExperienceByEquipment().Value;
                    str += CoreDataShop.AllEquipComplect[curComplectId].Name + " : " + tmpExp + "exp\r\n";
                    allExperiency += tmpExp;
                }
            }
            str +=  "totalXP : " + allExperiency;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log(str);

            return allExperiency;
        }
    }
}
