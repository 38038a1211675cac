/*
 * Drives a two-layer progress bar. The main sprite is sized to one fraction, and the tracker
 * sprite to the main fraction plus an extra one. Sizing goes through fill amount when the main
 * sprite is a filled sprite, or otherwise through scaling along one axis. ProgressUpdate is the
 * entry point: once the two fractions reach 1.5 together, it switches to a multiplier label, and
 * it then retints the main sprite. Start runs CheckFilledSprite so that the fill path is chosen
 * before the first update.
 */
using UnityEngine;

public class DoubleProgressBar : MonoBehaviour
{
    public bool vertical;
    public bool tintWhenNearFull;
	public UISprite progressSprite;
	public UISprite trackerSprite;
	public UISprite frameSprite;
    public Color defaultTint = Color.white;
	public Color speedUpTint = Color.green;
	/// <summary>
	/// Used only when tintWhenNearFull is set: a main fraction at or above nearFullPercent takes
	/// nearFullTint, and anything lower takes defaultTint.
	/// </summary>
	public Color nearFullTint = new Color(.85f, .45f, .1f, 1f);
	public float nearFullPercent = 0.95f;
    /// <summary>
    /// Local scale length for a fraction of 1 along the bar axis, so 0.5 with the default scales
    /// the sprite to 72.5.
    /// </summary>
    public float maxWidth = 145;

	private bool _speedUp;
	public UILabel _multiplierLabel;
	/// <summary>
	/// Main fraction after Abs and Clamp01, kept only to choose the tint.
	/// </summary>
	private float  _percent;
    /// <summary>
    /// When false, CorrectZoom leaves the bar's scale unchanged.
    /// </summary>
    public bool   _scaleWithZoom;
    /// <summary>
    /// Set from the type of progressSprite alone, yet on the fill path the tracker is cast to the
    /// same filled type, so both sprites need to match.
    /// </summary>
    private bool _usingFilledSprites = false;

    /// <summary>
    /// Numerator of the zoom correction scale; left at 0, it makes CorrectZoom scale the bar to
    /// zero.
    /// </summary>
    public float ZoomMaxLimit
    {
        get; set;
    }

	public enum ProgressState
    {
        eIncreasing,
        eDecreasing,
        eResetting,
        eNUMBER_STATES
    }

    void Start()
    {
        CheckFilledSprite();
        TintProgressBar();
    }

    public void CheckFilledSprite()
    {
        // Only the progress sprite is inspected; the result picks fill versus scale for both
        // sprites in ProgressUpdateImpl.
        if (progressSprite is UIFilledSprite)
        {
            _usingFilledSprites = true;
        }
    }

    public void ProgressUpdate(float percent, float extraPercent)
    {
        // Multiplier mode starts at a total of 1.5, e.g. 1.2 plus 0.4 gives 1.6, which shows the
        // label "x2".
        if (percent + extraPercent >= 1.5f)
        {
            _multiplierLabel.gameObject.SetActive(true);
            // Ceil rounds the total up, so 1.6 and 2.0 both show x2.
            _multiplierLabel.text = "x" + (int)Mathf.Ceil(percent + extraPercent);
            // In multiplier mode only one layer is drawn, full: the tracker when there is extra
            // progress, otherwise the main sprite.
            if (extraPercent > 0)
            {
                ProgressUpdateImpl(0, 1f);
            }
            else
            {
                ProgressUpdateImpl(1f, 0);
            }
        }
        else
        {
            _multiplierLabel.gameObject.SetActive(false);
            // Inputs are taken by magnitude and capped at 1, e.g. 0.3 and 0.2 give a main length
            // of 43.5 and a tracker length of 72.5.
            ProgressUpdateImpl(Mathf.Clamp01(Mathf.Abs(percent)), Mathf.Clamp01(Mathf.Abs(extraPercent)));
        }
        // Stored after drawing; a main fraction above 1 clamps to 1 and so takes the near-full
        // tint even in multiplier mode.
        _percent = Mathf.Clamp01( Mathf.Abs(percent) );
        TintProgressBar();
    }

    private void UpdateProgressColor( Color newColor )
    {
        // Assigning color also replaces alpha, so the earlier alpha is put back to keep any fade
        // set elsewhere.
        float currentAlpha = progressSprite.alpha;
        progressSprite.color = newColor;
        progressSprite.alpha = currentAlpha;
    }

    private void TintProgressBar()
    {
        if (tintWhenNearFull == true)
        {
            // Approximately also catches values that land a hair under the threshold, such as
            // 0.9499999.
            if ( Mathf.Approximately(_percent, nearFullPercent) || 
                _percent > nearFullPercent  )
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

    private void ProgressUpdateImpl(float percent, float extraPercent)
    {

        // A zero or negative main fraction hides the sprite instead of giving it zero size.
        if (percent <= 0)
        {
            progressSprite.gameObject.SetActive(false);
        }
        else
        {
            progressSprite.gameObject.SetActive(true);
            if (_usingFilledSprites == true)
            {
            (progressSprite as UIFilledSprite).fillAmount = percent;
            }
            else
            {
                // Only the bar axis is rewritten; the other two scale components are kept as they
                // are.
                progressSprite.transform.localScale = new Vector3(vertical ? progressSprite.transform.localScale.x : maxWidth * percent,
                                                                    vertical ? maxWidth * percent : progressSprite.transform.localScale.y,
                                                                    progressSprite.transform.localScale.z);
            }
        }

        if (extraPercent <= 0)
        {
            if (null != trackerSprite)
            {
                trackerSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            trackerSprite.gameObject.SetActive(true);
            
            // The tracker spans zero to percent plus extra, so the part of it beyond the main
            // sprite shows the extra fraction.
            if (_usingFilledSprites == true)
            {
                (trackerSprite as UIFilledSprite).fillAmount = percent + extraPercent;
            }
            else
            {
                trackerSprite.transform.localScale = new Vector3(vertical ? trackerSprite.transform.localScale.x : maxWidth * (percent + extraPercent),
                                                                     vertical ? maxWidth * (percent + extraPercent) : trackerSprite.transform.localScale.y,
                                                                     trackerSprite.transform.localScale.z);
            }
        }

    }

	
	/// <summary>
	/// Setting recolors the frame sprite, when one is assigned, to speedUpTint or back to
	/// defaultTint; the getter only reports the flag.
	/// </summary>
	public bool SpeedUp
	{
		set
		{
			_speedUp = value;
			if (null != frameSprite)
            {
                if (_speedUp)
                {
                    frameSprite.color = speedUpTint;
                }
                else
                {
                    frameSprite.color = defaultTint;
                }
            }
		}
		get
		{
			return _speedUp;
		}
	}
    public void CorrectZoom(float sceneZoom)
    {
        if (_scaleWithZoom == true)
        {
            // Scale is inverse to zoom, e.g. a limit of 2 at zoom 4 gives 0.5, so the bar shrinks
            // as sceneZoom grows.
            this.transform.localScale = new Vector3(ZoomMaxLimit / sceneZoom, ZoomMaxLimit / sceneZoom, 1);
        }
    }
}
