/*
 * Spoiler part that makes its collider convex and pushes its rigidbody along -transform.up
 * according to its direction of travel.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class PartSPhSpoiler : PartSpecialPhysics
    {
        #region FIELD

        [SerializeField]
        private PartSPrSpoiler properties;
        [SerializeField]
        private MeshCollider SPhCollider;

        private Rigidbody2D thisRigidbody;
        #endregion

        protected override void Start()
        {
            base.Start();
            if(SPhCollider != null) 
                SPhCollider.convex = true;

            thisRigidbody = GetComponent<Rigidbody2D>();
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // The factor is 1 when velocity is perpendicular to world up and 0 at 0 or 180
            // degrees. At 45 degrees it is 1 - |0.25 - 0.5| * 2 = 0.5.
            var coeff = 1 - Mathf.Abs(Vector3.Angle(Vector3.up, thisRigidbody.velocity) / 180 - 0.5f) * 2;

            thisRigidbody.AddForce(-thisRigidbody.transform.up * coeff * properties.Properties.LiftCoefficient);
        }

    }
}
