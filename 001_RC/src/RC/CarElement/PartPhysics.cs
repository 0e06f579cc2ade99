/*
 * Gives a rover part its collision, control and breakage behaviour. OnEnable subscribes to the
 * CarController button events, the part's OnPartDestroy and RoverBuilder's build event, and
 * OnDisable removes the same handlers. A hard impact raises OnPartDestroy, which plays effects and
 * leads to startDestroy: the part is hidden, its broken pieces are shown in its place, its joints
 * are destroyed and the connector's broken event fires. When a joint breaks, the joint snapshot
 * taken at build time is compared with the current joints to report which neighbouring parts came
 * off.
 */
using System.Collections;

namespace RC.CarElement
{
    using UnityEngine;
    using UI;
    using System.Collections.Generic;
    using Fx;

    public class PartPhysics : MonoBehaviour
    {
        /// <summary>
        /// Wait before a part destroyed by lava is removed. The field is public static, so changing
        /// it affects every part.
        /// </summary>
        public static float DELAY_BEFORE_DESTRUCTION = 1.0f;
        [SerializeField]
        private Part part;
        [SerializeField]
        private Destroible destroible;
        /// <summary>
        /// Per joint slot, the snapshot keeps the joint's own body and its connected body.
        /// IEOnJointBreak reads these because a broken joint no longer holds them.
        /// </summary>
        private List<Rigidbody2D> Rigidbody2DCache = new List<Rigidbody2D>();
        private List<Rigidbody2D> ConnectedbodyCache = new List<Rigidbody2D>();
        /// <summary>
        /// Remembers the last state of each control button, so a special action runs only when that
        /// state changes.
        /// </summary>
        private bool forwardMotionisActive;
        private bool backMotionisActive;
        private bool turboMotionisActive;
        private bool jetMotionisActive;
        /// <summary>
        /// Set when destruction starts. It stops further damage handling and any second
        /// startDestroy, and is reset on enable.
        /// </summary>
        private bool partWasDestroyed;

        private void Awake()
        {
            // Broken pieces start hidden and are shown only when the part breaks.
            disableBrokenObjects();
        }
            
        private void OnEnable()
        {
            // Reparenting the effect moves it outside this object's hierarchy, so deactivating the
            // part later does not deactivate the effect.
            if (destroible.BangFxPref != null)
            {
                destroible.BangFxPref.transform.parent = transform.parent;
            }

            CarController.ClickBtnForwardEvent += forwardMotion;
            CarController.ClickBtnBackEvent += backMotion;
            CarController.ClickBtnTurboEvent += turboMotion;
            CarController.ClickBtnJetEvent += jetMotion;
            part.OnPartDestroy += destroyPartWithFx;
            RoverBuilder.OnRoverIsBuilded += SavePartJoints;

            partWasDestroyed = false;
        }

        private void OnDisable()
        {
            CarController.ClickBtnForwardEvent -= forwardMotion;
            CarController.ClickBtnBackEvent -= backMotion;
            CarController.ClickBtnTurboEvent -= turboMotion;
            CarController.ClickBtnJetEvent -= jetMotion;
            part.OnPartDestroy -= destroyPartWithFx;
            RoverBuilder.OnRoverIsBuilded -= SavePartJoints;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Contacts are recorded in CarBlackBox only while special physics is enabled. This
            // happens even before the destroyed check below.
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                CarBlackBox.UpdateCollision(collision, part.Id);
            }

            if (partWasDestroyed)
                return;

            // Every impact on a part that is not yet destroyed reports its speed, including light
            // ones.
            Destroible.DestroyShockAbsorption(collision.relativeVelocity.magnitude);

            // Both thresholds come from Health: with Health 30, a speed above 20 plays a hit sound
            // and a speed of 30 or more destroys the part. With positive Health, a destroying hit
            // therefore also plays the sound.
            if (collision.relativeVelocity.magnitude > (part.Properties.Health * 2f / 3f))
            {
                AudioManager.PlayHitFx(AudioManager.ClipNameID.Part_otherHitGround, collision.relativeVelocity.magnitude * 10);
            }

            if (collision.relativeVelocity.magnitude >= part.Properties.Health)
            {
                // Raising the event, rather than calling destroyPartWithFx directly, also runs any
                // other subscribers.
                part.OnPartDestroy(Part.DestroyReason.Collision);
            }
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            // ddd sets the debug ray colour: green while special physics is enabled, red
            // otherwise.
            var ddd = Color.green;
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                CarBlackBox.UpdateCollision(collision, part.Id);
            }
            else
            {

                ddd = Color.red;
            }

            if (SplashDevMenu.isLogDebugInfo == true)
            {
                // Draws one ray per contact point only when the dev menu's debug logging is on.
                foreach (var item in collision.contacts)
                {
                    Debug.DrawRay(item.point, (Vector3)item.normal + new Vector3(5, 5, 5), ddd);
                }
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                CarBlackBox.DeleteCollision(part.Id);
            }
        }

        /// <summary>
        /// The 3D and the 2D joint-break callbacks both lead to the same coroutine.
        /// </summary>
        private void OnJointBreak(float breakForce)
        {
            StartCoroutine(IEOnJointBreak());
        }

        private void OnJointBreak2D(Joint2D breakedJoint)
        {
            if (SplashDevMenu.isLogDebugInfo == true)
            {
                Debug.Log("PartPhysics.OnJointBreak2D : Joint of " + breakedJoint.gameObject.name + " and " + breakedJoint.connectedBody.gameObject.name + "was broken!");
            }

            StartCoroutine(IEOnJointBreak());
        }

        private IEnumerator IEOnJointBreak()
        {
            // Waits one frame so the broken joint is gone and its PartJoints entry compares equal
            // to null.
            yield return null;

            // Walks the build-time snapshot by index. A slot whose joint is now null counts as
            // broken, and each still-active part at either end is reported through JointWasBroken
            // with a crash sound. Slots that were empty at build time have null cached bodies, so
            // nothing is reported for them.
            for (int i = 0; i < Rigidbody2DCache.Count; i++)
            {
                if (part.Connector.PartJoints[i] == null)
                {
                    if (Rigidbody2DCache[i] != null && Rigidbody2DCache[i].gameObject.activeSelf)
                    {
                        var removedBodyPart = Rigidbody2DCache[i].gameObject.GetComponent<Part>();

                        if (removedBodyPart != null)
                        {
                            Connector.JointWasBroken(removedBodyPart);
                            AudioManager.PlayHitFx(AudioManager.ClipNameID.Part_crash);
                        }
                    }

                    if (ConnectedbodyCache[i] != null && ConnectedbodyCache[i].gameObject.activeSelf)
                    {
                        var removedConnectedBodyPart = ConnectedbodyCache[i].gameObject.GetComponent<Part>();

                        if (removedConnectedBodyPart != null)
                        {
                            Connector.JointWasBroken(removedConnectedBodyPart);
                            AudioManager.PlayHitFx(AudioManager.ClipNameID.Part_crash);
                        }
                    }
                }
            }

            // The gap effect plays once per call, even if no broken slot was found.
            destroyFx(FxConfig.EffectType.GapConnection, gameObject.transform.position);
        }

        /// <summary>
        /// Each motion handler forwards changes only, so two forward presses in a row call
        /// ForwardMotionSpecialAction(true) once.
        /// </summary>
        private void forwardMotion(bool isActive)
        {
            if (forwardMotionisActive != isActive)
            {
                forwardMotionisActive = isActive;
                part.Properties.SpecialPhysics.ForwardMotionSpecialAction(forwardMotionisActive);
            }
        }

        private void backMotion(bool isActive)
        {
            if (backMotionisActive != isActive)
            {
                backMotionisActive = isActive;
                part.Properties.SpecialPhysics.BackMotionSpecialAction(backMotionisActive);
            }
        }

        private void turboMotion(bool isActive)
        {
            if (turboMotionisActive != isActive)
            {
                turboMotionisActive = isActive;
                part.Properties.SpecialPhysics.TurboMotionSpecialAction(turboMotionisActive);
            }
        }

        private void jetMotion(bool isActive, CarController.BtnJetState state)
        {
            if (jetMotionisActive != isActive)
            {
                jetMotionisActive = isActive;
                part.Properties.SpecialPhysics.JetMotionSpecialAction(jetMotionisActive, state);
            }
        }

        /// <summary>
        /// Both caches hold one entry per joint slot, in the same order as PartJoints at build
        /// time.
        /// </summary>
        private void SavePartJoints()
        {
            // Runs on RoverBuilder.OnRoverIsBuilded. Joints added to PartJoints afterwards have no
            // cached entry, and IEOnJointBreak does not visit them.
            Rigidbody2DCache.Clear();
            ConnectedbodyCache.Clear();

            foreach (var item in part.Connector.PartJoints)
            {
                if (item != null)
                {
                    Rigidbody2DCache.Add(item.GetComponent<Rigidbody2D>());
                    ConnectedbodyCache.Add(item.connectedBody);
                }
                else
                {
                    // Empty slots keep their place so indices match PartJoints.
                    Rigidbody2DCache.Add(null);
                    ConnectedbodyCache.Add(null);
                }
            }
        }

        /// <summary>
        /// BeforePartDestruction runs first, then the BrokePart effect plays. A collision destroys
        /// the part at once. Lava first destroys the joints, freeing the part from the rover, then
        /// finishes after DELAY_BEFORE_DESTRUCTION, playing BrokePart again.
        /// </summary>
        private void destroyPartWithFx(Part.DestroyReason destroyReason)
        {
            part.Properties.SpecialPhysics.BeforePartDestruction(destroyReason);

            destroyFx(FxConfig.EffectType.BrokePart, transform.position);
            switch (destroyReason)
            {
                case Part.DestroyReason.Collision:
                    startDestroy(destroyReason);
                    break;
                case Part.DestroyReason.Lava:
                    part.Connector.DestroyAllJoints();
                    StartCoroutine(startDestroyWithDelay(destroyReason, DELAY_BEFORE_DESTRUCTION));
                    break;
            }
        }

        /// <summary>
        /// Turns off special physics and drops the part's CarBlackBox collision once; later calls
        /// do nothing because the flag is already false.
        /// </summary>
        private void makePartDisable()
        {
            if (part.Properties.SpecialPhysics.PartIsEnable)
            {
                part.Properties.SpecialPhysics.PartIsEnable = false;
                CarBlackBox.DeleteCollision(part.Id);
            }
        }

        /// <summary>
        /// Runs at most once per enable. The part's pose is copied to the broken pieces before the
        /// part object is deactivated.
        /// </summary>
        private void startDestroy(Part.DestroyReason destroyReason)
        {
            if (partWasDestroyed)
                return;

            partWasDestroyed = true;
            // Captured before makePartDisable clears the flag, so PartWasBroken fires only for
            // parts that still had special physics enabled.
            var isFixedbleWas = part.Properties.SpecialPhysics.PartIsEnable;

            if (destroible.BrokenObjectPref != null)
            {
                destroible.BrokenObjectPref.SetActive(true);
                destroible.BrokenObjectPref.transform.parent = transform.parent;
                destroible.BrokenObjectPref.transform.rotation = transform.rotation;
                // The broken object takes the part's parent, rotation and position, so it appears
                // exactly where the part was.
                destroible.BrokenObjectPref.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            }
            instanseOtherBrokenObjects();
            // Breaking the cabin sets the game state to pilotDown and throws the torso child
            // upward. The impulse is its up axis plus 1 to 5 extra units of y plus half the car's
            // speed, all times 10.
            if (part.Info.IsCabin && destroible.BrokenObjectPref != null)
            {
                CoreData.gameState = CoreData.GameState.pilotDown;
                var _deadPilot = destroible.BrokenObjectPref.transform.Find("torso");
                _deadPilot.GetComponent<Rigidbody2D>().AddForce((_deadPilot.transform.up + new Vector3(0, Random.Range(1f, 5f), 0) + CarBlackBox.speedVector / 2) * 10, ForceMode2D.Impulse);
            }

            makePartDisable();
            // Deactivation triggers OnDisable, which unsubscribes every handler, and stops this
            // object's coroutines.
            gameObject.SetActive(false);
            // Joints are destroyed after deactivation; ones already gone are skipped.
            part.Connector.DestroyAllJoints();

            if (isFixedbleWas)
            {
                Connector.PartWasBroken(part);
            }

            part.Properties.SpecialPhysics.AfterPartDestruction(destroyReason);
        }

        /// <summary>
        /// Every array entry must be assigned. The same objects are activated and placed at the
        /// part's pose; no copies are made.
        /// </summary>
        private void instanseOtherBrokenObjects()
        {
            foreach (var item in destroible.BrokenObjectsPref)
            {
                item.SetActive(true);
                item.transform.parent = transform.parent;
                item.transform.rotation = transform.rotation;
                item.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            }
        }

        private void destroyFx(FxConfig.EffectType effectType, Vector3 position)
        {
            if (destroible.BangFxPref != null)
            {
                destroible.BangFxPref.Show(effectType, position);
            }
        }
        /// <summary>
        /// Hides the same objects that startDestroy later shows.
        /// </summary>
        private void disableBrokenObjects()
        {
            if (destroible.BrokenObjectPref != null)
            {
                destroible.BrokenObjectPref.SetActive(false);
            }
            foreach (var item in destroible.BrokenObjectsPref)
            {
                item.SetActive(false);
            }
        }

        private IEnumerator startDestroyWithDelay(Part.DestroyReason destroyReason, float delay)
        {
            yield return new WaitForSeconds(delay);
            // Does nothing if the part was already destroyed during the wait.
            if (!partWasDestroyed)
            {
                destroyFx(FxConfig.EffectType.BrokePart, transform.transform.position);
                startDestroy(destroyReason);
            }
        }
    }
}
