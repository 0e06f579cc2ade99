/*
 * Holds a turbo part's power and consumption as a serializable struct, plus a fire ParticleSystem
 * reference and a WasCalculate flag for other code to use. An upgrade adds a per-level increment
 * to both stats, while a percentage buff raises only power.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class PartSPrTurbo : PartSpecialProperties
    {

        [System.Serializable]
        public struct TurboSpecialProperties
        {
            [SerializeField]
            private float power;
            [SerializeField]
            private float consumption;

            public TurboSpecialProperties(float power, float consumption)
            {
                this.power = power;
                this.consumption = consumption;
            }

            public float Power { get => power; set => power = value; }

            /// <summary>
            /// Combines the two values field by field, so power and consumption are summed
            /// independently.
            /// </summary>
            public static TurboSpecialProperties operator +(TurboSpecialProperties v1, TurboSpecialProperties v2)
            {
                return new TurboSpecialProperties(v1.Power + v2.Power, v1.Consumption + v2.Consumption);
            }

            public static TurboSpecialProperties operator *(TurboSpecialProperties v1, int v2)
            {
                // Scales both fields by the same integer. A level of 0 therefore yields an
                // all-zero increment, and the upgrade then adds nothing.
                return new TurboSpecialProperties(v1.Power * v2, v1.Consumption * v2);
            }

            public float Consumption { get => consumption; set => consumption = value; }

            public override string ToString()
            {
                return "TurboSpecialProperties (Power: " + this.power + "Consumption: " + this.consumption + ")";
            }
        }
        [SerializeField]
        private ParticleSystem fireParticle;
        [SerializeField]
        private TurboSpecialProperties properties;
        [SerializeField]
        private TurboSpecialProperties upgradeCoeff;
        private bool wasCalculate = false;

        public ParticleSystem FireParticle { get => fireParticle; set => fireParticle = value; }
        public TurboSpecialProperties Properties { get => properties; }

        public bool WasCalculate { get => wasCalculate; set => wasCalculate = value; }

        public override void UpgradeSpecialProperties(int partLevel)
        {
            // Example: power 50 and consumption 2, with upgradeCoeff (10, 0.5) at level 2, become
            // power 70 and consumption 3.
            this.properties += upgradeCoeff * partLevel;
        }

        public override void BuffForSpecialProperties(float buffCoeff)
        {
            float buffModif = 0.01f * buffCoeff;
            // Only power is raised, so consumption keeps its upgraded value. A buff of 20 takes
            // power 70 to 84.
            properties.Power += properties.Power * buffModif;
        }
    }
}
