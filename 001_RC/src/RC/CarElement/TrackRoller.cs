/*
 * Keeps a roller's transform pinned to a wheel's position every frame. It also holds references to
 * the wheel's rigidbody, its collider, and an array of anchor points.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class TrackRoller : MonoBehaviour
    {

        [SerializeField]
        private CircleCollider2D circleCollider;
        [SerializeField]
        public Rigidbody2D cachedWheelRigidbody2d;
        [SerializeField]
        public Transform wheelTransform;
        [SerializeField]
        public Transform cachedTransform;
        [SerializeField]
        public Transform[] anchorPoints;

        // Use this for initialization
        void Start()
        {

        }

        void LateUpdate()
        {
            // LateUpdate runs after every Update, so the roller picks up the wheel position as
            // already moved in that frame.
            cachedTransform.position = wheelTransform.position;
        }
    }
}
