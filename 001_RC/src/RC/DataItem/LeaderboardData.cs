/*
 * Models a leaderboard reply read with Newtonsoft.Json, mapped from snake_case keys. It holds the
 * player's own position, the entries just above and below, a winner carrying a rover build and
 * skin, and the top list. PositionWithRover decodes its Rover string into a 5 by 10 grid of part
 * info and its Skin string into a pack map, logging and falling back on bad data.
 * LevelConfigurations copies background sprite ids and the sprite collection out of a level's
 * config when constructed.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using RC.Level;
using UnityEngine;

namespace RC.DataItem
{
    public class LeaderboardData
    {
        #region Serialize Data
        [JsonProperty(PropertyName = "position_my")]
        public PositionExt Position_My;

        [JsonProperty(PropertyName = "position_up")]
        public NameResult Position_Up;

        [JsonProperty(PropertyName = "position_down")]
        public NameResult Position_Down;

        [JsonProperty(PropertyName = "winner")]
        public PositionWithRover Winner;

        /// <summary>
        /// Starts as an empty list, so a reply without "top" still gives an iterable list.
        /// </summary>
        [JsonProperty(PropertyName = "top")]
        public List<NameResult> Leaders = new List<NameResult>();
        #endregion


        public class NameResult
        {
            /// <summary>
            /// Required.Always makes deserialization throw when name is missing or null.
            /// </summary>
            [JsonProperty(PropertyName = "name", Required = Required.Always)]
            public string Name;

            [DefaultValue(0)]
            [JsonProperty(PropertyName = "result")]
            public int Result;

            /// <summary>
            /// DefaultValue only matters under Newtonsoft's DefaultValueHandling settings. The
            /// constructor's -1 is what an absent result_t or result_m actually leaves.
            /// </summary>
            [DefaultValue(-1)]
            [JsonProperty(PropertyName = "result_t")]
            public double ResultTime;

            [DefaultValue(-1)]
            [JsonProperty(PropertyName = "result_m")]
            public int ResultMileage;

            public NameResult()
            {
                ResultTime = -1;
                ResultMileage = -1;
            }
        }

        public class PositionExt : NameResult
        {
            /// <summary>
            /// Required like Name, so a position reply without a position fails to deserialize.
            /// </summary>
            [JsonProperty(PropertyName = "position", Required = Required.Always)]
            public int Position;
        }

        public class PositionWithRover : NameResult
        {
            [JsonProperty(PropertyName = "gc_id")]
            public string GC_ID;

            [JsonProperty(PropertyName = "rover", Required = Required.Always)]
            public string Rover;

            [JsonProperty(PropertyName = "skin")]
            public string Skin;

            /// <summary>
            /// Rover is a JSON array of strings, one per row, and each row holds "type:level"
            /// entries joined by "|". For ["3:1.5|7:2"], cell [0,0] gets type 3 at level 1.5 and
            /// cell [0,1] gets type 7 at level 2; every other cell stays null. Rows past 5 and
            /// entries past 10 are dropped, and an empty Rover returns null.
            /// </summary>
            public CoreData.CarConstructor.PartShortInfo[ , ] GetRoverParts()
            {
                CoreData.CarConstructor.PartShortInfo[ , ] roverPartTypeString = null;
                if (Rover == null || Rover.Length == 0)
                {
                    roverPartTypeString = null;
                }
                else
                {
                    roverPartTypeString = new CoreData.CarConstructor.PartShortInfo[5 , 10];
                }

                List<string> parts = new List<string>();

                JsonSerializerSettings jss_1 = new JsonSerializerSettings();
                jss_1.NullValueHandling = NullValueHandling.Ignore;

                try
                {
                    //Exception fired, becouse from dodgy network string contains characters with non-numeric type
                    parts = JsonConvert.DeserializeObject<List<string>>(Rover, jss_1);
                }
                catch (Exception exception)
                {
                    Debug.LogError("LeaderboardData.GetRoverParts : " + exception.Message);
                }

                // Covers the deserializer returning null, as it does for the JSON literal null.
                if (parts == null)
                {
                    parts = new List<string>();
                }

                if (parts.Count > 0)
                {
                    for (int i = 0; i < 5 && i < parts.Count; i++)
                    {
                        if (parts[i] == null)
                            continue;

                        string[] temp = parts[i].Split('|');

                        for (int j = 0; j < 10 && j < temp.Length; j++)
                        {
                            string[] partInfo = temp[j].Split(':');
                            int partTypeValue;
                            double partLevelValue;
                            // A malformed entry is logged and its cell left null. The level is
                            // parsed with the invariant culture, so "1.5" reads the same under any
                            // device locale.
                            if (partInfo.Length < 2
                                || !int.TryParse(partInfo[0], out partTypeValue)
                                || !double.TryParse(partInfo[1], NumberStyles.Float, CultureInfo.InvariantCulture, out partLevelValue))
                            {
                                Debug.LogError("LeaderboardData.GetRoverParts : part entry not converted: " + temp[j]);
                                continue;
                            }

                            // The number is cast without checking that PartType defines it.
                            CoreDataShop.PartType partType = (CoreDataShop.PartType) partTypeValue;
                            float partLevel = (float) partLevelValue;

                            roverPartTypeString[i , j] = new CoreData.CarConstructor.PartShortInfo(partType , partLevel);
                        }
                    }
                }
                return roverPartTypeString;
            }

            /// <summary>
            /// Skin is a JSON object keyed by pack type with integer values. An empty string gives
            /// an empty map, and any exception is logged and also yields an empty map.
            /// </summary>
            public Dictionary<CoreDataShop.EquipmentPackType , int> GetSkin()
            {
                try
                {
                    JsonSerializerSettings jss_1 = new JsonSerializerSettings();
                    jss_1.NullValueHandling = NullValueHandling.Ignore;

                    return Skin != String.Empty
                                    ? JsonConvert.DeserializeObject<Dictionary<CoreDataShop.EquipmentPackType , int>>(Skin
                                                                                                                    , jss_1)
                                    : new Dictionary<CoreDataShop.EquipmentPackType , int>();
                }
                catch ( Exception exc )
                {
                    Debug.LogError(exc.Message);
                    return new Dictionary<CoreDataShop.EquipmentPackType , int>();
                }
            }
        }
    }

    /// <summary>
    /// Takes a one-time copy of the background sprite ids, so later changes to the level's config
    /// are not reflected. BgSpriteCollectionData still refers to the same collection object.
    /// </summary>
    public class LevelConfigurations
    {
        //BackGround
        public int IdSkySlicedSprite;
        public int IdSkyObjectSprite;
        public int IdMd1Sprite;
        public int IdMd1SlicedSprite;
        public int IdMd2Sprite;
        public int IdMd2SlicedSprite;
        public int IdMd3Sprite;
        public int IdMd3SlicedSprite;

        public tk2dSpriteCollectionData BgSpriteCollectionData;

        /// <summary>
        /// Copies the sprite settings through SetSpriteConfig, so lvl.Config must be set at
        /// construction time.
        /// </summary>
        public LevelConfigurations(LevelInitial lvl)
        {
            SetSpriteConfig(lvl);
        }

        private void SetSpriteConfig(LevelInitial lvl)
        {
            IdSkySlicedSprite = lvl.Config.IdSkySlicedSprite;
            IdSkyObjectSprite = lvl.Config.IdSkyObjectSprite;
            IdMd1Sprite = lvl.Config.IdMd1Sprite;
            IdMd1SlicedSprite = lvl.Config.IdMd1SlicedSprite;
            IdMd2Sprite = lvl.Config.IdMd2Sprite;
            IdMd2SlicedSprite = lvl.Config.IdMd2SlicedSprite;
            IdMd3Sprite = lvl.Config.IdMd3Sprite;
            IdMd3SlicedSprite = lvl.Config.IdMd3SlicedSprite;
            BgSpriteCollectionData = lvl.Config.BgSpriteCollectrion;
        }
    }
}
