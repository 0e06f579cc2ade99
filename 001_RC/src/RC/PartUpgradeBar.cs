using UnityEngine;

namespace RC
{
    /// <summary>
    /// Bar of one part property: the current value, the next upgrade's bonus on top of it, both
    /// measured against the value at the last upgrade level.
    /// </summary>
    public class PartUpgradeBar : MonoBehaviour
    {
        [SerializeField]
        private Transform currentValueBar;

        [SerializeField]
        private Transform nextBonusBar;

        private float currentValue;
        private float upgradeLimit;
        private float nextBonus;

        public float SetCurrentUpgradeValue
        {
            set
            {
                currentValue = value;
                updateView();
            }
        }

        public float SetUpgradeLimit
        {
            set
            {
                upgradeLimit = value;
                updateView();
            }
        }

        public float SetNextUpgradeBonus
        {
            set
            {
                nextBonus = value;
                updateView();
            }
        }

        /// <summary>
        /// Each bar is scaled along x to its share of the limit.
        /// </summary>
        private void updateView()
        {
            float current = upgradeLimit > 0f ? Mathf.Clamp01(currentValue / upgradeLimit) : 0f;
            float next = upgradeLimit > 0f ? Mathf.Clamp01((currentValue + nextBonus) / upgradeLimit) : 0f;
            if (currentValueBar != null)
            {
                Vector3 scale = currentValueBar.localScale;
                scale.x = current;
                currentValueBar.localScale = scale;
            }
            if (nextBonusBar != null)
            {
                Vector3 scale = nextBonusBar.localScale;
                scale.x = next;
                nextBonusBar.localScale = scale;
            }
        }
    }
}
