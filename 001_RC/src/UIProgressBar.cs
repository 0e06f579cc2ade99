/*
 * Vertical bar with a value label riding its top edge, showing a value against MaxValue and
 * flagging overflow. SetValue tweens CurrentValue with DOTween, and every step goes through the
 * CurrentValue setter. That setter recomputes the clip height, label position and label text, and
 * sets BarState. A change of BarState recolours the bar and swaps the pointer sprite. Awake fills
 * the state colours from the inspector fields and applies the initial state.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Полоса прогресса бустеров.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    public enum ProgressBarState
    {
        Normal = 0,
        Overflow = 1,
    }

    public enum ProgressBarIcon
    {
        /// <summary>
        /// The enum's numeric value is used as the label icon's sprite id in Awake.
        /// </summary>
        Mass = 230,
    }

    #region Serializable
    [SerializeField] private tk2dClippedSprite progressIndicator;
    [SerializeField] private Transform labelTransform;
    [SerializeField] private tk2dSprite labelIcon;
    [SerializeField] private tk2dSprite pointerSprite;
    [SerializeField] private ShadowTextMesh labelTextMesh;

    [SerializeField] private float tweenDuration = 1.0f;
    [SerializeField] private Ease tweenEasyType = Ease.InQuart;

    /// <summary>
    /// SetMaxValue refreshes the bar when the value differs, whereas assigning this field directly
    /// does not refresh it.
    /// </summary>
    [SerializeField] public float MaxValue;

    [SerializeField] private Color normalColor = Color.green;
    [SerializeField] private Color overflowColor = Color.red;
    #endregion //Serializable

    #region Values
    [SerializeField] private ProgressBarIcon barIcon = ProgressBarIcon.Mass;
    [SerializeField] private int roundDecimals;

    private Tweener progressTweener;
    private Tweener pointerTweener;

    /// <summary>
    /// Pointer sprite id for each state, applied in onStateChanged.
    /// </summary>
    private Dictionary<ProgressBarState, int> stateSprites = new Dictionary<ProgressBarState, int>()
    {
        { ProgressBarState.Normal, 232},
        { ProgressBarState.Overflow, 231},
    };

    /// <summary>
    /// Filled in Awake from normalColor and overflowColor, so inspector edits to those fields are
    /// picked up.
    /// </summary>
    private Dictionary<ProgressBarState, Color> stateColors = new Dictionary<ProgressBarState, Color>();

    private float currentValue;
    private ProgressBarState state;
    #endregion //Values

    #region Getter & Setter
    public float CurrentValue
    {
        get
        {
            return currentValue;
        }

        set
        {
            currentValue = value;
            onParameterUpdate();
        }
    }

    public ProgressBarState BarState
    {
        get
        {
            return state;
        }

        set
        {
            // onStateChanged runs only on a real state change, not on every value update.
            if (value != state)
            {
                state = value;
                onStateChanged();
            }
        }
    }
    #endregion //Getter & Setter

    #region Public
    public void SetValueImmediately(float value)
    {
        // Goes through a zero-duration tween rather than setting the value directly, so any
        // running tween is still killed first.
        SetValue(value, 0, Ease.Linear);
    }

    public void SetValue(float value)
    {
        SetValue(value, tweenDuration, tweenEasyType);
    }

    public void SetValue(float value, float duration, Ease easyType)
    {
        if (progressTweener != null)
        {
            // Killing the running tween stops two tweens from writing CurrentValue at once. The
            // new tween starts from the current value, which may be mid-tween.
            progressTweener.Kill();
        }

        progressTweener = DOTween.To(x => CurrentValue = x, CurrentValue, value, duration).SetEase(easyType);
    }

    public void SetMaxValue(float maxValue)
    {
        if (maxValue != MaxValue)
        {
            MaxValue = maxValue;
            onParameterUpdate();
        }
    }

    public void IndicateOverflow()
    {
        // Starts the pulse only when none is running, so repeated calls during a pulse are
        // ignored.
        if (pointerTweener == null || !pointerTweener.IsActive() || pointerTweener.IsComplete())
        {
            // The label scales to 1.15 and back twice: 4 yoyo loops of 0.5 seconds, about 2
            // seconds in all.
            pointerTweener = labelTransform.DOScale(1.15f, 0.5f).SetEase(Ease.InOutQuart).SetLoops(4, LoopType.Yoyo).SetAutoKill();
        }
    }
    #endregion //Public

    #region MonoBehaviour
    void Awake()
    {
        labelIcon.SetSprite((int)barIcon);

        stateColors[ProgressBarState.Normal] = normalColor;
        stateColors[ProgressBarState.Overflow] = overflowColor;

        onStateChanged();
    }

    void OnDestroy()
    {
        if (progressTweener != null)
        {
            progressTweener.Kill();
        }

        if (pointerTweener != null)
        {
            pointerTweener.Kill();
        }
    }

    void Start()
    {
    }
    #endregion //MonoBehaviour

    #region Private
    private void onParameterUpdate()
    {
        // The fill is capped at 1, but the label and state use the raw value. For example, 150 of
        // 100 gives a full bar, label "150" and Overflow.
        var progressScale = Mathf.Min(1, currentValue / MaxValue);

        var tmpClipRect = progressIndicator.ClipRect;
        tmpClipRect.height = progressScale;
        progressIndicator.ClipRect = tmpClipRect;

        // The label's y follows the top of the filled part: 0.1 plus the bar's full height times
        // the fill.
        labelTransform.localPosition = new Vector3(labelTransform.localPosition.x,
                                                    0.1f + 2 * progressScale * progressIndicator.GetBounds().extents.y,
                                                    labelTransform.localPosition.z);

        // For example, roundDecimals 1 turns 12.345 into "12.3".
        labelTextMesh.setText(Math.Round(currentValue, roundDecimals).ToString());

        BarState = (currentValue > MaxValue) ? ProgressBarState.Overflow : ProgressBarState.Normal;
    }

    private void onStateChanged()
    {
        progressIndicator.color = stateColors[state];
        pointerSprite.SetSprite(stateSprites[state]);
    }
    #endregion //Private
}
