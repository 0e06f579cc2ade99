/*
 * Finish line trigger. On Start it pins z, records the level length as half its local x and
 * notifies the game mode, and Awake stores it as the static Instance. The first qualifying contact
 * switches the game state to finish and plays the finish pointer animation. A contact qualifies
 * while running, or when fuel is empty and no splash is open, in which case the state first passes
 * through returnToGame.
 */
using RC;
using RC.UI;
using UnityEngine;
namespace RC { namespace Trigger {
    public class FinishFlag : MonoBehaviour
    {
        [SerializeField]
        private PointerFinishAnimationController pointerFinishAnimationController;
        private const     float         ozDefPosition = 1f;

        private bool wasTriggered;

        private Transform objectTransformCache;

        protected Transform objectTransform
        {
            get
            {
                if (objectTransformCache == null)
                {
                    objectTransformCache = gameObject.transform;
                }
                return objectTransformCache;
            }
            set
            {
                objectTransformCache = value;
            }
        }

        private static FinishFlag instanceCache;

        public static FinishFlag Instance
        {
            get
            {
                return RC2.RC2Utill.GetInstance(ref instanceCache);
            }
        }

        void Awake()
        {
            instanceCache = this;
        }

        private void  Start()
        {
            setDefaultOzPosition();

            if (CoreData.CurrentLevel != null)
            {
                // Level length halves the flag's local x, e.g. local x 2000 gives 1000.
                CoreData.CurrentLevel.maxLevelLenght = transform.localPosition.x / 2f;
            }
            CoreData.gameMode.OnFinishFlag();
        }

        protected void setDefaultOzPosition()
        {
            if (objectTransform.localPosition.z != ozDefPosition)
            {
                objectTransform.localPosition = new Vector3(objectTransform.localPosition.x, objectTransform.localPosition.y, ozDefPosition);
            }
        }
        private void  OnTriggerEnter2D()
        {
            triggerActionStart();
        }
        private void  OnCollisionStay2D()
        {
            triggerActionStart();
        }
        private void triggerActionStart()
        {
            // Once fired, later stay-contacts return at once.
            if (wasTriggered)
            {
                return;
            }
            
            switch (CoreData.gameState)
            {
                case CoreData.GameState.gameRuning:
                    break;
                // With fuel empty, finishing is allowed only when no splash is open. The state is
                // moved to returnToGame so the second switch accepts it.
                case CoreData.GameState.fuelEmpty:
                    if (!SplashController.Instance.HasOpenedSplases)
                    {
                        CoreData.gameState = CoreData.GameState.returnToGame;
                    }
                    else
                    {
                        return;
                    }
                    break;
                default:
                    return;
            }
            // Second switch sees the possibly updated state; only running or returnToGame leads to
            // finish.
            switch (CoreData.gameState)
            {
                case CoreData.GameState.gameRuning:
                case CoreData.GameState.returnToGame:
                    CoreData.gameState = CoreData.GameState.finish;
                    wasTriggered = true;
                    pointerFinishAnimationController.Play();
                    break;
            }
        }
    }
} }
