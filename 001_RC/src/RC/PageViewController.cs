/*
 * Drives a horizontally paged area: page transforms sit under pagesAreaTransform, and the whole
 * area is slid so the current page lands at its origin. SetPagesAreaContent builds one dot per
 * page, resets the pointer and starts the first slide. The pan handler drags the area with the
 * finger, and on release calculatePositionOfPages snaps to the nearest neighbour; the flick
 * handler steps one or more pages. Every move goes through pagesMoveAnimationTweener, whose
 * property kills the running tween first, so only the newest slide plays. pagesAreaObjectsPointer
 * is the shared page index and keeps the dot highlight in step.
 */
using UnityEngine;
using System.Collections.Generic;

using TouchScript.Gestures;
using DG.Tweening;

namespace RC
{
  public class PageViewController : MonoBehaviour
  {
    #region serialezed fields
    [SerializeField]
    private BoxCollider pagesAreaBoxCollider;
    [SerializeField]
    private Transform pagesAreaTransform;
    [SerializeField]
    private Transform pagesButtonsTransform;
    [SerializeField]
    private tk2dUIMask rightMask;
    [SerializeField]
    private tk2dUIMask leftMask;
    [SerializeField]
    private tk2dSprite pageDotPref;
    #endregion

    /// <summary>
    /// One dot sprite per page, in page order, so index i belongs to pagesAreaObjects[i].
    /// </summary>
    private List<tk2dSprite> pageDots = new List<tk2dSprite>();

    private List<Transform> pagesAreaObjects = new List<Transform>();

    /// <summary>
    /// Level name to page position map, handed to the game mode when it picks the starting page;
    /// UpdatePagesAreaContent reuses the stored one.
    /// </summary>
    private Dictionary<Level.Level.LevelName, int> nameLevelPerPosition = new Dictionary<Level.Level.LevelName, int>();

    private int pagesAreaObjectsPointerCache;

    private DG.Tweening.Tweener pagesMoveAnimationCache;

    private PanGesture panGestureCache;
    private FlickGesture flickGestureCache;

    /// <summary>
    /// Area position recorded when a drag ended; calculatePositionOfPages compares against it to
    /// tell which way the last drag went.
    /// </summary>
    private Vector3 prevPagesAreaPosition = Vector3.zero;

    /// <summary>
    /// Seconds each page slide takes.
    /// </summary>
    private const float timeOfPagesMoveAnimation = 0.5f;
    private const int pageDotEnable = 7;
    private const int pageDotDisable = 9;

    private int pagesAreaObjectsPointer
    {
      get
      {
        return pagesAreaObjectsPointerCache;
      }
      set
      {
        // Writes take effect only when both the old and the new index are valid dot indices;
        // otherwise the value is dropped and the pointer stays. A valid write sets the old dot to
        // sprite 9 and the new one to sprite 7, the same values as pageDotDisable and
        // pageDotEnable.
        if( pageDots.Count > pagesAreaObjectsPointerCache && pageDots.Count > value )
        {
          pageDots[pagesAreaObjectsPointerCache].SetSprite( 9 );
          pageDots[value].SetSprite( 7 );
          pagesAreaObjectsPointerCache = value;
        }
      }
    }

    private DG.Tweening.Tweener pagesMoveAnimation
    {
      get
      {
        return pagesMoveAnimationCache;
      }
      set
      {
        // Assigning a new tween kills the previous one first, so overlapping page moves never
        // fight over the area position.
        if( pagesMoveAnimationCache != null )
          pagesMoveAnimationCache.Kill();
        pagesMoveAnimationCache = value;
      }
    }

    private PanGesture panGesture
    {
      get
      {
        // Found on this GameObject on first use and cached.
        if( panGestureCache == null )
        {
          panGestureCache = GetComponent<PanGesture>();
        }
        return panGestureCache;
      }
      set
      {
        panGestureCache = value;
      }
    }

    private FlickGesture flickGesture
    {
      get
      {
        if( flickGestureCache == null )
        {
          flickGestureCache = GetComponent<FlickGesture>();
        }
        return flickGestureCache;
      }
      set
      {
        flickGestureCache = value;
      }
    }

    void Awake()
    {
      // Initialises DOTween before this component creates any tween.
      DOTween.Init();
    }

    #region Unity building functions
    void OnEnable()
    {
      panGesture.StateChanged += new System.EventHandler<TouchScript.Events.GestureStateChangeEventArgs>( HandlePanStateChanged );
      flickGesture.StateChanged += HandleFlickStateChanged;

      // Screen size converted from pixels to world units by dividing by zoom times pixels per
      // meter: 1024 px at zoom 1 and 100 px per meter gives 10.24 units. Both masks get this size
      // and are rebuilt to apply it.
      var size = new Vector2( ( CameraConfig.ScreenWidth / ( CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter ) ) , ( CameraConfig.ScreenHeight / ( CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter ) ) );
      leftMask.size = rightMask.size = size;

      leftMask.Build();
      rightMask.Build();

      // Seeds the drag reference, so the first pan is compared against the area's starting
      // position.
      prevPagesAreaPosition = pagesAreaTransform.localPosition;
    }

    void OnDisable()
    {
      // A new delegate for the same method and target compares equal, so this removes the handler
      // added in OnEnable.
      panGesture.StateChanged -= new System.EventHandler<TouchScript.Events.GestureStateChangeEventArgs>( HandlePanStateChanged );
      flickGesture.StateChanged -= HandleFlickStateChanged;
      // Stops a running slide so it does not keep moving the area while disabled.
      if( pagesMoveAnimation != null )
        pagesMoveAnimation.Kill();
    }
    #endregion
    /// <summary>
    /// Отображает выбранную страницу
    /// Вызывается из LevelsPageController
    /// Сеттит кнопки сверху
    /// </summary>
    /// <param name="pagesAreaObjects">Pages area objects.</param>
    public void SetPagesAreaContent( List<Transform> pagesAreaObjects, Dictionary<RC.Level.Level.LevelName, int> nameLevelPerPosition )
    {
      // SetActive(true) on an inactive object runs OnEnable, which subscribes the gestures and
      // sizes the masks.
      gameObject.SetActive( true );
      this.pagesAreaObjects = pagesAreaObjects;
      this.nameLevelPerPosition = nameLevelPerPosition;
      for( int i = 0; i < pagesAreaObjects.Count; i++ )
      {
        tk2dSprite dot = Instantiate( pageDotPref );
        dot.transform.parent = pagesButtonsTransform;
        // Dots are spaced one unit apart and shifted back by half the page count: with 4 pages the
        // x positions are -2, -1, 0 and 1.
        dot.transform.localPosition = new Vector3( i - ( pagesAreaObjects.Count / 2.0f ), 0.0f, 0.0f );
        pageDots.Add( dot );
      }

      // Must run after the dots exist, because its pointer write only reaches dot 0 when pageDots
      // is non-empty. It also sets the collider width.
      setDefaultConfiguration();

      // Needs at least one page, since this indexes the list with the current pointer.
      Transform newPositionPage = pagesAreaObjects[pagesAreaObjectsPointer];

      // The game mode may choose another page; its result passes through the pointer setter, so an
      // out-of-range value is ignored.
      setActivePointerOfPage();
      // The area moves to minus the page's x, so that page lands at the area's origin; y and z are
      // taken from the page.
      pagesMoveAnimationTweener( new Vector3( -newPositionPage.localPosition.x, newPositionPage.localPosition.y, newPositionPage.localPosition.z ) );
    }

    public void UpdatePagesAreaContent( List<Transform> pagesAreaObjects )
    {
      gameObject.SetActive( true );
      // SetPagesAreaContent appends new dots, so the old ones are destroyed and the list is
      // emptied first. The pointer field below is written directly because the setter ignores
      // writes while pageDots is empty.
      foreach( var item in pageDots )
      {
        Destroy( item.gameObject );
      }
      pageDots.Clear();
      // The old index names a dot that is gone, so the pointer restarts at the first page.
      pagesAreaObjectsPointerCache = 0;

      // Reuses the level map from the last SetPagesAreaContent call.
      SetPagesAreaContent( pagesAreaObjects, this.nameLevelPerPosition );
    }

    public void OpenPage()
    {
      // Activates only the neighbours of the current page, each after a bounds check, and leaves
      // the current page as it is; ClosePage is the exact reverse.
      if( pagesAreaObjectsPointer - 1 >= 0 )
      {
        pagesAreaObjects[pagesAreaObjectsPointer - 1].gameObject.SetActive( true );
      }
      if( pagesAreaObjectsPointer + 1 < pagesAreaObjects.Count )
      {
        pagesAreaObjects[pagesAreaObjectsPointer + 1].gameObject.SetActive( true );
      }
    }

    public void ClosePage()
    {
      if( pagesAreaObjectsPointer - 1 >= 0 )
      {
        pagesAreaObjects[pagesAreaObjectsPointer - 1].gameObject.SetActive( false );
      }
      if( pagesAreaObjectsPointer + 1 < pagesAreaObjects.Count )
      {
        pagesAreaObjects[pagesAreaObjectsPointer + 1].gameObject.SetActive( false );
      }
    }

    /// <summary>
    /// Deactivate the potentially borrowing page.
    /// Set the position of the page into the default place on the right.
    /// </summary>
    private void defaultPagePositionLeft()
    {
      // Deactivates the previous page and shifts it right by half a screen width in world units
      // (screen width over zoom times pixels per meter times two).
      if( pagesAreaObjectsPointer - 1 >= 0 )
      {
        pagesAreaObjects[pagesAreaObjectsPointer - 1].gameObject.SetActive( false );
        pagesAreaObjects[pagesAreaObjectsPointer - 1].localPosition = pagesAreaObjects[pagesAreaObjectsPointer - 1].localPosition + new Vector3( CameraConfig.ScreenWidth / ( CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter * 2 ), 0.0f, 0.0f );
      }
    }

    /// <summary>
    /// Deactivate the potentially borrowing page.
    /// Set the position of the page into the default place on the left.
    /// </summary>
    private void defaultPagePositionRight()
    {
      // Mirror of the method above for the next page: it is deactivated and shifted left by half a
      // screen width.
      if( pagesAreaObjectsPointer + 1 < pagesAreaObjects.Count )
      {
        pagesAreaObjects[pagesAreaObjectsPointer + 1].gameObject.SetActive( false );
        pagesAreaObjects[pagesAreaObjectsPointer + 1].localPosition = pagesAreaObjects[pagesAreaObjectsPointer + 1].localPosition - new Vector3( CameraConfig.ScreenWidth / ( CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter * 2 ), 0.0f, 0.0f );
      }
    }

    /// <summary>
    /// Moving pages appearance while drag 'n' drop
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">State.</param>
    private void HandlePanStateChanged( object sender, TouchScript.Events.GestureStateChangeEventArgs e )
    {
      PanGesture pan = ( PanGesture )sender;

      if( e.State == Gesture.GestureState.Changed )
      {
        // While the finger moves, only x follows the pan delta; the area is dragged freely, with
        // no clamping at the first or last page.
        pagesAreaTransform.localPosition = new Vector3( pagesAreaTransform.localPosition.x + pan.LocalDeltaPosition.x , pagesAreaTransform.localPosition.y, pagesAreaTransform.localPosition.z );
      }
      else if( e.State == Gesture.GestureState.Ended )
      {
        // A release during a running slide is ignored, and prevPagesAreaPosition keeps its old
        // value.
        if( pagesMoveAnimation != null && pagesMoveAnimation.IsPlaying() )
        {
          return;
        }
        calculatePositionOfPages();
        // Recorded after the snap tween starts but before it moves the area, so this holds the
        // release position.
        prevPagesAreaPosition = pagesAreaTransform.localPosition;
      }
    }

    private void HandleFlickStateChanged( object sender, TouchScript.Events.GestureStateChangeEventArgs e )
    {
      if( e.State == Gesture.GestureState.Ended )
      {
        if( pagesMoveAnimation != null && pagesMoveAnimation.IsPlaying() )
        {
          return;
        }

        FlickGesture flick = ( FlickGesture )sender;
        if( UI.SplashDevMenu.isLogDebugInfo )
          Debug.Log( "PageViewController.HandleFlickStateChanged : Time " + flick.ScreenFlickTime );
        if( UI.SplashDevMenu.isLogDebugInfo )
          Debug.Log( "PageViewController.HandleFlickStateChanged : X: " + flick.ScreenFlickVector.x );
        if( UI.SplashDevMenu.isLogDebugInfo )
          Debug.Log( "PageViewController.HandleFlickStateChanged : Speed: " + flick.ScreenFlickVector.x / flick.ScreenFlickTime );

        float flickSpeed = Mathf.Abs( flick.ScreenFlickVector.x / flick.ScreenFlickTime );
        // Only the horizontal speed in screen pixels per second counts. Each 600 above 3200 adds a
        // page, and the result is clamped between 1 and the page count: 5000 gives (5000 - 3200) /
        // 600 = 3 pages, while any slower flick, even one with a negative result, gives 1.
        int pageMove = Mathf.Clamp( ( int )( ( flickSpeed - 3200 ) / 600 ), 1, pagesAreaObjects.Count );
        // Each step replaces the running tween, so only the slide to the final page is seen. Steps
        // past either end do nothing because the click methods are bounds checked.
        for( int i = 0; i < pageMove; i++ )
        {
          // A leftward flick (negative x) goes to the next page.
          if( flick.ScreenFlickVector.x < 0 )
          {
            btnNextPageClick();
          }
          else
          {
            btnPrevPageClick();
          }
        }
      }
    }

    private void btnNextPageClick()
    {
      // Moves forward only if a next page exists; otherwise nothing happens and no tween starts.
      if( pagesAreaObjectsPointer + 1 < pagesAreaObjects.Count )
      {
        pagesAreaObjectsPointer++;
        pagesMoveAnimationTweener( new Vector3( -pagesAreaObjects[pagesAreaObjectsPointer].localPosition.x, pagesAreaObjects[pagesAreaObjectsPointer].localPosition.y, pagesAreaObjects[pagesAreaObjectsPointer].localPosition.z ) );
      }
    }

    private void btnPrevPageClick()
    {
      // Moves back only from page 1 or later; on page 0 nothing happens.
      if( pagesAreaObjectsPointer > 0 )
      {
        pagesAreaObjectsPointer--;
        pagesMoveAnimationTweener( new Vector3( -pagesAreaObjects[pagesAreaObjectsPointer].localPosition.x, pagesAreaObjects[pagesAreaObjectsPointer].localPosition.y, pagesAreaObjects[pagesAreaObjectsPointer].localPosition.z ) );
      }
    }

    #region DOtween animation functions
    private void pagesMoveAnimationTweener( Vector3 newPosition )
    {
      // Assigning through the property kills any slide in progress. OutExpo makes the move fast at
      // first and then settle slowly.
      pagesMoveAnimation = pagesAreaTransform.DOLocalMove( newPosition, timeOfPagesMoveAnimation ).SetEase( Ease.OutExpo );
    }
    #endregion

    /// <summary>
    /// Вызывается первый раз после применения к сцене и включения нужно сетить стандартные значения и задавать положение кнопок страниц
    /// Стандартные значения включают поинтер активной страниицы, размеры pagesAreaBoxCollider
    /// </summary>
    private void setDefaultConfiguration()
    {
      pagesAreaObjectsPointer = 0;
      // Collider width becomes one screen width in world units; its y and z size are kept.
      pagesAreaBoxCollider.size = new Vector3( CameraConfig.ScreenWidth / ( CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter ), pagesAreaBoxCollider.size.y, pagesAreaBoxCollider.size.z );
    }

    private void setActivePointerOfPage()
    {
      pagesAreaObjectsPointer = CoreData.gameMode.SetActivePointerOfPage( nameLevelPerPosition, pagesAreaObjectsPointer );
    }

    /// <summary>
    /// Вызывать когда палец/мышь перестает быть на экране, а так же полсе применения соторых событийдля свайпов и перетаскиваний необходимо  выставить текущую позицию страницы на предел экрана
    /// </summary>
    private void calculatePositionOfPages()
    {
      // The direction of the finished drag comes from the x change since the last release, and a
      // growing x means a drag towards the previous page. If x is unchanged, no snap tween starts.
      if( prevPagesAreaPosition.x < pagesAreaTransform.localPosition.x )
      {
        if( pagesAreaObjectsPointer > 0 )
        {
          // The target area x for a page is minus the page's x, so this is the midpoint between
          // the current and previous targets. With pages at x 0 and 10 and the pointer on page 1,
          // the targets are 0 and -10 and the midpoint is -5. A release above -5 goes back to page
          // 0; otherwise the area springs back to page 1.
          float halfScreenOfWay = ( -pagesAreaObjects[pagesAreaObjectsPointer - 1].localPosition.x - pagesAreaObjects[pagesAreaObjectsPointer].localPosition.x ) / 2;
          if( pagesAreaTransform.localPosition.x > halfScreenOfWay )
          {
            pagesAreaObjectsPointer--;
          }
        }

        pagesMoveAnimationTweener( new Vector3( -pagesAreaObjects[pagesAreaObjectsPointer].localPosition.x, pagesAreaObjects[pagesAreaObjectsPointer].localPosition.y, pagesAreaObjects[pagesAreaObjectsPointer].localPosition.z ) );
      }
      else if( prevPagesAreaPosition.x > pagesAreaTransform.localPosition.x )
      {
        if( pagesAreaObjectsPointer < ( pagesAreaObjects.Count - 1 ) )
        {
          // Same midpoint test towards the next page: pages at 10 and 20 give targets -10 and -20
          // and a midpoint of -15, and a release below -15 advances the pointer.
          float halfScreenOfWay = ( -pagesAreaObjects[pagesAreaObjectsPointer + 1].localPosition.x - pagesAreaObjects[pagesAreaObjectsPointer].localPosition.x ) / 2;
          if( pagesAreaTransform.localPosition.x < halfScreenOfWay )
          {
            pagesAreaObjectsPointer++;
          }
        }
        pagesMoveAnimationTweener( new Vector3( -pagesAreaObjects[pagesAreaObjectsPointer].localPosition.x, pagesAreaObjects[pagesAreaObjectsPointer].localPosition.y, pagesAreaObjects[pagesAreaObjectsPointer].localPosition.z ) );
      }
    }
  }
}
