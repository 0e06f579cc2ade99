using RC.Fx;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Effect shown where a part breaks or is hit: one effect object for each EffectType, in the
    /// enum's order.
    /// </summary>
    public class BangFX : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] effects = new GameObject[0];

        /// <summary>
        /// Moves the effect to position and plays the effect of the given type from its start.
        /// </summary>
        public void Show(FxConfig.EffectType effectType, Vector3 position)
        {
            transform.position = position;
            int index = (int)effectType;
            if (index < 0 || index >= effects.Length || effects[index] == null)
            {
                return;
            }
            effects[index].SetActive(false);
            effects[index].SetActive(true);
        }
    }
}
