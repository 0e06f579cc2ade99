/*
 * Moves an object back and forth between two marker transforms indefinitely with DOTween, using a
 * chosen duration and easing. ForvardAnimation tweens toward the end point and then calls
 * BackAnimation, which tweens toward the start point and calls ForvardAnimation again. Each new
 * tween replaces and kills the previous one through the elevatorMotionTweener setter. Update
 * watches both markers, and when either leaves its cached position it raises
 * ServiceObjectsPositionChanged. The handler recaches both points, snaps the object back to the
 * start and restarts the forward leg.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace RC.ActionObjects
{
    [SelectionBase]
    public class LoopElevator : MonoBehaviour
    {
        /// <summary>
        /// Starting with an empty delegate lets the event be invoked with no subscribers; OnEnable
        /// adds the reset handler to it.
        /// </summary>
        public Action ServiceObjectsPositionChanged = delegate { };

        /// <summary>
        /// When true, each leg targets the marker's position at the moment that leg starts. When
        /// false, it targets the positions cached in Awake or at the last reset.
        /// </summary>
        public bool ServiceObjectsCanMove;

        [SerializeField]
        private LoopElevator.ServiceObjects serviceObjects;

        [Header("Elevator settings")]
        [Tooltip("Time of motion from StartPoint to EndPoint.")]
        [Range(0.1f, 20f)]
        [SerializeField]
        private float animationSpeed;

        [SerializeField]
        private LoopElevator.AnimationType animationType;

        /// <summary>
        /// Cached marker positions that Update compares against every frame to detect moved
        /// markers.
        /// </summary>
        private Vector3 startPosition;

        private Vector3 endPosition;

        private Tweener elevatorMotionTweenerCache;

        /// <summary>
        /// Maps the inspector choice onto a DOTween Ease; any value not listed falls back to
        /// Linear.
        /// </summary>
        private Ease EaseAnimationType
        {
            get
            {
                switch (this.animationType)
                {
                    case LoopElevator.AnimationType.Linear:
                        return Ease.Linear;
                    case LoopElevator.AnimationType.EaseInOutSine:
                        return Ease.InOutSine;
                    case LoopElevator.AnimationType.EaseInOutQuad:
                        return Ease.InOutQuad;
                    case LoopElevator.AnimationType.EaseInOutCubic:
                        return Ease.InOutCubic;
                    case LoopElevator.AnimationType.EaseInOutQuart:
                        return Ease.InOutQuart;
                    case LoopElevator.AnimationType.EaseInOutQuint:
                        return Ease.InOutQuint;
                    case LoopElevator.AnimationType.EaseInOutExpo:
                        return Ease.InOutExpo;
                    case LoopElevator.AnimationType.EaseInOutCirc:
                        return Ease.InOutCirc;
                    case LoopElevator.AnimationType.EaseInOutElastic:
                        return Ease.InOutElastic;
                    case LoopElevator.AnimationType.EaseInOutBack:
                        return Ease.InOutBack;
                    case LoopElevator.AnimationType.EaseInOutBounce:
                        return Ease.InOutBounce;
                    default:
                        return Ease.Linear;
                }
            }
        }

        private Tweener elevatorMotionTweener
        {
            get
            {
                return this.elevatorMotionTweenerCache;
            }
            set
            {
                if (this.elevatorMotionTweenerCache != null)
                {
                    this.elevatorMotionTweenerCache.Kill(false);
                }
                this.elevatorMotionTweenerCache = value;
            }
        }

        /// <summary>
        /// Caches both marker positions and fills a missing Rigidbody2D from the moving object. If
        /// none is found the field stays null and the transform is tweened instead. The object is
        /// placed at the start so the first forward leg begins there.
        /// </summary>
        private void Awake()
        {
            startPosition = serviceObjects.StartPoint.position;
            endPosition = serviceObjects.EndPoint.position;

            if (serviceObjects.ElevatingObjectRigidbody2D == null)
            {
                serviceObjects.ElevatingObjectRigidbody2D = serviceObjects.ElevatingObject.GetComponent<Rigidbody2D>();
            }

            serviceObjects.ElevatingObject.position = startPosition;
        }

        private void OnEnable()
        {
            ForvardAnimation();
            ServiceObjectsPositionChanged += ServiceObjectsPositionChangedAction;
        }

        private void OnDisable()
        {
            ServiceObjectsPositionChanged -= ServiceObjectsPositionChangedAction;
        }

        /// <summary>
        /// Unity's Vector3 == treats vectors within about 1e-5 of each other as equal, so
        /// sub-threshold drift does not trigger a reset.
        /// </summary>
        private void Update()
        {
            if (serviceObjects.StartPoint.position != startPosition || serviceObjects.EndPoint.position != endPosition)
            {
                ServiceObjectsPositionChanged?.Invoke();
            }
        }

        /// <summary>
        /// The target is the live EndPoint position when ServiceObjectsCanMove is true, otherwise
        /// the cached endPosition. The physics body is tweened when present, otherwise the
        /// transform.
        /// </summary>
        private void ForvardAnimation()
        {
            if (serviceObjects.ElevatingObjectRigidbody2D != null)
            {
                if (ServiceObjectsCanMove)
                {
                    elevatorMotionTweener = serviceObjects.ElevatingObjectRigidbody2D.DOMove(serviceObjects.EndPoint.position, animationSpeed)
                            .SetEase(EaseAnimationType).OnComplete(new TweenCallback(this.BackAnimation));
                }
                else
                {
                    elevatorMotionTweener = serviceObjects.ElevatingObjectRigidbody2D.DOMove(endPosition, animationSpeed)
                            .SetEase(EaseAnimationType).OnComplete(new TweenCallback(this.BackAnimation));
                }
            }
            else
            {
                if (ServiceObjectsCanMove)
                {
                    elevatorMotionTweener = serviceObjects.ElevatingObject.DOMove(serviceObjects.EndPoint.position, animationSpeed)
                            .SetEase(EaseAnimationType).OnComplete(new TweenCallback(this.BackAnimation));
                }
                else
                {
                    elevatorMotionTweener = serviceObjects.ElevatingObject.DOMove(endPosition, animationSpeed)
                            .SetEase(EaseAnimationType).OnComplete(new TweenCallback(this.BackAnimation));
                }
            }
        }

        /// <summary>
        /// Mirrors ForvardAnimation toward the start point and hands control back to it on
        /// completion, which keeps the loop going.
        /// </summary>
        private void BackAnimation()
        {
            if (serviceObjects.ElevatingObjectRigidbody2D != null)
            {
                if (ServiceObjectsCanMove)
                {
                    elevatorMotionTweener = serviceObjects.ElevatingObjectRigidbody2D.DOMove(serviceObjects.StartPoint.position, animationSpeed)
                            .SetEase(EaseAnimationType).OnComplete(new TweenCallback(this.ForvardAnimation));
                }
                else
                {
                    elevatorMotionTweener = serviceObjects.ElevatingObjectRigidbody2D.DOMove(startPosition, animationSpeed)
                            .SetEase(EaseAnimationType).OnComplete(new TweenCallback(this.ForvardAnimation));
                }
            }
            else
            {
                if (ServiceObjectsCanMove)
                {
                    elevatorMotionTweener = serviceObjects.ElevatingObject.DOMove(serviceObjects.StartPoint.position, animationSpeed)
                            .SetEase(EaseAnimationType).OnComplete(new TweenCallback(this.ForvardAnimation));
                }
                else
                {
                    elevatorMotionTweener = serviceObjects.ElevatingObject.DOMove(startPosition, animationSpeed)
                            .SetEase(EaseAnimationType).OnComplete(new TweenCallback(this.ForvardAnimation));
                }
            }
        }

        /// <summary>
        /// Recaching before the snap and restart stops Update from firing again on the next frame
        /// for the same marker positions.
        /// </summary>
        private void ServiceObjectsPositionChangedAction()
        {
            startPosition = serviceObjects.StartPoint.position;
            endPosition = serviceObjects.EndPoint.position;

            serviceObjects.ElevatingObject.position = startPosition;
            ForvardAnimation();
        }

        /// <summary>
        /// Unity stores enum fields as their integer values, so reordering these entries would
        /// change the easing already saved on existing objects.
        /// </summary>
        public enum AnimationType
        {
            Linear,
            EaseInOutSine,
            EaseInOutQuad,
            EaseInOutCubic,
            EaseInOutQuart,
            EaseInOutQuint,
            EaseInOutExpo,
            EaseInOutCirc,
            EaseInOutElastic,
            EaseInOutBack,
            EaseInOutBounce
        }

        /// <summary>
        /// Serializable so the four references can be edited as one group in the inspector.
        /// </summary>
        [Serializable]
        public struct ServiceObjects
        {
            public UnityEngine.Transform StartPoint;

            public UnityEngine.Transform EndPoint;

            public UnityEngine.Transform ElevatingObject;

            public UnityEngine.Rigidbody2D ElevatingObjectRigidbody2D;
        }
    }
}
