using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Circular progress bar; AngleLength is the filled arc in degrees (0 to 360).
    /// </summary>
    public class CircleBar : MonoBehaviour
    {
        private float angleLength;

        public float AngleLength
        {
            set
            {
                angleLength = Mathf.Clamp(value, 0f, 360f);
            }
        }
    }
}
