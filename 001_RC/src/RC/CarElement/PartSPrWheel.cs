/*
 * Describes a wheel part. It holds scene transforms for the wheel, its engine, background and
 * anchor, a struct of driving stats, a suspension settings object, and a per-level upgrade
 * increment. Upgrading adds the increment times the level to every stat, including consumption.
 * The buff scales every stat except consumption by a percentage. Other code reads the stats
 * through the Properties and SuspensionProperties getters.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class PartSPrWheel : PartSpecialProperties
    {

        /// <summary>
        /// Four driving stats. The constructor takes consumption third and maxTorque fourth, which
        /// differs from the field order. Both operators pass their arguments in the constructor's
        /// order.
        /// </summary>
        [System.Serializable]
        public struct WheelSpecialProperties
        {
            [SerializeField]
            private float maxRPM;
            [SerializeField]
            private float acceleration;
            [SerializeField]
            private float maxTorque;
            [SerializeField]
            private float consumption;

            public WheelSpecialProperties(float maxRPM, float acceleration, float consumption, float maxTorque)
            {
                this.maxRPM = maxRPM;
                this.acceleration = acceleration;
                this.consumption = consumption;
                this.maxTorque = maxTorque;
            }

            public float MaxRPM { get => maxRPM; set => maxRPM = value; }
            public float Acceleration { get => acceleration; set => acceleration = value; }
            public float MaxTorque { get => maxTorque; set => maxTorque = value; }
            public float Consumption { get => consumption; set => consumption = value; }

            public static WheelSpecialProperties operator +(WheelSpecialProperties v1, WheelSpecialProperties v2)
            {
                // Adds each of the four stats separately. The arguments follow the constructor
                // order: MaxRPM, Acceleration, Consumption, then maxTorque.
                return new WheelSpecialProperties(v1.MaxRPM + v2.MaxRPM, v1.Acceleration + v2.Acceleration, v1.Consumption + v2.Consumption, v1.maxTorque + v2.maxTorque);
            }

            public static WheelSpecialProperties operator *(WheelSpecialProperties v1, int v2)
            {
                // Scales all four stats, including consumption, by the integer level.
                return new WheelSpecialProperties(v1.MaxRPM * v2, v1.Acceleration * v2, v1.Consumption * v2, v1.maxTorque *v2);
            }

            public override string ToString()
            {
                return "WheelSpecialProperties (MaxRPM: " + this.maxRPM + " Acceleration: " + this.acceleration + "Consumption: " + this.consumption + "MaxTorque: " + MaxTorque + ")";
            }
        }

        [SerializeField]
        private Transform wheelTransform;
        [SerializeField]
        private Transform engineTransform;
        [SerializeField]
        private Transform bgTransform;
        [SerializeField]
        private Transform anchorWheelTransform;
        [SerializeField]
        private WheelSpecialProperties properties;
        [SerializeField]
        private WheelSuspensionProperties suspensionProperties;
        [SerializeField]
        private WheelSpecialProperties upgradeCoeff;

        /// <summary>
        /// This is a class, not a struct, so the SuspensionProperties getter hands out a shared
        /// reference. Writing through its setters changes this part's settings. In the defaults,
        /// the free zone from -0.1 to 0.1 lies inside the range from the bottom at -0.3 to the top
        /// at 0.5.
        /// </summary>
        [System.Serializable]
        public class WheelSuspensionProperties
        {
            [SerializeField]
            float top_wheel_position = 0.5f;
            [SerializeField]
            float bottom_wheel_position = -0.3f;
            [SerializeField]
            float free_wheel_zone_top = 0.1f;
            [SerializeField]
            float free_wheel_zone_bottom = -0.1f;
            [SerializeField]
            float max_spring = 4.5f;
            [SerializeField]
            float max_damper = 1f;

            public float TOP_WHEEL_POSITION { get => top_wheel_position; set => top_wheel_position = value; }
            public float BOTTOM_WHEEL_POSITION { get => bottom_wheel_position; set => bottom_wheel_position = value; }
            public float FREE_WHEEL_ZONE_TOP { get => free_wheel_zone_top; set => free_wheel_zone_top = value; }
            public float FREE_WHEEL_ZONE_BOTTOM { get => free_wheel_zone_bottom; set => free_wheel_zone_bottom = value; }
            public float MAX_SPRING { get => max_spring; set => max_spring = value; }
            public float MAX_DAMPER { get => max_damper; set => max_damper = value; }
        }

        public Transform WheelTransform { get => wheelTransform; set => wheelTransform = value; }
        public Transform EngineTransform { get => engineTransform; set => engineTransform = value; }
        public Transform BgTransform { get => bgTransform; set => bgTransform = value; }
        public Transform AnchorWheelTransform { get => anchorWheelTransform; set => anchorWheelTransform = value; }
        /// <summary>
        /// Returns a copy of the struct. Changes to the stored stats must therefore go through
        /// UpgradeSpecialProperties or BuffForSpecialProperties.
        /// </summary>
        public WheelSpecialProperties Properties { get => properties; }
        public WheelSuspensionProperties SuspensionProperties { get => suspensionProperties; }


        public override void UpgradeSpecialProperties(int partLevel)
        {
            // Example: MaxRPM 1000 with an upgradeCoeff MaxRPM of 100 at level 3 becomes 1300. The
            // other three stats grow the same way.
            this.properties += upgradeCoeff * partLevel;
        }

        public override void BuffForSpecialProperties(float buffCoeff)
        {
            // The buff coefficient is a percentage, as for the other parts: a buff of 20 scales the
            // stats by 1.2. Consumption is left unbuffed.
            float buffModif = 0.01f * buffCoeff;
            properties.MaxRPM += properties.MaxRPM * buffModif;
            properties.Acceleration += properties.Acceleration * buffModif;
            properties.MaxTorque += properties.MaxTorque * buffModif;
        }
    }
}
