/*
 * Ties a track element to a track part. It lazily caches its own Rigidbody2D and Transform for
 * repeated access, and provides a helper that compares squared distances from this element to an
 * array of rollers.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class TrackElement : MonoBehaviour
    {
        [SerializeField]
        private PartSPhTrack myTrack;

        private Rigidbody2D _cachedRigidbody2d;

        public Rigidbody2D cachedRigidbody2d
        {
            get {
                // Unity's == reports a destroyed component as null, so the getter fetches the
                // component again in that case. The setter can replace the cached value directly.
                if (_cachedRigidbody2d == null)
                {
                    _cachedRigidbody2d = GetComponent<Rigidbody2D>();
                }
                return _cachedRigidbody2d;
            }
            set { _cachedRigidbody2d = value; }
        }

        private Transform _cachedTransform;

        public Transform cachedTransform
        {
            get {
                if (_cachedTransform == null)
                {
                    _cachedTransform = transform;
                }
                return _cachedTransform;
            }
            set { _cachedTransform = value; } 
        }

        
        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Compares squared distances, which avoids a square root. minDist changes only when a
        /// roller's squared distance is below its current value.
        /// </summary>
        private void FindClosestRoller(TrackRoller[] allRollers, bool RideForward)
        {
            float minDist = 0;

            for (int i = 0; i < allRollers.Length; i++)
            {
                TrackRoller roller = allRollers[i];
                if (Vector3.SqrMagnitude(roller.cachedTransform.position - cachedTransform.position) < minDist)
                {
                    minDist = Vector3.SqrMagnitude(roller.cachedTransform.position - cachedTransform.position);
                }
            }
        }

        public void AddForceToTrackElement()
        {
        }
    }
}
