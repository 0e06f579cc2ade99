using System;
using UnityEngine;

namespace RC.Level
{
    /// <summary>
    /// Per-scene settings of a level, set in the scene on LevelInitial: the background sprite ids
    /// and collection, and the heights beyond which the rover is lost.
    /// </summary>
    [Serializable]
    public class LevelConfig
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

        public tk2dSpriteCollectionData BgSpriteCollectrion;

        /// <summary>Altitude above which the rover is out of the level (CarBlackBox.TopCriticalAltitude).</summary>
        public float LevelTopPosition = 30.0f;
        /// <summary>Altitude below which the rover is out of the level (CarBlackBox.BottomCriticalAltitude).</summary>
        public float LevelBottomPosition = -20.0f;
    }
}
