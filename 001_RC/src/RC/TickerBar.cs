/*
 * Scrolls the ticker text from CoreDataSocial.TickerData leftward across the bar in an endless
 * loop. OnEnable asks SyncManager for the data, subscribes to its loaded and failed events, and
 * draws straight away with whatever text is already present. Each pass ends by calling updateBar
 * again, which resets x to 0 and starts a new pass. A failed load stops the scroll and clears the
 * text.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Верхняя строка - тикер.
    /// </summary>
    public class TickerBar: MonoBehaviour
    {
        [SerializeField] private tk2dTextMesh textMesh;

        /// <summary>
        /// Each pass takes this many seconds whatever the text length, so longer text moves faster.
        /// </summary>
        private static readonly float AnimationTime = 30.0f;
        
        private Transform thisTransformCache;
        /// <summary>
        /// Lazily caches the GameObject's transform on first read.
        /// </summary>
        private Transform thisTransform
        {
            get
            {
                if (thisTransformCache == null)
                {
                    thisTransformCache = gameObject.transform;
                }

                return thisTransformCache;
            }

            set => thisTransformCache = value;
        }

        private Tweener localMoveAnimation;

        void OnEnable()
        {
            // Start load ticker data
            SyncManager.GetTickerData();

            SyncManager.TickerDataLoaded += updateBar;
            SyncManager.TickerDataLoadFailed += loadFailed;

            updateBar();
        }

        private void OnDisable()
        {
            SyncManager.TickerDataLoaded -= updateBar;
            SyncManager.TickerDataLoadFailed -= loadFailed;
        }

        void updateBar()
        {
            if (localMoveAnimation != null)
            {
                // Kill(false) stops the tween without completing it, so its OnComplete restart
                // does not fire as well.
                localMoveAnimation.Kill(false);
            }

            thisTransform.localPosition = new Vector3(0, thisTransform.localPosition.y, thisTransform.localPosition.z);

            textMesh.text = CoreDataSocial.TickerData;

            // With empty text, the bar stays at x = 0 and no tween is created.
            if (textMesh.text.Equals(string.Empty))
            {
                return;
            }

            // Screen width is converted from pixels to world units. The travel is the text width
            // plus the screen width; for example, text 12 wide on a screen 10 wide moves to x =
            // -22 over 30 seconds.
            var screenWidthInPoints = CameraConfig.ScreenWidth / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter);
            var distanse = textMesh.GetEstimatedMeshBoundsForString(textMesh.text).size.x + screenWidthInPoints;

            localMoveAnimation = thisTransform.DOLocalMoveX(-distanse, AnimationTime).SetEase(Ease.Linear).OnComplete(updateBar);
        }

        private void loadFailed()
        {
            if (localMoveAnimation != null)
            {
                localMoveAnimation.Kill(false);
            }

            textMesh.text = string.Empty;
        }
    }
}
