/*
 * Writes game progress and settings from in-memory state into Unity PlayerPrefs, using the
 * PlayerPrefsX helpers for arrays. Most writers read a static holder (CoreData, CoreDataShop,
 * CoreDataOptions, ChallengeData, GameModeTournament) and write one key, or one key family
 * suffixed with an id. Level records, part levels, part counts, purchased equipment, trophies and
 * unseen trophy tasks are also passed to CoreDataProtection.WriteCheckData under the same key, so
 * the stored value and its check string have to be written together. Level records are stored as
 * arrays of "tag=value" strings, and their record time points go under a separate key.
 */
namespace RC
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;
	using RC.DataItem;
	using RC.RoverPart;
	using RC.UI;
	using UnityEngine;


	public class CoreDataSaver {

		///<summary>
		/// Сохранение ресурсов на устройстве
		/// </summary>
		public static void SaveCurrentLevel() {
			// Дебаг-режим не сохраняется
			if (!CoreData.gameMode.Savable || CoreData.CurrentLevelIsNull()) { return;}

			// Сохранение списка уровней
			List<int> levelList = PlayerPrefsX.GetIntArray("AllLevels").OfType<int>().ToList();
			// Adds the level id only if it is absent, so the stored id list gets no duplicates
			// from this path; for example, [1, 2] with current level 3 becomes [1, 2, 3].
			if (!levelList.Contains(CoreData.CurrentLevel.levelID)) {
				levelList.Add(CoreData.CurrentLevel.levelID);
			}

			// Сохраняем информацию об уровнях в структуру данных
			LevelData tmpData = new LevelData(0, false, false);
		    // Mirrors the current level into a LevelData so that CoreData.AllLevel holds the same
		    // values that are persisted below.
		    tmpData.LevelId              = CoreData.CurrentLevel.levelID;
		    tmpData.Purchased            = CoreData.CurrentLevel.purchased;
		    tmpData.RecordMileage        = CoreData.CurrentLevel.recordMileage;
		    tmpData.RecordFlightTime     = CoreData.CurrentLevel.recordFlightTime;
		    tmpData.UserLevel            = CoreData.CurrentLevel.userLevel;
		    tmpData.MaxLenght            = CoreData.CurrentLevel.maxLevelLenght;
		    tmpData.CountOfTry           = CoreData.CurrentLevel.countOfTry;
		    tmpData.WasComplete          = CoreData.CurrentLevel.missionWasComplete;
		    tmpData.RecordTimePoint      = CoreData.CurrentLevel.RecordTimePoint;
		    tmpData.TotalRaceStarts      = CoreData.CurrentLevel.totalRaceStarts;
		    tmpData.TotalDeathsByGazoline= CoreData.CurrentLevel.totalDeathsByGazoline;
		    tmpData.TotalDeathsByPilotDown= CoreData.CurrentLevel.totalDeathsByPilotDown;
		    tmpData.TotalPartsWereBrake  = CoreData.CurrentLevel.totalPartsWereBrake;
		    tmpData.TotalFinishLevelCount= CoreData.CurrentLevel.totalFinishLevelCount;
		    tmpData.TotalCoinsCollected  = CoreData.CurrentLevel.totalCoinsCollected;
		    tmpData.TotalJerrycansCollected= CoreData.CurrentLevel.totalJerrycansCollected;
		    tmpData.TotalFlyTime         = CoreData.CurrentLevel.totalFlyTime;
		    tmpData.TotalDistanceTravelled=CoreData.CurrentLevel.totalDistanceTravelled;
		    tmpData.TotalDeliveredSkullFrame=CoreData.CurrentLevel.totalDeliveredSkullFrame;
		    tmpData.UnlockedByUserLevel = CoreData.CurrentLevel.unlockedByUserLevel;

			// Сохраняем информацию об уровнях PlayerPrefs-ы
			string[] levelData = new string[19];
			// Each entry is "tag=value", and the number before '=' names the field; the array
			// position does not follow tag order (index 3 holds tag 6, index 4 holds tag 2), so
			// anything reading these entries must match on the tag rather than on the index.
			levelData[0] = 1 + "=" + CoreData.CurrentLevel.levelID;
			levelData[1] = 3 + "=" + CoreData.CurrentLevel.recordMileage;
			levelData[2] = 4 + "=" + CoreData.CurrentLevel.recordFlightTime;
			levelData[3] = 6 + "=" + CoreData.CurrentLevel.userLevel;
			levelData[4] = 2 + "=" + CoreData.CurrentLevel.purchased;
			levelData[5] = 5 + "=" + CoreData.CurrentLevel.maxLevelLenght;
			levelData[6] = 7 + "=" + CoreData.CurrentLevel.countOfTry;
			levelData[7] = 8 + "=" + CoreData.CurrentLevel.missionWasComplete;


			levelData[8] = 10 + "=" + CoreData.CurrentLevel.totalRaceStarts;
			levelData[9] = 11 + "=" + CoreData.CurrentLevel.totalDeathsByGazoline;
			levelData[10]= 12 + "=" + CoreData.CurrentLevel.totalDeathsByPilotDown;
			levelData[11]= 13 + "=" + CoreData.CurrentLevel.totalPartsWereBrake;
			levelData[12]= 14 + "=" + CoreData.CurrentLevel.totalFinishLevelCount;
			levelData[13]= 15 + "=" + CoreData.CurrentLevel.totalCoinsCollected;
			levelData[14]= 16 + "=" + CoreData.CurrentLevel.totalJerrycansCollected;
			levelData[15]= 17 + "=" + CoreData.CurrentLevel.totalFlyTime;
			levelData[16]= 18 + "=" + CoreData.CurrentLevel.totalDistanceTravelled;
			levelData[17]= 19 + "=" + CoreData.CurrentLevel.totalDeliveredSkullFrame;
            levelData[18] = 20 + "=" + CoreData.CurrentLevel.unlockedByUserLevel;

			// Сохраняем информацию в память устройства
			CoreData.AllLevel[CoreData.CurrentLevel.levelID] = tmpData;
			// The in-memory AllLevel entry is updated first, then the id list and its check
			// string, which is the list length; the [1, 2, 3] example gives "3".
			PlayerPrefsX.SetIntArray("AllLevels", levelList.ToArray());
			CoreDataProtection.WriteCheckData("AllLevels", levelList.Count.ToString());

			PlayerPrefsX.SetStringArray(
			    "Level_" + CoreData.CurrentLevel.levelID, 
			    levelData);
			// The check string joins the entries for tags 1, 3, 4, 2 and 8 with no separator; for
			// level 7 it starts with "1=7" followed at once by "3=" and the mileage.
			CoreDataProtection.WriteCheckData("Level_" + CoreData.CurrentLevel.levelID, levelData[0].ToString()+levelData[1].ToString()+levelData[2].ToString()+levelData[4].ToString()+levelData[7].ToString());

            //save RecordTimePoint points
            List<double> tempRecordTimePoint = CoreData.CurrentLevel.RecordTimePoint;
            // Record time points go under their own key as one string per double, formatted by
            // double.ToString, so the count of strings equals the count of points.
            List<string> recordTPStr = new List<string>();
            foreach (double time in tempRecordTimePoint)
                recordTPStr.Add(time.ToString());
            PlayerPrefsX.SetStringArray("RecordTimePoints_" + CoreData.CurrentLevel.levelID, recordTPStr.ToArray());

		}

        /// <summary>
        /// Сохранить информацию об указанном уровне
        /// </summary>
        public static void SaveLevelByID(int levelID) {
            // Returns silently when the level has no in-memory LevelData, because every value
            // written below comes from that entry.
            if (!CoreData.AllLevel.ContainsKey(levelID)) return;

            // Keeps the id list free of duplicates in the same way as SaveCurrentLevel, so calling
            // either method for the same level does not repeat its id.
            List<int> levelList = PlayerPrefsX.GetIntArray("AllLevels").OfType<int>().ToList();
            if (!levelList.Contains(levelID))
            {
                levelList.Add(levelID);
            }

            // Сохраняем информацию об уровнях PlayerPrefs-ы
            string[] levelData = new string[] {
			                      1 + "=" + CoreData.AllLevel[levelID].LevelId,
			                      3 + "=" + CoreData.AllLevel[levelID].RecordMileage,
			                      4 + "=" + CoreData.AllLevel[levelID].RecordFlightTime,
			                      6 + "=" + CoreData.AllLevel[levelID].UserLevel,
			                      2 + "=" + CoreData.AllLevel[levelID].Purchased,
			                      5 + "=" + CoreData.AllLevel[levelID].MaxLenght,
			                      7 + "=" + CoreData.AllLevel[levelID].CountOfTry,
			                      8 + "=" + CoreData.AllLevel[levelID].WasComplete,
			                      10 + "=" + CoreData.AllLevel[levelID].TotalRaceStarts,
			                      11 + "=" + CoreData.AllLevel[levelID].TotalDeathsByGazoline,
			                      12 + "=" + CoreData.AllLevel[levelID].TotalDeathsByPilotDown,
			                      13 + "=" + CoreData.AllLevel[levelID].TotalPartsWereBrake,
			                      14 + "=" + CoreData.AllLevel[levelID].TotalFinishLevelCount,
			                      15 + "=" + CoreData.AllLevel[levelID].TotalCoinsCollected,
			                      16 + "=" + CoreData.AllLevel[levelID].TotalJerrycansCollected,
			                      17 + "=" + CoreData.AllLevel[levelID].TotalFlyTime,
			                      18 + "=" + CoreData.AllLevel[levelID].TotalDistanceTravelled,
			                      19 + "=" + CoreData.AllLevel[levelID].TotalDeliveredSkullFrame,
                                  20 + "=" + CoreData.AllLevel[levelID].UnlockedByUserLevel,
			                  };

            // Сохраняем информацию в память устройства
            PlayerPrefsX.SetIntArray("AllLevels", levelList.ToArray());
            // As in SaveCurrentLevel, the check string for the id list is its element count.
            CoreDataProtection.WriteCheckData("AllLevels", levelList.Count.ToString());

            PlayerPrefsX.SetStringArray(
                "Level_" + levelID,
                levelData);
            // Guards the reads of indices 0 to 7 used by the check string; the entries use the
            // same layout as in SaveCurrentLevel, so both writers produce identical check input
            // for identical data.
            if (levelData.Count() > 7)
            {
                CoreDataProtection.WriteCheckData("Level_" + levelID, 
                        levelData[0].ToString() + levelData[1].ToString() + levelData[2].ToString() 
                        + levelData[4].ToString() + levelData[7].ToString());
            }
            //save RecordTimePoint points
            List<double> tempRecordTimePoint = CoreData.AllLevel[levelID].RecordTimePoint;
            // Reads the time points from the stored LevelData rather than from
            // CoreData.CurrentLevel.
            List<string> recordTPStr = new List<string>();
            foreach (double time in tempRecordTimePoint)
                recordTPStr.Add(time.ToString());
            PlayerPrefsX.SetStringArray("RecordTimePoints_" + levelID, recordTPStr.ToArray());
        }

        /// <summary>
        /// Сохраняет улучшение для запчасти.
        /// </summary>
        public static void SaveProperty(int objectID) 
        {
            // Casts the raw id to PartType without any range check; the enum overload does the
            // existence check.
            SaveProperty((CoreDataShop.PartType)objectID);
        }

        public static void SaveProperty(CoreDataShop.PartType typeOfObject) 
        {
            // A part with no entry in PartsLevels is logged and skipped, so nothing is written and
            // no check data is created for it.
            if (!RC.RoverPart.GamePartData.PartsLevels.ContainsKey(typeOfObject))
            {
                Debug.LogError("CoreDataSaver.SaveProperty : Can't save property about " + typeOfObject + " because PartsLevels haven't info about this part.");
                return;
            }
            String PP_key = "PropPart_" + (int)typeOfObject;
            // The level is stored as a plain int under "PropPart_" plus the numeric part type, and
            // the check string is that same number as text.
            PlayerPrefs.SetInt(PP_key, (GamePartData.PartsLevels[typeOfObject]));
            CoreDataProtection.WriteCheckData(PP_key, GamePartData.PartsLevels[typeOfObject].ToString());
        }

        public static void SaveCoins() 
        {
		}




		/// <summary>
		/// Сохранение деталей на устройстве
		/// </summary>
		public static void SavePart(CoreDataShop.PartType type, int count) {
		    // Stores the count as given, without reading the existing value, so callers pass the
		    // new total rather than a delta.
		    String PP_key = "Part_" + (int)type;
			PlayerPrefs.SetInt(PP_key, (count));
			CoreDataProtection.WriteCheckData(PP_key, count.ToString());
		}

	    public static void SaveIsPartNew(CoreDataShop.PartType type, bool isNew)
	    {
            // Stores the inverse of isNew under a "viewed" key: isNew true writes 0 and false
            // writes 1.
            PlayerPrefs.SetInt("IsPartViewed_" + ((int)type), Convert.ToInt32(!isNew));
	    }



        /// <summary>
        /// Соранить вкл/выкл звуковых эффектов
        /// </summary>
        public static void SaveSoundEffectState() {
            // Booleans are stored as 0 or 1 through Convert.ToInt32.
            PlayerPrefs.SetInt("SoundEffect", Convert.ToInt32(CoreDataOptions.soundEffectActive));
		}

        /// <summary>
        /// Соранить вкл/выкл музыкального звука
        /// </summary>
        public static void SaveSoundMusicState() {
            PlayerPrefs.SetInt("SoundMusic", Convert.ToInt32(CoreDataOptions.soundMusicActive));
		}

        /// <summary>
        /// Сохранение вкл/выкл записи роликов
        /// </summary>
        public static void SaveEveryplayRecordingState() {
            PlayerPrefs.SetInt("EveryplayRecording", Convert.ToInt32(CoreDataOptions.EveryplayEnable));
		}

	    public static void SavePurchasedEquipment()
	    {
            // The check string is every id concatenated with no separator in list order; for ids
            // [3, 12] it is "312".
            PlayerPrefsX.SetIntArray("PurchasedEquipment", CoreDataShop.ListPurchasedEquipmentId.ToArray());
			string hashFunc = string.Empty;
			foreach (int value in CoreDataShop.ListPurchasedEquipmentId)
			{
				hashFunc += value.ToString();
			}
            CoreDataProtection.WriteCheckData("PurchasedEquipment", hashFunc);
	    }

	    public static void SaveUseEquipment()
	    {
	        var tmp = new List<string>();

	        // Each active pack entry becomes "enumInt:value"; for example, a key whose enum value
	        // is 4 is written as "4:" followed by the value's ToString.
	        foreach (var kvp in CoreDataShop.ActiveEquipmentPack)
	            tmp.Add(((int)kvp.Key) + ":" + kvp.Value);

            PlayerPrefsX.SetStringArray("UseEquipment", tmp.ToArray());
	    }

        /// <summary>
        /// Сохранить конкретное улучшение как просмотренное (или нет, если isNew)
        /// </summary>
        public static void SaveIsEquipmentNew(int equipmentId, bool isNew)
	    {
            // As with parts, the flag is inverted: a new item is stored as not viewed (0).
            PlayerPrefs.SetInt("IsEquipmentViewed_" + equipmentId, Convert.ToInt32(!isNew));
	    }



        #region GameStatistic

		public static void SaveGameStopwatch() {
            // TotalGameTime is stored through ToString, so reading it back depends on parsing that
            // same text format.
            PlayerPrefs.SetString("GameStopwatch", CoreData.MainData.TotalGameTime.ToString());
		}

        public static void SaveCountOfRace() {
            PlayerPrefs.SetInt("countOfRacing", CoreData.MainData.CountOfRacing);
        }

        public static void SaveTotalCountOfRace() {
            PlayerPrefs.SetInt("totalCountOfRace", CoreData.MainData.TotalRaceCount);
	    }

        public static void SaveCountOfClosingRateMeSplash() {
            PlayerPrefs.SetInt("countOfClosingRateMeSplash", CoreData.MainData.CountOfClosingRateMeSplash);
        }

        public static void SaveCountOfStartingGame() {
            PlayerPrefs.SetInt("countOfStartingGame", CoreData.MainData.CountOfStartingGame);
        }

        public static void SaveFirstLaunchDate() {
            // DateTime.ToString uses the current culture's format, so the stored text must be
            // parsed with compatible culture settings.
            PlayerPrefs.SetString("FirstLaunchDate", CoreData.MainData.FirstLaunchDate.ToString());
		}

        public static void SaveSeqLocationFinish() {
            PlayerPrefs.SetInt("seqLocationFinish", CoreData.MainData.SeqLocationFinish);
        }

        public static void SaveSeqiAP() {
            PlayerPrefs.SetInt("SeqiAP", CoreData.MainData.SeqiAP);
        }

        public static void SaveMoneyiAP() {
            PlayerPrefs.SetInt("MoneyiAP", CoreData.MainData.MoneyiAP);
        }

        public static void SaveConstructedRovers() {
            // Stores the hash strings as they are, in list order; no check data is written for
            // them.
            var roverHashes = CoreData.MainData.constructedRoverHashes.ToArray();
            PlayerPrefsX.SetStringArray("ConstructedRovers", roverHashes);
        }

        public static void SaveConstructionZone() {
            // When the preloaded zone is clear, nothing is written, so a previously stored zone
            // stays in place.
            if (CoreData.CarConstructor.PreloadedRoverZoneIsClear)
            {
                return;
            }
            List<string> roverZone = CoreData.CarConstructor.GetRoverZoneList();
            PlayerPrefsX.SetStringArray("ConstructionZone", roverZone.ToArray());
        }

        /// <summary>
        /// Does the same as the parameterless overload but writes to a key chosen by the caller,
        /// which allows several saved zones to exist side by side.
        /// </summary>
        public static void SaveConstructionZone(string SlotKey) 
        {
            if (CoreData.CarConstructor.PreloadedRoverZoneIsClear)
            {
                return;
            }
            var roverZone = CoreData.CarConstructor.GetRoverZoneList();
            PlayerPrefsX.SetStringArray(SlotKey, roverZone.ToArray());
        }

        /// <summary>
        /// Сохраняем общее кол-во попыток, сделанных во всех дневных миссиях
        /// </summary>
        public static void SaveMoonMissionsTotalCountOfTry() {
			PlayerPrefsX.SetIntArray("DailyTotalCountOfTry", ChallengeData.TotalCountOfTry);
		}

		/// <summary>
		/// Сохраняем общее кол-во лайвов, купленное в игре за все время
		/// </summary>
		public static void SaveMoonTodayLiveBoughtCount() {
			PlayerPrefs.SetInt("TodayLiveBoughtCount",ChallengeData.TodayLiveBoughtCount);
		}

        /// <summary>
        /// Сохраняем результат выполнения всех уровней в указанной дневной миссии
        /// </summary>
        /// <param name="key">Ключ для сохранения</param>
        /// <param name="isLevelComplete">Результаты выполнения всех уровней</param>
		public static void SaveChallengLevels(string key, ChallengeData.ChallengeStatus[] isLevelComplete) {
            // Each challenge status is stored as its underlying enum int, one per level, in array
            // order.
            PlayerPrefsX.SetIntArray(key, Array.ConvertAll(isLevelComplete, value => (int)value));
		}

	    public static void SaveTournamentLives() {
            PlayerPrefs.SetInt("TourneyAttempts", GameModeTournament.TourneyData.Attempts);
	    }

        #endregion


    public static void SaveCurrentTime(){
            // Stores the device UTC time as culture-formatted text.
            PlayerPrefs.SetString("currentTimeState", DateTime.UtcNow.ToString());
            
            // When NTP is not usable, the validated-time key is deleted so that no value from an
            // earlier call remains next to the new device time.
            if (NTP.IsOk)
                PlayerPrefs.SetString("LocalTimeWasValid",
                    NTP.Instance.DateNow.ToString());
            else
                PlayerPrefs.DeleteKey("LocalTimeWasValid");
            
          }
        /// <summary>
        /// Преобразовывает массив RoverZone в строку
        /// </summary>
        private static string roverZoneToString() {
            // Produces five row strings joined by '#', in the form "row0#row1#row2#row3#row4",
            // with each row built from ten "type:rotation|" tokens.
            var arrStrBuilder = new List<string>();
            // The zone is read as 5 rows by 10 columns; empty cells are written as the None
            // type with top rotation, so every row has exactly 10 "type:rotation|" tokens.
            for (int y = 0; y < 5; y++) {
                string strBuilder = string.Empty;
                for (int x = 0; x < 10; x++) {
                    if (CoreData.CarConstructor.PreloadedRoverZone[y, x] == null) {
                        strBuilder += ((int)CoreDataShop.PartType.None + ":" + (int) RoverPartRotatePosition.top + "|");
                        continue;
                    }
                    // A filled cell writes its part type and rotation as enum ints, using the same
                    // token shape as an empty cell.
                    strBuilder += (int)CoreData.CarConstructor.PreloadedRoverZone[y, x].ObjectType + ":" +
                                  (int)CoreData.CarConstructor.PreloadedRoverZone[y, x].RotatePosition + "|";
                }
                arrStrBuilder.Add(strBuilder);
            }

            return string.Join("#", arrStrBuilder.ToArray());
            
        }



        /// <summary>
        /// Пишет необходимую информацию в существующий Xml-елемент
        /// </summary>
        /// <param name="container">Main Element</param>
        /// <param name="nameOfTag">Name of Tag</param>
        /// <param name="levelId">Id of level</param>
        /// <param name="nameOfAttribute">Name of Attribute</param>
        /// <param name="value">Value of New Attribute</param>
        private static void saveAsAttribute(XElement container, string nameOfTag, int levelId, string nameOfAttribute, string value) {
            // Matches direct children on their "id" attribute, whatever their tag name; each child
            // must have an "id" attribute with an integer value, or the lookup or Convert.ToInt32
            // throws.
            foreach (XElement el in container.Elements())
                if (Convert.ToInt32( el.Attribute("id").Value ) == levelId) {
                    // Only the first match is updated, and that child must already have the named
                    // attribute, because XElement.Attribute returns null when the attribute is
                    // missing.
                    el.Attribute(nameOfAttribute).Value = value;
                    return;
                }

            // With no match, a new element holding just the id and this one attribute is appended
            // to the container.
            XElement totalCoinCollected = new XElement(nameOfTag, new XAttribute("id", levelId),
                                                       new XAttribute(nameOfAttribute, value));
            container.Add(totalCoinCollected);
        }

		public static void SaveDailyMission(int dailyMissionIndex) {}

		public static void SaveAsteroidMission(int asteroidMissionIndex,
		                                       Dictionary<CoreDataShop.PartType, int> parts) {}


        /// <summary>
        /// Сохраняет оригинальную чековую информацию
        /// </summary>
        public static void SaveReceipt(string receipt) {

            // The counter starts at 0 when unset and is incremented before use, so the first
            // receipt goes to "TransactionReceipt_1" and the counter is then stored as 1.
            int recIndex = PlayerPrefs.GetInt("TransactionReceiptIndex", 0);

		    recIndex++;
            // The receipt is written before the counter, so each stored counter value points to a
            // receipt key that has already been written.
            PlayerPrefs.SetString("TransactionReceipt_" + recIndex, receipt);
            PlayerPrefs.SetInt("TransactionReceiptIndex", recIndex);
        }

        /// <summary>
        /// Устанавливает текущую дату участия в specialEvent по его имени. Сохранение идет только если текущая дата > сохраненной.
        /// </summary>
        /// <param name="eventName"></param>
        public static void SetLastJoinDateByEventName(string eventName)
        {
            // Uses local time, not UTC, so the stored join date is local.
            DateTime currDateTime = System.DateTime.Now;
            DateTime lastJoinDate = CoreDataLoader.GetLastJoinDateByEventName(eventName);

            // Writes only when the current time is strictly later than the stored date, so the
            // date never moves backwards.
            if (currDateTime.CompareTo(lastJoinDate) > 0)
            {
                PlayerPrefs.SetString("SpecialEventLastJoinDate_" + eventName, currDateTime.ToString());
            }

        }


        /// <summary>
        /// Устанавливает награды по окончанию specialEvent для игрока
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="lootsID"></param>
        public static void SetLootsByEventName(string eventName, Dictionary<string, bool> lootsID)
        {
            // Only the dictionary keys are stored; the bool values are dropped.
            string[] lootsArr = lootsID.Keys.ToArray<string>();
            PlayerPrefsX.SetStringArray("SpecialEvent_" + eventName, lootsArr);
        }


        /// <summary>
        /// Устанавливает окончание specialEvent по истечения времени 
        /// </summary>
        /// <param name="eventName"></param>
        public static void SetCompletedEvent(string eventName)
        {
            // Marks each event once: the in-memory list gets the name and the whole list is
            // rewritten, while a duplicate name changes nothing.
            if (!CoreData.CompletedSpecialEvents.Contains(eventName))
            {
                CoreData.CompletedSpecialEvents.Add(eventName);
                PlayerPrefsX.SetStringArray("SpecialEvents", CoreData.CompletedSpecialEvents.ToArray<string>());
            }
        }


        /// <summary>
        /// Заметки об отображенных в игре на старте SpecialEvents 
        /// </summary>
        /// <param name="eventName"></param>
        public static void SetNotifiedSpecialEventOnStart(string eventName)
        {
            // Starts from the stored list returned by the loader rather than from an in-memory
            // copy, then rewrites the full list only when the name is new.
            List<string> showedEvent = CoreDataLoader.GetNotifiedSpecialEventsOnStart();
            if (!showedEvent.Contains(eventName))
            {
                showedEvent.Add(eventName);
                PlayerPrefsX.SetStringArray("SpecialEventsStartNotify", showedEvent.ToArray<string>());
            }
        }

        /// <summary>
        /// Сохраняет определенное достижение по его ID
        /// </summary>
        public static void SetTrophyData(TrophyData trData)
        {
            // Stores a single "1=state" entry, with the state as its enum int; for example, a
            // state of 2 gives "1=2", and that same text is the check string.
            string[] trophyData = new string[] {
                        1 + "=" + (int)trData.State
                        };
            PlayerPrefsX.SetStringArray(
                "Trophy_" + trData.ID.ToString(),
                trophyData);
            CoreDataProtection.WriteCheckData("Trophy_" + trData.ID.ToString(), trophyData[0].ToString());
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CoreDataSaver.SetTrophyData : " + trData.Name + " success");
        }

        /// <summary>
        /// Сохраняет состояние определенного таска по его ID
        /// </summary>
        public static void SetTrophyTaskData(BaseTrophyTask trTskData)
        {
            // Uses the same layout as trophies but keyed by the task id's enum int, so the check
            // string for a task in state 1 is "1=1".
            string[] trophyTaskData = new string[] {
                        1 + "=" + (int)trTskData.State
                        };
            PlayerPrefsX.SetStringArray(
                "TrophyTask_" + ((int)trTskData.ID).ToString(),
                trophyTaskData);
            CoreDataProtection.WriteCheckData("TrophyTask_" + ((int)trTskData.ID).ToString(), trophyTaskData[0].ToString());
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CoreDataSaver.SetTrophyTaskData : " + trTskData.ID + " success");
        }

        /// <summary>
        /// Сохраняет состояние NotShowedTrophyTasks
        /// </summary>
        public static void SetNotShowedTrophyTasks(List<CoreDataShop.TrophyTask> notShowedTasks)
        {
            string hashFuncNotShowedTrophyTasks = string.Empty;
            // The check string concatenates the task ints with no separator; an empty list gives
            // an empty check string and an empty stored array.
            foreach (CoreDataShop.TrophyTask task in notShowedTasks)
            {
                hashFuncNotShowedTrophyTasks += (int)task;
            }
            // The stored array and the check string are built from the same list in the same
            // order, so they stay consistent.
            PlayerPrefsX.SetIntArray("TrophiesNotShowedYet", Array.ConvertAll(notShowedTasks.ToArray(), value => (int)value));
            CoreDataProtection.WriteCheckData("TrophiesNotShowedYet", hashFuncNotShowedTrophyTasks);
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CoreDataSaver.SetTrophyTasks : success");
        }
    }
}
