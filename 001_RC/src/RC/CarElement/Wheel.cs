/*
 * Handles a wheel's 2D collisions. Enter, stay and exit events are reported to CarBlackBox under
 * the part's id, but only while the part's special physics are enabled. A hit sound plays on
 * enter. During contact, dirt particles are emitted at the first contact point, swapping between
 * dirt and snow materials by the surface tag. Emission strength comes from the wheel's spin and
 * velocity, and a frame counter throttles how often particles fire.
 */
namespace RC.CarElement
{
    using RC;
    using UnityEngine;

    public class Wheel : MonoBehaviour
    {
        [SerializeField]
        private Part part;
        [SerializeField]
        private int strong;
        [SerializeField]
        private ParticleSystem DirtEmit;
        [SerializeField]
        private CircleCollider2D sphereCollider;
        [SerializeField]
        private Rigidbody2D wheelRigidbody;
        [SerializeField]
        [Header("Matarials for emit")]
        private Material dirtMaterial;
        [SerializeField]
        private Material snowMaterial;


        /// <summary>
        /// Counts down once per dirtFX call. After a particle is emitted it is set to 2, so
        /// emissions happen at most every third call.
        /// </summary>
        private int tik;
        private Renderer dirtRenderer;
        private ParticleSystem dirtEmit;
        private Transform dirtEmitTransformCache;
        private Transform dirtEmitTransform
        {
            get
            {
                if (dirtEmitTransformCache == null)
                {
                    dirtEmitTransformCache = dirtEmit.transform;
                }
                return dirtEmitTransformCache;
            }
            set
            {
                dirtEmitTransformCache = value;
            }
        }

        private TypeOfMaterial activeMaterial = TypeOfMaterial.Dirt;

        /// <summary>
        /// DirtEmit must be assigned in the inspector, because its transform and Renderer are read
        /// here without a null check.
        /// </summary>
        private void Awake()
        {
            dirtEmit = DirtEmit;
            dirtEmitTransformCache = dirtEmit.transform;
            dirtRenderer = dirtEmit.GetComponent<Renderer>();
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                // Collisions with objects on layer 10 are skipped before anything is recorded or
                // played.
                if (collision.gameObject.layer == 10)
                {
                    return;
                }
                CarBlackBox.UpdateCollision(collision, part.Id);
                // The hit sound receives the relative speed of the collision, so harder impacts
                // pass a larger value.
                AudioManager.PlayHitFx(AudioManager.ClipNameID.Part_wheelgroundHit,collision.relativeVelocity.magnitude);
            }
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            // Unlike enter and exit, the stay handler checks every link from part down to
            // PartIsEnable, and the collision itself, for null.
            if (part != null && part.Properties != null && part.Properties.SpecialPhysics != null && part.Properties.SpecialPhysics.PartIsEnable && collision != null)
            {
                if (collision.gameObject.layer == 10)
                {
                    return;
                }
                CarBlackBox.UpdateCollision(collision, part.Id);
                dirtFX(collision);
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                if (collision.gameObject.layer == 10)
                {
                    return;
                }
                // Removes the record by part id alone. Leaving any contact therefore clears this
                // part's entry.
                CarBlackBox.DeleteCollision(part.Id);
            }
        }

        private void dirtFX(Collision2D collision)
        {
            if (dirtRenderer != null)
            {
                if (collision.contacts.Length > 0)
                {
                    dirtEmitTransform.position = collision.contacts[0].point;
                    // This checks the tag of the surface the wheel hit.
                    if (collision.contacts[0].collider.transform.tag.Equals(TagPresets.Snow))
                    {
                        // The material is only reassigned when the surface type changes, which
                        // activeMaterial tracks. Continuous contact with the same surface does not
                        // reset the renderer every frame.
                        if (snowMaterial != null && activeMaterial != TypeOfMaterial.Snow)
                        {
                            dirtRenderer.material = snowMaterial;
                            activeMaterial = TypeOfMaterial.Snow;
                        }
                    }
                    else if (dirtMaterial != null && activeMaterial != TypeOfMaterial.Dirt)
                    {
                        dirtRenderer.material = dirtMaterial;
                        activeMaterial = TypeOfMaterial.Dirt;
                    }
                }
            }

            if (sphereCollider != null)
            {
                // Example: angularVelocity 720 and radius 0.5 give 1. Adding velocity (6, 4) gives
                // 11, which floors to a strong value of 11. When there is no collider, the radius
                // is taken as 0.5.
                strong = (int)Mathf.Floor(wheelRigidbody.angularVelocity / 360 * sphereCollider.radius + (wheelRigidbody.velocity.x + wheelRigidbody.velocity.y));
            } else
            {
                strong = (int)Mathf.Floor(wheelRigidbody.angularVelocity / 360 * 0.5f + (wheelRigidbody.velocity.x + wheelRigidbody.velocity.y));
            }

            // Uses the signed value before the sign flip below. A strong value of 11 tilts the
            // emitter to -46 degrees about x.
            dirtEmitTransform.eulerAngles = new Vector3(-90 + strong * 4, 90, 0);
            if (tik > 0)
            {
                tik -= 1;
            }

            if (strong < 0)
            {
                strong = -strong;
            }
            // Emits only when the absolute strength exceeds 10 and the countdown has run out, one
            // particle at a time.
            if (strong > 10 && tik <= 0)
            {
                dirtEmit.startSpeed = Random.Range(strong / 4f, strong / 6f);
                dirtEmit.Emit(1);
                tik = 2;
            }


        }
        private enum TypeOfMaterial
        {
            None,
            Dirt,
            Snow
        }
    }
}
