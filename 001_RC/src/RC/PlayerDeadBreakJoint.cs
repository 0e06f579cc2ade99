/*
 * Breaks a joint when the game state changes to pilotDown. It listens to CoreData.GameStateChanged
 * only while the component is enabled.
 */
namespace RC
{
    using System;
    using UnityEngine;

    public class PlayerDeadBreakJoint : MonoBehaviour
    {
        [SerializeField]
        private Joint2D jointToBrake;

        private void OnEnable() {
            CoreData.GameStateChanged += gameStateChangedAction;
        }

        private void OnDisable() {
            // Unsubscribes symmetrically with OnEnable, so a disabled or destroyed object no
            // longer receives state changes.
            CoreData.GameStateChanged -= gameStateChangedAction;
        }

        private void gameStateChangedAction (object sender, EventArgs e) {
            if (CoreData.gameState == CoreData.GameState.pilotDown) {
                if (jointToBrake != null)
                {
                    Destroy(jointToBrake);
                } else {
                    // If no joint was assigned, it destroys this object's HingeJoint2D instead.
                    Destroy(GetComponent<HingeJoint2D>());
                }
            }
        }
    }
}
