/*
 * Holds a tank part's integer capacity as a serializable struct. Upgrades add a per-level
 * increment, buffs add a truncated percentage, and a WasCalculate flag is exposed for other code
 * to set and read.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class PartSPrTank : PartSpecialProperties
    {

        [System.Serializable]
        public struct TankSpecialProperties
        {
            [SerializeField]
            private int capacity;

            public TankSpecialProperties(int capacity)
            {
                this.capacity = capacity;
            }

            public int Capacity { get => capacity; set => capacity = value; }

            public static TankSpecialProperties operator +(TankSpecialProperties v1, TankSpecialProperties v2)
            {
                return new TankSpecialProperties(v1.Capacity + v2.Capacity);
            }

            public static TankSpecialProperties operator *(TankSpecialProperties v1, int v2)
            {
                return new TankSpecialProperties(v1.Capacity * v2);
            }

            public override string ToString()
            {
                return "TankSpecialProperties (Capacity: " + this.capacity + ")";
            }
        }

        [SerializeField]
        private TankSpecialProperties properties;
        [SerializeField]
        private TankSpecialProperties upgradeCoeff;
        /// <summary>
        /// Only the WasCalculate property reads or writes this flag, and nothing in this class
        /// changes it.
        /// </summary>
        private bool wasCalculate = false;

        public TankSpecialProperties Properties { get => properties; }
        public bool WasCalculate { get => wasCalculate; set => wasCalculate = value; }

        public override void UpgradeSpecialProperties(int partLevel)
        {
            // The upgrade uses integer arithmetic. For example, capacity 100 with an upgradeCoeff
            // of 20 at level 2 becomes 140. Repeated calls keep adding.
            this.properties += upgradeCoeff * partLevel;
        }

        public override void BuffForSpecialProperties(float buffCoeff)
        {
            float buffModif = 0.01f * buffCoeff;
            // The cast truncates the bonus toward zero. Capacity 55 with a buff of 10 gains 5.5,
            // truncated to 5, giving 60. Any capacity below 10 gains nothing from a buff of 10.
            properties.Capacity += (int)(properties.Capacity * buffModif);
        }
    }
}
