/*
 * Serializable data describing a part: its shop part type, whether it is the cabin, and a mood
 * resistance vector that defaults to (1, 1). Each value has a plain get/set property with no
 * checks. PartPhysics reads IsCabin to decide whether a broken part downs the pilot.
 */
namespace RC.CarElement
{
    using System;
    using UnityEngine;

    [Serializable]
    public class PartInfo
    {
        [SerializeField]
        private CoreDataShop.PartType type;
        [SerializeField]
        private bool isCabin;
        [SerializeField]
        private Vector2 moodResistance = Vector2.one;

        public CoreDataShop.PartType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public bool IsCabin
        {
            get
            {
                return isCabin;
            }

            set
            {
                isCabin = value;
            }
        }

        public Vector2 MoodResistance
        {
            get
            {
                return moodResistance;
            }

            set
            {
                moodResistance = value;
            }
        }
    }
}
