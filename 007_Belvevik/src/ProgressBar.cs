/*
 * Drives a bar through increasing, decreasing and resetting states. ProgressUpdate clamps the
 * percent for tinting and hands the raw percent to the routine for the current State. That routine
 * sets a filled sprite's fillAmount or resizes the sprite against maxWidth or a captured length. A
 * tracker sprite mirrors the bar while it increases. Entering eResetting through the State setter
 * tweens the tracker's scale to the bar's, then hides it and calls the reset callback. SpeedUp
 * tints the frame, and CorrectZoom rescales the bar against a scene zoom when _scaleWithZoom is
 * set.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    public enum ProgressState
    {
        eIncreasing,
        eDecreasing,
        eResetting,
        /// <summary>
        /// Count of states; SwitchNextState wraps back to eIncreasing at eResetting, so it never
        /// yields this value.
        /// </summary>
        eNUMBER_STATES
    }
    /// <summary>
    /// Numerator of the scale CorrectZoom applies.
    /// </summary>
    public float ZoomMaxLimit { get; set; }
    public UISprite progressSprite;
    public UISprite trackerSprite;
    public UISprite frameSprite;
    public bool vertical = false;
    public bool tintWhenNearFull = false;
    public float nearFullPercent = 0.95f;
    public Color defaultTint = Color.white;
    public Color speedUpTint = Color.green;
    public Color nearFullTint = new Color(0.85f, 0.45f, 0.10f, 1.0f);
    /// <summary>
    /// Full length, in pixels, of a non-filled bar while increasing; along height when vertical,
    /// otherwise width.
    /// </summary>
    public int maxWidth = 207;
    private bool _speedUp = false;
    private bool _usingFilledSprites = false;
    private ProgressState _state = ProgressState.eIncreasing;
    private OnProgressResetComplete _delegateMethod = null;
    /// <summary>
    /// Full length used while decreasing, captured from the tracker or the bar when State becomes
    /// eDecreasing.
    /// </summary>
    private int _progressMaxWidth = 0;
    private TweenScale _resettingScale = null;
    /// <summary>
    /// Clamped absolute percent from the last ProgressUpdate, read only by TintProgressBar.
    /// </summary>
    private float _percent = 0.0f;
    private void Start()
    {
        // Until CheckFilledSprite runs, ProgressUpdate resizes the sprite instead of setting
        // fillAmount; it is public so callers can run it before Start.
        CheckFilledSprite();
        TintProgressBar();
    }

    #region misc
    public bool _scaleWithZoom = false;
    public void CheckFilledSprite()
    {
        if (progressSprite is UIFilledSprite)
        {
            _usingFilledSprites = true;
        }
    }

    public void SetResetCallback(OnProgressResetComplete method)
    {
        _delegateMethod = method;
    }

    /// <summary>
    /// Cycles eIncreasing → eDecreasing → eResetting → eIncreasing. It writes _state directly, so
    /// the State setter's capture and tween steps do not run.
    /// </summary>
    public ProgressState SwitchNextState()
    {
        if (_state >= ProgressState.eResetting)
        {
            _state = ProgressState.eIncreasing;
            return _state;
        }
        return (++_state);
    }

    public ProgressState State
    {
        get { return _state; }
        set
        {
            // Assigning the current state again does nothing.
            if (_state != value)
            {
                _state = value;
                switch (_state)
                {
                case ProgressState.eIncreasing:
                    _resettingScale = null;
                    break;
                // Entering eDecreasing captures the tracker's current length (or the bar's own,
                // with no tracker) as the full length
                // for the decrease, so the bar shrinks from where it stopped and not from
                // maxWidth.
                case ProgressState.eDecreasing:
                    if (trackerSprite != null)
                    {
                        _progressMaxWidth = (vertical ? trackerSprite.height : trackerSprite.width);
                    }
                    else
                    {
                        _progressMaxWidth = (vertical ? progressSprite.height : progressSprite.width);
                    }
                    _resettingScale = null;
                    break;
                // Reached for eResetting and eNUMBER_STATES; starts the tracker tween.
                default:
                    LerpTracker();
                    break;
                }
            }
        }
    }
    #endregion

    #region progressing methods
    private bool IsIncreasingDone()
    {
        // Filled sprites are done at fillAmount 1; resized ones when their length reaches
        // maxWidth.
        if (_usingFilledSprites)
        {
            return ((UIFilledSprite)progressSprite).fillAmount >= 1.0f;

        }
        return (vertical ? (progressSprite.height >= maxWidth) : (progressSprite.width >= maxWidth));
    }

    private bool IsDecreasingDone()
    {
        if (_usingFilledSprites)
        {
            return ((UIFilledSprite)progressSprite).fillAmount <= 0.0f;

        }
        return (vertical ? (progressSprite.height <= 0) : (progressSprite.width <= 0));
    }

    private bool IsResettingDone()
    {
        if (trackerSprite != null)
        {
            // Done once the tracker is no longer than the bar, or at once when there is no
            // tracker.
            return (vertical ? (trackerSprite.height <= progressSprite.height) : (trackerSprite.width <= progressSprite.width));
        }
        return true;
    }

    public void ProgressUpdate(float percent)
    {
        // Only tinting uses this clamp; e.g. -1.2 becomes 1.0 here, while the raw -1.2 still goes
        // to the update routines.
        _percent = Mathf.Min(1.0f, Mathf.Max(0.0f, Mathf.Abs(percent)));
        switch(_state)
        {
        case ProgressState.eIncreasing:
            ProgressUpdateIncreasing(percent);
            break;

        case ProgressState.eDecreasing:
            ProgressUpdateDecreasing(percent);
            break;

        // eResetting and any other state update the bar as if increasing.
        default:
            ProgressUpdateIncreasing(percent);
            break;
        }
        TintProgressBar();
    }

    private void UpdateProgressColor(Color newColor)
    {

        // Setting color also overwrites alpha, so the alpha is saved and restored to keep any fade
        // in place.
        float LastKnownAlpha = progressSprite.alpha;

        progressSprite.color = newColor;
        progressSprite.alpha = LastKnownAlpha;
    }

    private void TintProgressBar()
    {
        if (tintWhenNearFull)
        {
            // Approximately lets a value a float rounding step below nearFullPercent still count
            // as near full.
            if (Mathf.Approximately(_percent, nearFullPercent) || _percent > nearFullPercent)
            {
                UpdateProgressColor(nearFullTint);
            }
            else
            {
                UpdateProgressColor(defaultTint);
            }
        }
        else
        {
            UpdateProgressColor(defaultTint);
        }
    }

    private void ProgressUpdateIncreasing(float percent)
    {
        // Zero or negative hides both bar and tracker and leaves their sizes as they were.
        if (percent <= 0.0f)
        {
            progressSprite.gameObject.SetActive(false);
            if (trackerSprite != null)
            {
                trackerSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            progressSprite.gameObject.SetActive(true);

            if (_usingFilledSprites)
            {
                ((UIFilledSprite)progressSprite).fillAmount = percent;
            }
            else
            {
                // Example, horizontal with maxWidth 207 and percent 0.4: width becomes
                // RoundToInt(82.8) = 83 and height keeps its own value.
                progressSprite.width = Mathf.RoundToInt(vertical ? progressSprite.width : maxWidth * percent);
                progressSprite.height = Mathf.RoundToInt(vertical ? maxWidth * percent : progressSprite.height);
            }
            if (trackerSprite != null)
            {
                trackerSprite.gameObject.SetActive(true);
                // The tracker copies the bar's size, so when decreasing starts it marks the length
                // reached.
                trackerSprite.width = progressSprite.width;
                trackerSprite.height = progressSprite.height;
            }
        }
    }

    private void ProgressUpdateDecreasing(float percent)
    {
        // Decreasing runs from full down: percent 0.2 with a captured length of 150 gives 0.8 ×
        // 150 = 120.
        float inversePercent = (1.0f - percent);

        //does the sprite need updating
        if (inversePercent <= 0.0f)
        {
            // At percent 1 or more the bar is hidden; the tracker is not touched here.
            progressSprite.gameObject.SetActive(false);
        }
        else
        {
            progressSprite.gameObject.SetActive(true);
            if (_usingFilledSprites)
            {
                ((UIFilledSprite)progressSprite).fillAmount = inversePercent;
            }
            else
            {
                progressSprite.width = Mathf.RoundToInt(vertical ? progressSprite.width : _progressMaxWidth * inversePercent);
                progressSprite.height = Mathf.RoundToInt(vertical ? _progressMaxWidth * inversePercent : progressSprite.height);
            }
        }
    }

    //decreasing done, move into resetting phase
    public void LerpTracker()
    {
        if (trackerSprite != null)
        {
            // Tweens the tracker's localScale to the bar's localScale over 0.5 seconds.
            _resettingScale = TweenScale.Begin(trackerSprite.gameObject, 0.5f, progressSprite.transform.localScale);
            _resettingScale.method = UITweener.Method.EaseInOut;
            _resettingScale.eventReceiver = this.gameObject;
            // The finish call is made by method name on this gameObject, so renaming
            // TrackerLerpComplete breaks the reset callback.
            _resettingScale.callWhenFinished = "TrackerLerpComplete";
        }
    }

    public void TrackerLerpComplete()
    {
        if (_delegateMethod != null)
        {
            // The callback runs before the tracker is hidden.
            _delegateMethod();
        }
        if (trackerSprite != null)
        {
            trackerSprite.gameObject.SetActive(false);
        }
    }

    public bool SpeedUp
    {
        get { return _speedUp; }
        set
        {
            _speedUp = value;
            if (frameSprite != null)
            {
                if (_speedUp)
                {
                    // The frame is tinted only when a frame sprite is assigned; otherwise the flag
                    // is just stored.
                    frameSprite.color = speedUpTint;
                }
                else
                {
                    frameSprite.color = defaultTint;
                }
            }
        }
    }
    #endregion

    public void CorrectZoom(float sceneZoom)
    {
        if (_scaleWithZoom)
        {
            // Example: ZoomMaxLimit 2 and sceneZoom 4 give a scale of 0.5 on x and y; z stays 1. A
            // sceneZoom of 0 gives an infinite scale.
            this.transform.localScale = new Vector3( ZoomMaxLimit / sceneZoom, ZoomMaxLimit / sceneZoom, 1.0f );
        }
    }
}
