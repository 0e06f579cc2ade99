/*
 * Cabin part that spends fuel every frame, tilts its rudder hinge according to the current drive
 * input and can add gyro torque. It also tracks the battery indication regions it is inside. The
 * action overrides record a state and set the hinge limits. Update resets the limits to neutral
 * only when no override has run since the previous Update, and then clears the state. Entered
 * regions are kept in a dictionary so that each gets one enter call. Each gets an exit call when
 * it is left or when the cabin is disabled or destroyed.
 */
namespace RC.CarElement
{
    using UnityEngine;
    using System.Collections.Generic;

    public class PartSPhCabin : PartSpecialPhysics
    {
        #region FIELDS

        [SerializeField]
        private PartSPrCabin partSPrCabin;

        private CarCompState stateCom;

        private Rigidbody2D rigidbody2d;

        /// <summary>
        /// Entries are keyed by the component's GetHashCode and live from the enter call until the
        /// matching exit or the bulk exit.
        /// </summary>
        private Dictionary<int, BatteryIndicationRegion> triggeredLoots = new System.Collections.Generic.Dictionary<int, BatteryIndicationRegion>();

        /// <summary>
        /// These are the hinge limit ranges in degrees for each state; neutral locks the rudder at
        /// 0.
        /// </summary>
        const int STATE_COM_NORMAL_MIN           = 0;
        const int STATE_COM_NORMAL_MAX           = 0;
        const int STATE_COM_TURBO_MIN            = -16;
        const int STATE_COM_TURBO_MAX            = -12;
        const int STATE_COM_FORVARD_MIN          = -10;
        const int STATE_COM_FORVARD_MAX          = -6;
        const int STATE_COM_BACK_MIN             = 6;
        const int STATE_COM_BACK_MAX             = 10;

        #endregion

        #region ENUM
        enum CarCompState
        {
            None = 0,
            Back,
            Forvard,
            Turbo
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();
            rigidbody2d = GetComponent<Rigidbody2D>();
        }

        protected override void Update()
        {
            base.Update();
            SpendFuel(partSPrCabin.Properties.Consumption);
            // If an override set a state before this Update, its limits stay in place. The reset
            // below means the override must run again before the next Update, or the rudder
            // returns to neutral.
            if (stateCom == CarCompState.None)
            {
                JointAngleLimits2D JAL2D = partSPrCabin.RudderHingtJoint.limits;
                JAL2D.min = STATE_COM_NORMAL_MIN;
                JAL2D.max = STATE_COM_NORMAL_MAX;
                partSPrCabin.RudderHingtJoint.limits = JAL2D;
            }

            stateCom = CarCompState.None;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only colliders on layer 12 are considered, and a region already in the dictionary
            // gets no second enter call.
            if (other.gameObject.layer == 12)
            {
                BatteryIndicationRegion triggeredBattery = other.GetComponent<BatteryIndicationRegion>();
                if (triggeredBattery != null)
                {
                    int instID = triggeredBattery.GetHashCode();
                    if (!triggeredLoots.ContainsKey(instID))
                    {
                        triggeredLoots.Add(instID, triggeredBattery);
                        triggeredBattery.CustomTriggerEnter();
                    }
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.layer == 12)
            {
                BatteryIndicationRegion triggeredBattery = other.GetComponent<BatteryIndicationRegion>();
                if (triggeredBattery != null)
                {
                    int instID = triggeredBattery.GetHashCode();
                    if (triggeredLoots.ContainsKey(instID))
                    {
                        triggeredLoots.Remove(instID);
                    }
                    // The exit call is sent even when the region was not being tracked.
                    triggeredBattery.CustomTriggerExit();
                }
            }
        }

        private void OnDisable()
        {
            // This runs on both disable and destroy. After the first call the dictionary is empty,
            // so the second sends nothing.
            sendExitEventForAllTriggeredObjects();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            sendExitEventForAllTriggeredObjects();
        }

        protected override void SpecialForwardAction()                
        {
            // Turbo outranks forward and back: once SpecialTurboAction has set Turbo this frame,
            // these overrides leave its -16..-12 limits alone.
            if (stateCom != CarCompState.Turbo)
            {
                stateCom = CarCompState.Forvard;
                JointAngleLimits2D JAL2D = partSPrCabin.RudderHingtJoint.limits;
                JAL2D.min = STATE_COM_FORVARD_MIN;
                JAL2D.max = STATE_COM_FORVARD_MAX;
                partSPrCabin.RudderHingtJoint.limits = JAL2D;
            }

            if (!partSPrCabin.EnableSPhGiro || CoreData.gameState == CoreData.GameState.pilotDown) 
                return;
            
            // Torque is added only while angular velocity is below GyroProperties.Max; with Max
            // 300, a cabin at 310 gets none.
            if (rigidbody2d.angularVelocity < partSPrCabin.GyroProperties.Max)
            {
                rigidbody2d.AddTorque(partSPrCabin.GyroProperties.Power);
            }
        }

        protected override void SpecialBackAction()
        {
            if (stateCom != CarCompState.Turbo)
            {
                stateCom = CarCompState.Back;
                JointAngleLimits2D JAL2D = partSPrCabin.RudderHingtJoint.limits;
                JAL2D.min = STATE_COM_BACK_MIN;
                JAL2D.max = STATE_COM_BACK_MAX;
                partSPrCabin.RudderHingtJoint.limits = JAL2D;
            }

            if (!partSPrCabin.EnableSPhGiro || CoreData.gameState == CoreData.GameState.pilotDown) 
                return;
            
            // This mirrors the check for the back direction: the torque is negative and stops once
            // velocity falls to -Max.
            if (rigidbody2d.angularVelocity > -partSPrCabin.GyroProperties.Max)
            {
                rigidbody2d.AddTorque(-partSPrCabin.GyroProperties.Power);
            }
        }

        protected override void SpecialTurboAction()
        {
            stateCom = CarCompState.Turbo;
            JointAngleLimits2D JAL2D = partSPrCabin.RudderHingtJoint.limits;
            JAL2D.min = STATE_COM_TURBO_MIN;
            JAL2D.max = STATE_COM_TURBO_MAX;
            partSPrCabin.RudderHingtJoint.limits = JAL2D;
        }

        private void sendExitEventForAllTriggeredObjects()
        {
            foreach (var obj in triggeredLoots)
            {
                // Entries whose component has been destroyed are skipped, because Unity's null
                // check treats them as null.
                if (obj.Value != null)
                {
                    obj.Value.CustomTriggerExit();
                }
            }
            triggeredLoots.Clear();
        }
    }
}
