/*
 * Describes one timed game event. It holds the activation day, a duration, a description key, a
 * banner sprite id, an EventType effect and an EventTarget area. It can also hold at most one list
 * of affected equipment, parts, part categories or plane categories. The six-argument constructor
 * sets the shared fields, and each list overload chains to it and stores one list. Each
 * single-item overload wraps its item in a one-element list and chains to the matching list
 * overload, so the other three lists stay null. Coupon reads the target and type to double
 * roulette spins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RC;
using RC.UI;
using RC.DataItem;

namespace RC.DataItem
{
    public class GameEvent
    {
        public enum EventTarget
        {
            None,
            Ad,
            Location,
            LevelEnd,
            PlaneCategory,
            Roulette,
            Daily,
            Loots,
            Upgrade
        }

        public enum EventType
        {
            None,
            DoubleCount,
            Discount25
        }

        /// <summary>
        /// Stored as given; nothing here compares it to the current day or applies the duration.
        /// </summary>
        int dayActivated;
        TimeSpan duration;
        string descriptionCode;
        int spriteBannerID;
        EventType eventType;
        EventTarget eventTarget;
        /// <summary>
        /// Only the list passed to a constructor is set; the others remain null, so readers must
        /// check for null.
        /// </summary>
        List<EquipmentData> equipments;
        List<CoreDataShop.PartType> parts;
        List<CoreDataShop.PartCategory> partCategoryes;
        List<PlaneGetEquipment.PlaneCategory> planeCategoryes;

        /// <summary>
        /// Base constructor, which leaves all four lists null.
        /// </summary>
        public GameEvent(int dayActivated, TimeSpan duration, string descriptionCode, int spriteBannerID, EventType eventType,
                         EventTarget eventTarget)
        {
            this.dayActivated = dayActivated;
            this.duration = duration;
            this.descriptionCode = descriptionCode;
            this.spriteBannerID = spriteBannerID;
            this.eventType = eventType;
            this.eventTarget = eventTarget;
        }

        /// <summary>
        /// Keeps the caller's list reference, so later changes to that list show through
        /// Equipments.
        /// </summary>
        public GameEvent(int dayActivated, TimeSpan duration, string description, int spriteBannerID, EventType eventType,
                         EventTarget eventTarget, List<EquipmentData> equipments) : this(
            dayActivated, duration, description, spriteBannerID, eventType, eventTarget)
        {
            this.equipments = equipments;
        }

        /// <summary>
        /// Only the PartCategoryes getter reads this list; no method here searches it.
        /// </summary>
        public GameEvent(int dayActivated, TimeSpan duration, string description, int spriteBannerID, EventType eventType,
                         EventTarget eventTarget, List<CoreDataShop.PartCategory> partCategoryes) : this(
            dayActivated, duration, description, spriteBannerID, eventType, eventTarget)
        {
            this.partCategoryes = partCategoryes;
        }

        public GameEvent(int dayActivated, TimeSpan duration, string description, int spriteBannerID, EventType eventType,
                         EventTarget eventTarget, List<PlaneGetEquipment.PlaneCategory> planeCategoryes) : this(
            dayActivated, duration, description, spriteBannerID, eventType, eventTarget)
        {
            this.planeCategoryes = planeCategoryes;
        }

        public GameEvent(int dayActivated, TimeSpan duration, string description, int spriteBannerID, EventType eventType,
                 EventTarget eventTarget, List<CoreDataShop.PartType> parts) : this(
    dayActivated, duration, description, spriteBannerID, eventType, eventTarget)
        {
            this.parts = parts;
        }

        /// <summary>
        /// Wraps the single item in a new one-element list; a null item becomes a list holding one
        /// null.
        /// </summary>
        public GameEvent(int dayActivated, TimeSpan duration, string description, int spriteBannerID, EventType eventType,
                         EventTarget eventTarget, EquipmentData equipmens) : this(dayActivated, duration, description, spriteBannerID,
                eventType, eventTarget, new List<EquipmentData>() { equipmens })
        {
        }

        public GameEvent(int dayActivated, TimeSpan duration, string description, int spriteBannerID, EventType eventType,
                         EventTarget eventTarget, CoreDataShop.PartCategory partCategory) : this(dayActivated, duration,
                description, spriteBannerID, eventType, eventTarget, new List<CoreDataShop.PartCategory>() { partCategory })
        {
        }

        public GameEvent(int dayActivated, TimeSpan duration, string description, int spriteBannerID, EventType eventType,
                 EventTarget eventTarget, PlaneGetEquipment.PlaneCategory planeCategory) : this(dayActivated, duration,
        description, spriteBannerID, eventType, eventTarget, new List<PlaneGetEquipment.PlaneCategory>() { planeCategory })
        {
        }

        public GameEvent(int dayActivated, TimeSpan duration, string description, int spriteBannerID, EventType eventType,
                         EventTarget eventTarget, CoreDataShop.PartType part) : this(dayActivated, duration, description, spriteBannerID,
                eventType, eventTarget, new List<CoreDataShop.PartType>() { part })
        {
        }

        public int DayActivated
        {
            get
            {
                return dayActivated;
            }
        }

        public TimeSpan Duration
        {
            get
            {
                return duration;
            }
        }

        public string DescriptionCode
        {
            get
            {
                return descriptionCode;
            }
        }

        public int SpriteBannerID
        {
            get
            {
                return spriteBannerID;
            }
        }

        /// <summary>
        /// Read together with CurrentEventTarget to decide whether the effect applies to a given
        /// area.
        /// </summary>
        public EventType CurrentEventType
        {
            get
            {
                return eventType;
            }
        }

        public EventTarget CurrentEventTarget
        {
            get
            {
                return eventTarget;
            }
        }

        /// <summary>
        /// Returns the stored list itself, or null when the event was not built with equipment.
        /// </summary>
        public List<EquipmentData> Equipments
        {
            get
            {
                return equipments;
            }
        }

        public List<CoreDataShop.PartType> Parts
        {
            get
            {
                return parts;
            }
        }

        public List<CoreDataShop.PartCategory> PartCategoryes
        {
            get
            {
                return partCategoryes;
            }
        }

        public List<PlaneGetEquipment.PlaneCategory> PlaneCategoryes
        {
            get
            {
                return planeCategoryes;
            }
        }

        /// <summary>
        /// Linear scan of parts. It is valid only for events built with a part or part list, since
        /// parts is null otherwise and Count throws.
        /// </summary>
        public bool HasPart(CoreDataShop.PartType partType)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i] == partType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan over plane categories. planeCategoryes must have been set by a plane category
        /// constructor, otherwise this throws.
        /// </summary>
        public bool HasCategory(PlaneGetEquipment.PlaneCategory planeCategory)
        {
            for (int i = 0; i < planeCategoryes.Count; i++)
            {
                if (planeCategoryes[i] == planeCategory)
                {
                    return true;
                }
            }
            return false;
        }

    }

}
