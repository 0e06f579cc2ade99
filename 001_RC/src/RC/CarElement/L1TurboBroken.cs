/*
 * Drives a loose turbo piece as a fuel-limited thruster. While energy is above zero, each frame
 * emits one fire particle, pushes the Rigidbody2D along its local right axis, spins it with a
 * torque fixed at Awake, drains energy on a 0.1 second timer and lowers power. Once energy reaches
 * zero or below, Update does nothing.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class L1TurboBroken : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem fireParticle;
        [SerializeField]
        private float power;
        [SerializeField]
        private float energy;
        [SerializeField]
        private float consumption;

        private Vector2 force;
        private Vector2 rndVector = Vector2.zero;
        private float randomTorque;
        private float spendFuelTimer = 0;
        private Rigidbody2D cachedRigidbody2d;

        public ParticleSystem FireParticle
        {
            get
            {
                return this.fireParticle;
            }
            set
            {
                this.fireParticle = value;
            }
        }

        public float Power
        {
            get
            {
                return this.power;
            }
            set
            {
                this.power = value;
            }
        }

        public float Energy
        {
            get
            {
                return this.energy;
            }
            set
            {
                this.energy = value;
            }
        }

        public float Consumption
        {
            get
            {
                return this.consumption;
            }
            set
            {
                this.consumption = value;
            }
        }

        private void Awake()
        {
            // rndVector starts at zero, so Awake always picks up or down at random. Only its y
            // sign, +1 or -1, is used, to set the torque direction.
            if (rndVector == Vector2.zero)
            {
                rndVector = Random.Range(0, 2) == 0 ? Vector2.up : Vector2.down;
            }
            cachedRigidbody2d = gameObject.GetComponent<Rigidbody2D>();
            // The torque magnitude is uniform between 0 and 10.
            randomTorque = Random.Range(0, 2f) * 5f;
        }

        private void Update()
        {
            if (energy > 0)
            {
                fireParticle.Emit((int)1);
                // Force scales with power and frame time: with power 51 and a 1/60 s frame, 60 *
                // 51 * (1/60) / 10.2 = 5. Power then falls by 10 per second with no lower bound.
                force = 60f * Vector2.right * power * Time.deltaTime / 10.2f;
                cachedRigidbody2d.AddRelativeForce(force);
                cachedRigidbody2d.AddTorque(randomTorque * rndVector.y);
                this.spendFuel(consumption);
                power -= 10 * Time.deltaTime;
            }
        }

        /// <summary>
        /// Subtracts the whole consumption once the timer reaches 0.1 s and resets the timer.
        /// Frames in between only add to the timer, so energy drops in steps spaced 0.1 s plus one
        /// frame apart.
        /// </summary>
        private void spendFuel(float consumption = 0f)
        {
            if (spendFuelTimer >= 0.1f)
            {
                energy -= consumption;
                spendFuelTimer = 0;
            }
            else
            {
                spendFuelTimer += Time.deltaTime;
            }
        }

        private void OnDrawGizmos()
        {
            // Draws the most recently applied force from the object's position in the editor.
            Gizmos.DrawLine(transform.position, transform.position + (Vector3)force);
        }
    }
}
