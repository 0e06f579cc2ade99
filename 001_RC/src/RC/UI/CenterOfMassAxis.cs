using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Arrow on one axis of the construction zone that points at the rover's centre of mass.
    /// </summary>
    public class CenterOfMassAxis : MonoBehaviour
    {
        [SerializeField]
        private Transform arrow;

        /// <summary>
        /// The arrow moves along y on a vertical axis, along x otherwise.
        /// </summary>
        [SerializeField]
        private bool vertical;

        /// <summary>
        /// Local position of the arrow along the axis.
        /// </summary>
        public float ArrowPosition
        {
            set
            {
                Transform target = arrow != null ? arrow : transform;
                Vector3 position = target.localPosition;
                if (vertical)
                {
                    position.y = value;
                }
                else
                {
                    position.x = value;
                }
                target.localPosition = position;
            }
        }
    }
}
