/*
 * Plays the part-hit sound on collision only while a camera renders this object and that sound is
 * not already playing. The value passed to PlayHitFx is the relative impact speed times ten, so a
 * speed of 3 gives 30.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class BrokenPart : MonoBehaviour
    {
        private bool isVisible;

        void OnBecameVisible()
        {
            isVisible = true;
        }

        void OnBecameInvisible()
        {
            isVisible = false;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (isVisible && !AudioManager.IsFxActive(AudioManager.ClipNameID.Part_smithersHit))
            {
                AudioManager.PlayHitFx(AudioManager.ClipNameID.Part_smithersHit, collision.relativeVelocity.magnitude * 10);
            }
        }
    }
}
