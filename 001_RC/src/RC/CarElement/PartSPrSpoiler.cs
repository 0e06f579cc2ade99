/*
 * Holds a spoiler part's lift coefficient as a serializable struct that shows in the inspector.
 * UpgradeSpecialProperties adds a per-level increment to it, and BuffForSpecialProperties scales
 * it by a percentage.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class PartSPrSpoiler : PartSpecialProperties
    {

        [System.Serializable]
        public struct SpoilerSpecialProperties
        {
            [SerializeField]
            private float liftCoefficient;

            public SpoilerSpecialProperties(float power)
            {
                this.liftCoefficient = power;
            }

            public float LiftCoefficient { get => liftCoefficient; set => liftCoefficient = value; }

            /// <summary>
            /// Adds the two values field by field. The struct has only one field, so this is just
            /// the sum of the two lift coefficients.
            /// </summary>
            public static SpoilerSpecialProperties operator +(SpoilerSpecialProperties v1, SpoilerSpecialProperties v2)
            {
                return new SpoilerSpecialProperties(v1.LiftCoefficient + v2.liftCoefficient);
            }

            public static SpoilerSpecialProperties operator *(SpoilerSpecialProperties v1, int v2)
            {
                return new SpoilerSpecialProperties(v1.LiftCoefficient * v2);
            }

            public override string ToString()
            {
                return "SpoilerSpecialProperties (power: " + this.liftCoefficient + ")";
            }
        }

        [SerializeField]
        private SpoilerSpecialProperties properties;
        [SerializeField]
        private SpoilerSpecialProperties upgradeCoeff;

        public SpoilerSpecialProperties Properties { get => properties; }

        public override void UpgradeSpecialProperties(int partLevel)
        {
            // Adds upgradeCoeff times the level to the current value. For example, lift 1.0 with a
            // coefficient of 0.2 at level 3 becomes 1.6. Each call adds the increment again.
            this.properties += upgradeCoeff * partLevel;
        }

        public override void BuffForSpecialProperties(float buffCoeff)
        {
            // Turns the percentage into a fraction: a buff of 25 gives 0.25, so lift 2.0 becomes
            // 2.5.
            float buffModif = 0.01f * buffCoeff;
            properties.LiftCoefficient += properties.LiftCoefficient * buffModif;
        }
    }
}
