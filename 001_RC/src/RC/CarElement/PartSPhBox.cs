/*
 * Box part that, after the base start-up, switches its assigned mesh collider to convex, and does
 * nothing more when none is assigned.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class PartSPhBox : PartSpecialPhysics
    {
        #region FIELD

        [SerializeField]
        private MeshCollider partMeshCollider;

        [SerializeField]
        private PartSPrBox partSPrBox;
        
        #endregion

        protected override void Start()
        {
            base.Start();

            if (partMeshCollider != null)
                partMeshCollider.convex = true;
        }
    }
}
