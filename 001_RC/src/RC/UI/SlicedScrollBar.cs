/*
 * Draws a scroll thumb, the sliced sprite, whose length and position follow a tk2d scrollable area
 * along its scroll axis. A scroll event first updates the content length, which recomputes the
 * thumb length if it changed. It then places the thumb between leftBorder and rightBorder, pinning
 * it to a border and shrinking it when the content is pulled past an end. A touch down on the
 * content fades the thumb in and a touch up fades it out; Start leaves it transparent. All sizes
 * are in world units, converted from sprite pixels through PixelsPerMeter.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace RC.UI
{
  public class SlicedScrollBar : MonoBehaviour
  {
    #region Attributes
    #region Serialize fields
    [SerializeField]
    private tk2dUIScrollableArea scrollableArea;
    [SerializeField]
    private tk2dUIItem scrollingContentUIItem;
    [SerializeField]
    private tk2dSlicedSprite slicedBaloon;

    
    [SerializeField]
    private BoxCollider scrollBoxCollider;
    #endregion

    private Transform slicedBaloonTransformCache;

    /// <summary>
    /// Thumb length from the last calculateBaloonSize; the edge shrink in calculateBaloonPosition
    /// scales this value, not the current width.
    /// </summary>
    private float originalBaloonWidth;

    #region Baloon properties
    /// <summary>
    /// Smallest thumb length while it is shrunk at an end, set in Start to 15 pixels in world
    /// units.
    /// </summary>
    private float minBaloonSize;
    private const float EPSILON = 0.01f;
    private const float PADDING = 0.3f;
    /// <summary>
    /// Track ends in world units, each inset by PADDING from a screen edge.
    /// </summary>
    private float leftBorder;
    private float rightBorder;
    private float scrollAreaSizeCache;

    private Transform slicedBaloonTransform
    {
      get
      {
        if( slicedBaloonTransformCache == null )
        {
          slicedBaloonTransformCache = slicedBaloon.transform;
        }
        return slicedBaloonTransformCache;
      }
      set
      {
        slicedBaloonTransformCache = value;
      }
    }

    private float slicedBaloonWidth
    {
      get
      {
        // Sprite dimensions are in pixels; this property reads and writes the x length in world
        // units and keeps the y dimension.
        return ( slicedBaloon.dimensions.x / CameraConfig.PixelsPerMeter );
      }
      set
      {
        slicedBaloon.dimensions = new Vector2( value * CameraConfig.PixelsPerMeter, slicedBaloon.dimensions.y );
      }
    }

    private float scrollAreaSize
    {
      get
      {
        return scrollAreaSizeCache;
      }
      set
      {
        // Changes under EPSILON are ignored, so the thumb length is recomputed only when the
        // content length really changes.
        if( Math.Abs( scrollAreaSizeCache - value ) > EPSILON )
        {
          scrollAreaSizeCache = value;
          calculateBaloonSize();
        }
      }
    }
    #endregion

    #region visibility tweener
    private DG.Tweening.Tween hotWeenBarOffAnimationCache;

    private DG.Tweening.Tween hotWeenBarOnAnimationCache;

    private DG.Tweening.Tween hotWeenBarOffAnimation
    {
      get
      {
        return hotWeenBarOffAnimationCache;
      }
      set
      {
        // Setting either tween property kills the tween it replaces, so assigning null stops a
        // running fade.
        if( hotWeenBarOffAnimationCache != null )
          hotWeenBarOffAnimationCache.Kill();
        hotWeenBarOffAnimationCache = value;
      }
    }

    private DG.Tweening.Tween hotWeenBarOnAnimation
    {
      get
      {
        return hotWeenBarOnAnimationCache;
      }
      set
      {
        if( hotWeenBarOnAnimationCache != null )
          hotWeenBarOnAnimationCache.Kill();
        hotWeenBarOnAnimationCache = value;
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Этот метод вызыватся в том случии когда происходит скроллинкг
    /// Определяет и двигает/изменяет скалать положения полозка
    /// </summary>
    /// <param name="eventArea">Parent object</param>
    private void onScrollAction( tk2dUIScrollableArea eventArea )
    {
      // Order matters: the length update may resize the thumb, and the position step then uses the
      // new width.
      scrollAreaSize = eventArea.ContentLength;
      calculateBaloonPosition( eventArea );
    }

    void OnEnable()
    {
      scrollableArea.OnScroll += onScrollAction;

      scrollingContentUIItem.OnDown += onDownOnScrollArea;
      scrollingContentUIItem.OnUp += onUpOnScrollArea;
    }

    void Start()
    {
      minBaloonSize = 15.0f / CameraConfig.PixelsPerMeter;
      leftBorder = PADDING;

      // The track spans the screen along the scroll axis; for any other axis rightBorder stays 0.
      switch( scrollableArea.scrollAxes )
      {
        case tk2dUIScrollableArea.Axes.XAxis:
          rightBorder = CameraConfig.ScreenWidth / ( CameraConfig.PixelsPerMeter * CameraConfig.CameraZoomFactor ) - PADDING;
          break;
        case tk2dUIScrollableArea.Axes.YAxis:
          rightBorder = CameraConfig.ScreenHeight / ( CameraConfig.PixelsPerMeter * CameraConfig.CameraZoomFactor ) - PADDING;
          break;
        default:
          break;
      }
      calculateBaloonPosition( scrollableArea );
      // The thumb starts hidden and only shows after a touch.
      slicedBaloon.color = ColorPresets.TRANSPARENT;
    }

    void OnDisable()
    {
      scrollableArea.OnScroll -= onScrollAction;
      scrollingContentUIItem.OnDown -= onDownOnScrollArea;
      scrollingContentUIItem.OnUp -= onUpOnScrollArea;
    }

    #region Visibility functions

    private void onDownOnScrollArea()
    {
      if( hotWeenBarOnAnimation != null )
        hotWeenBarOnAnimation = null;
      if( hotWeenBarOffAnimation != null )
        hotWeenBarOffAnimation = null;
      // A collider narrower than 0.1 units skips the fade. The running fades have already been
      // stopped, so the thumb stays as it is.
      if( scrollBoxCollider.size.x < 0.1 )
      {
        return;
      }
      hotWeenBarOnAnimation = slicedBaloon.DOColor( ColorPresets.NORMAL, 0.1f ).OnComplete( () =>
      {
        hotWeenBarOnAnimation = null;
      } ).SetEase( Ease.Linear );
    }

    private void onUpOnScrollArea()
    {
      if( hotWeenBarOnAnimation != null )
        hotWeenBarOnAnimation = null;
      if( hotWeenBarOffAnimation != null )
        hotWeenBarOffAnimation = null;
      if( scrollBoxCollider.size.x < 0.1 )
      {
        return;
      }
      hotWeenBarOffAnimation = slicedBaloon.DOColor( ColorPresets.TRANSPARENT, 0.4f ).OnComplete( () =>
      {
        hotWeenBarOnAnimation = null;
      } ).SetEase( Ease.Linear );
    }
    #endregion

    #region Calculating positions
    /// <summary>
    /// Определяем и меняем положения полозка и его ширину
    /// </summary>
    /// <param name="eventArea">Event area.</param>
    private void calculateBaloonPosition( tk2dUIScrollableArea eventArea )
    {
      // Content units scrolled per unit of thumb travel: the scrollable distance over the free
      // track. Content 18.8, visible 9.4, track 9.4 and thumb 4.7 give 9.4 / 4.7 = 2.
      float scrollAreaWidth = ( ( eventArea.ContentLength - eventArea.VisibleAreaLength ) / ( rightBorder - leftBorder - slicedBaloonWidth ) );
      // Thumb centre: with a ratio of 2, a DestValue of 4.7 gives 4.7 / 2 + 4.7 / 2 = 4.7.
      float pos = eventArea.DestValue / scrollAreaWidth + slicedBaloonWidth / 2;

      float halfOfBaloonWidth = ( originalBaloonWidth / 2 );

      // If the centre comes within half a thumb of a border, the thumb is instead anchored by its
      // end at that border. With borders 0.3 and 9.7 and a thumb of 4.7, the centre moves freely
      // between 2.65 and 7.35.
      if( pos < leftBorder + halfOfBaloonWidth )
      {
        slicedBaloon.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
        slicedBaloonTransform.localPosition = new Vector3( leftBorder, slicedBaloonTransform.localPosition.y, slicedBaloonTransform.localPosition.z );
      }
      else if( pos > rightBorder - halfOfBaloonWidth )
      {
        slicedBaloon.anchor = tk2dBaseSprite.Anchor.MiddleRight;
        slicedBaloonTransform.localPosition = new Vector3( rightBorder, slicedBaloonTransform.localPosition.y, slicedBaloonTransform.localPosition.z );
      }
      else
      {
        slicedBaloon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        slicedBaloonTransform.localPosition = new Vector3( pos, slicedBaloonTransform.localPosition.y, slicedBaloonTransform.localPosition.z );
      }

      //set baloon size 
      float newSize = 0.0f;
      switch( slicedBaloon.anchor )
      {
        case tk2dBaseSprite.Anchor.MiddleLeft:
          // At a border the length is originalBaloonWidth times one minus eventArea.DestCoeff, and
          // never below minBaloonSize.
          newSize = originalBaloonWidth - originalBaloonWidth * eventArea.DestCoeff;
          if( newSize < minBaloonSize )
          {
            newSize = minBaloonSize;
          }

          slicedBaloonWidth = newSize;
          break;
        case tk2dBaseSprite.Anchor.MiddleCenter:
          // Back between the borders, the full length is restored from the content length.
          calculateBaloonSize();
          break;
        case tk2dBaseSprite.Anchor.MiddleRight:
          newSize = originalBaloonWidth - originalBaloonWidth * eventArea.DestCoeff;
          if( newSize < minBaloonSize )
          {
            newSize = minBaloonSize;
          }
          slicedBaloonWidth = newSize;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Определяем размер полозка и сеттим его для изменения ширины
    /// </summary>
    private void calculateBaloonSize()
    {
      // Skipped while the content length is near zero, where the division below would fail.
      if( Math.Abs( scrollAreaSize ) < EPSILON )
      {
        return;
      }
      // Length is the track times the track over the content length: a track of 9.4 and content of
      // 18.8 give 9.4 * 0.5 = 4.7.
      slicedBaloonWidth = ( ( rightBorder - leftBorder ) * ( ( rightBorder - leftBorder ) / scrollAreaSize ) );
      originalBaloonWidth = slicedBaloonWidth;
    }
    #endregion
  }
}
