// Stand-in for the 2D Toolkit (tk2d) UI system: items (buttons), touches, the UI manager, scrollable areas and masks, written for this project's build.
using System;
using UnityEngine;

/// <summary>One touch as the UI sees it.</summary>
public struct tk2dUITouch
{
    public TouchPhase phase;
    public int fingerId;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float deltaTime;

    public tk2dUITouch(TouchPhase phase, int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime)
    {
        this.phase = phase;
        this.fingerId = fingerId;
        this.position = position;
        this.deltaPosition = deltaPosition;
        this.deltaTime = deltaTime;
    }
}

/// <summary>
/// Holds the UI-wide press event. There is no touch input headless: a tk2dUIItem's Simulate methods
/// report their presses here.
/// </summary>
public class tk2dUIManager : MonoBehaviour
{
    private static tk2dUIManager instance;

    /// <summary>Raised for every press that begins, before the pressed item's own events.</summary>
    public event Action OnAnyPress;

    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<tk2dUIManager>();
            if (instance == null)
                instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
            instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    internal void RaiseAnyPress()
    {
        if (OnAnyPress != null)
            OnAnyPress();
    }
}

/// <summary>
/// A pressable UI item. Headless there are no touches; the Simulate methods press and release the item
/// and raise its events in tk2d's order: down on press; up, then click (when released over the item),
/// then release when the touch ends.
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;
    public event Action OnRelease;

    private bool isPressed;
    private tk2dUITouch touch;

    public bool IsPressed { get { return isPressed; } }

    /// <summary>The touch that pressed the item, updated until it ends.</summary>
    public tk2dUITouch Touch { get { return touch; } }

    /// <summary>A touch begins on the item at the given screen position: OnAnyPress, OnDown. A disabled or inactive item takes no touch.</summary>
    public void SimulateDown(Vector2 screenPosition)
    {
        if (isPressed || !enabled || !gameObject.activeInHierarchy)
            return;
        touch = new tk2dUITouch(TouchPhase.Began, 0, screenPosition, Vector2.zero, 0f);
        isPressed = true;
        tk2dUIManager manager = tk2dUIManager.Instance;
        if (manager != null)
            manager.RaiseAnyPress();
        if (OnDown != null) OnDown();
    }

    public void SimulateDown()
    {
        SimulateDown(Vector2.zero);
    }

    /// <summary>
    /// The pressing touch ends. Over the item: OnUp, OnClick, OnRelease. Off the item: OnUp, OnRelease
    /// (no click).
    /// </summary>
    public void SimulateUp(bool overItem = true)
    {
        if (!isPressed)
            return;
        isPressed = false;
        touch = new tk2dUITouch(TouchPhase.Ended, touch.fingerId, touch.position, Vector2.zero, Time.deltaTime);
        if (OnUp != null) OnUp();
        if (overItem)
        {
            if (OnClick != null) OnClick();
        }
        if (OnRelease != null) OnRelease();
    }

    /// <summary>A tap on the item: SimulateDown then SimulateUp over it.</summary>
    public void SimulateClick()
    {
        SimulateDown();
        SimulateUp(true);
    }
}

/// <summary>
/// A scrolling area. Value is the scroll position 0..1 over the scrollable length
/// (ContentLength - VisibleAreaLength). DestValue is the content offset, in units, that the area is
/// heading for; DestCoeff is how far that goes past either end, as a part of VisibleAreaLength.
/// There is no swipe input headless, so SwipeCurrVelocity stays 0 and DestValue follows Value.
/// </summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes
    {
        XAxis,
        YAxis,
    }

    public Axes scrollAxes = Axes.YAxis;
    public Transform contentContainer;

    [SerializeField] private float contentLength = 1.0f;
    [SerializeField] private float visibleAreaLength = 1.0f;
    private float percent = 0.0f;
    private float destValue = 0.0f;

    /// <summary>Raised when Value changes through its setter.</summary>
    public event Action<tk2dUIScrollableArea> OnScroll;

    public float ContentLength
    {
        get { return contentLength; }
        set { contentLength = value; MoveContent(); }
    }

    public float VisibleAreaLength
    {
        get { return visibleAreaLength; }
        set { visibleAreaLength = value; MoveContent(); }
    }

    public float Value
    {
        get { return percent; }
        set
        {
            float newPercent = Mathf.Clamp01(value);
            if (newPercent != percent)
            {
                percent = newPercent;
                MoveContent();
                if (OnScroll != null)
                    OnScroll(this);
            }
            else
            {
                MoveContent();
            }
        }
    }

    public float DestValue
    {
        get { return destValue; }
        set { destValue = value; }
    }

    public float DestCoeff
    {
        get
        {
            float range = Mathf.Max(0.0f, contentLength - visibleAreaLength);
            float beyond = destValue < 0.0f ? -destValue : destValue > range ? destValue - range : 0.0f;
            return visibleAreaLength > 0.0f ? Mathf.Clamp01(beyond / visibleAreaLength) : 0.0f;
        }
    }

    public float SwipeCurrVelocity
    {
        get { return 0.0f; }
    }

    public void SetScrollPercentWithoutEvent(float newScrollPercent)
    {
        percent = Mathf.Clamp01(newScrollPercent);
        MoveContent();
    }

    // Places the content at the scroll position and points DestValue at it.
    private void MoveContent()
    {
        float range = Mathf.Max(0.0f, contentLength - visibleAreaLength);
        destValue = percent * range;
        if (contentContainer != null)
        {
            Vector3 pos = contentContainer.localPosition;
            if (scrollAxes == Axes.XAxis)
                pos.x = -destValue;
            else
                pos.y = destValue;
            contentContainer.localPosition = pos;
        }
    }
}

/// <summary>A rectangle that hides what lies behind it; Build would make its mesh.</summary>
public class tk2dUIMask : MonoBehaviour
{
    public Vector2 size = new Vector2(1, 1);
    public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

    public void Build()
    {
    }
}
