/*
 * Jet part that pushes along its own right axis while the level has energy. Each push emits fire
 * particles, plays the boost sound, spends fuel and reports power through the static
 * JetPowerActive callback. Once a normal jet action succeeds, activeOnce makes FixedUpdate repeat
 * it every physics step. The repeat stops when energy runs out or another button state clears the
 * flag.
 */
namespace RC.CarElement
{
    using RC.UI;
    using UnityEngine;
    
    public class PartSPhJet : PartSpecialPhysics
    {
        #region FIELD

        const float MIN_FORCE_SPEED = 2f;
        const float MIN_ENERGY      = 0f;
        const int FIRE_PARTICLE_EMIT = 1;

        public static System.Action<int, float> JetPowerActive = (int instanceID, float power) => { };

        [SerializeField]
        private PartSPrTurbo partSPrTurbo;

        bool activeOnce = false;
                                           
        int instanceIDCache = -1;

        #endregion

        //+++++++++++++++++++++++++++++++++++ PROPERTIES ++++++++++++++++++++++++++++++++++++++++

        #region  PROPERTIES
        private int instanceID
        {
            get
            {
                if (instanceIDCache == -1)
                {
                    instanceIDCache = gameObject.GetInstanceID();
                }
                return instanceIDCache;
            }
        }

        #endregion

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!ActiveJet)
            {
                // Zero power is published whenever ActiveJet is false.
                JetPowerActive(instanceID, 0);
            }
            if (activeOnce)
            {
                SpecialJetAction(CarController.BtnJetState.Normal);
            }
        }
        

        protected override void SpecialJetAction(CarController.BtnJetState jetState)
        {
            if (jetState == CarController.BtnJetState.Normal)
            {
                Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
                if (CoreData.CurrentLevel.energy > MIN_ENERGY)
                {
                    partSPrTurbo.FireParticle.Emit(FIRE_PARTICLE_EMIT);
                    float force = partSPrTurbo.Properties.Power;
                    float speed;
                    if (CarBlackBox.speed < MIN_FORCE_SPEED)
                        speed = MIN_FORCE_SPEED;
                    else
                        speed = CarBlackBox.speed;
                    // The force falls as car speed rises, and speed is floored at MIN_FORCE_SPEED
                    // to keep the divisor positive. With Power 5 and a 0.02 s step, speed 20 gives
                    // 60 * 5 * 0.02 / 2 = 3, while any speed below 2 gives 30.
                    Vector2 forceDirection = 60 * this.transform.right * force * Time.fixedDeltaTime / (speed / 10);
                    rb2d.AddForce(forceDirection);
                    activeOnce = true;
                    if (CoreData.CurrentLevel.energy > MIN_ENERGY) AudioManager.PlaySpecialFx(AudioManager.SpecialAudioEffect.BoostFx);
                }
                else
                {
                    activeOnce = false;
                    AudioManager.StopSpecialFx(AudioManager.SpecialAudioEffect.BoostFx);
                }
                // Fuel is spent and Consumption * 200 is published on both branches, including
                // when energy is empty.
                SpendFuel(partSPrTurbo.Properties.Consumption);
                JetPowerActive(instanceID, partSPrTurbo.Properties.Consumption * 200);
            }
            else if (jetState == CarController.BtnJetState.Drop)
            {
                // Drop destroys the part with reason Collision, stops the boost sound and plays
                // the crash clip. Any other state only stops the repeat.
                activeOnce = false;
                Part part = GetComponent<Part>();
                if (part != null)
                {
                    part.OnPartDestroy(Part.DestroyReason.Collision);
                }
                AudioManager.StopSpecialFx(AudioManager.SpecialAudioEffect.BoostFx);
                AudioManager.PlayFx(AudioManager.ClipNameID.Part_crash);
            }
            else
            {
                activeOnce = false;
            }
        }
    }
}
