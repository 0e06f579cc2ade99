/*
 * Gyro part that adds torque of Properties.Power to CarBlackBox.roverRigidbody2D on forward and
 * back input. It does nothing in the pilotDown state or when either reference is missing.
 */
namespace RC.CarElement
{
    using UnityEngine;
    using DG.Tweening;

    public class PartSPhGyro : PartSpecialPhysics
    {
        #region FIELDS
        
        [SerializeField]
        private PartSPrGyro partSPrGyro;

        #endregion FIELDS

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void SpecialForwardAction()
        {
            if (CoreData.gameState == CoreData.GameState.pilotDown)
                return;
            
            if (CarBlackBox.roverRigidbody2D != null && partSPrGyro != null)
            {
                // Torque is added only while angular velocity is below Max going forward, or above
                // -Max going back. With Max 300, a rover at 310 gets no more forward torque.
                if (CarBlackBox.roverRigidbody2D.angularVelocity < partSPrGyro.Properties.Max)
                {
                    CarBlackBox.roverRigidbody2D.AddTorque(partSPrGyro.Properties.Power);
                }
            }
        }

        protected override void SpecialBackAction()                
        {
            if (CoreData.gameState == CoreData.GameState.pilotDown)
                return;
            
            if (CarBlackBox.roverRigidbody2D != null && partSPrGyro != null)
            {
                if (CarBlackBox.roverRigidbody2D.angularVelocity > -partSPrGyro.Properties.Max)
                {
                    CarBlackBox.roverRigidbody2D.AddTorque(-partSPrGyro.Properties.Power);
                }
                else if (UI.SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("PartSPhGyro.SpecialBackAction : " + CarBlackBox.roverRigidbody2D.angularVelocity);
                }
            }
        }
    }
}
