/*
 * Reports a wheel's background collider contacts to CarBlackBox under the part's id, for enter,
 * stay and exit. This happens only while the part's special physics are enabled. When the dev menu
 * debug flag is set, it also draws the contact normals.
 */
namespace RC.CarElement
{
    using RC;
    using RC.UI;
    using UnityEngine;

    public class WheelBackground : MonoBehaviour
    {

        [SerializeField]
        private Part part;

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                CarBlackBox.UpdateCollision(collision, part.Id);
            }
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                CarBlackBox.UpdateCollision(collision, part.Id);
            }

            if (SplashDevMenu.isLogDebugInfo)
            {
                foreach (ContactPoint2D contactPoint in collision.contacts)
                {
                    // Each ray is drawn from the contact point along the normal plus a fixed (5,
                    // 5, 5) offset, so the drawn direction is not the bare normal.
                    Debug.DrawRay(contactPoint.point, (Vector3)contactPoint.normal + new Vector3(5, 5, 5), Color.white);
                }
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                // Clears the record by part id only, whatever collider was left.
                CarBlackBox.DeleteCollision(part.Id);
            }
        }
    }
}
