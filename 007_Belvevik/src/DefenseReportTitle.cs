/*
 * Shows the login defence report title as "keep defended" or "keep lost", coloured by the outcome.
 * It also exposes its show/hide tween group for callers to play.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

public class DefenseReportTitle : MonoBehaviour
{
	[SerializeField]
	private UILabel _title;
	[SerializeField]
	private UISprite _glowSprite;
	[SerializeField]
	private UISprite _glowBackSprite;
	
	private static readonly string DEFENDED_LOC_KEY = "login_report_keep_defended";
	private static readonly string LOST_LOC_KEY = "login_report_keep_lost";
	[SerializeField]
	private Color _defendedTitleColor;
	[SerializeField]
	private Color _lostTitleColor;
	
	[SerializeField]
	private Color _startGlowColor;
	[SerializeField]
	private Color _startInnerGlowColor;
	[SerializeField]
	private Color _defendedGlowColor;
	[SerializeField]
	private Color _defendedInnerGlowColor;
	[SerializeField]
	private Color _lostGlowColor;
	[SerializeField]
	private Color _lostInnerGlowColor;
	
	[SerializeField]
	private Color _startBgGlowColor;
	[SerializeField]
	private Color _startBgInnerGlowColor;
	[SerializeField]
	private Color _defendedBgGlowColor;
	[SerializeField]
	private Color _defendedBgInnerGlowColor;
	
	[SerializeField]
	private TweenGroup _showHideTween;
	/// <summary>
	/// Read-only access to the serialized tween group used to show or hide the title.
	/// </summary>
	public TweenGroup ShowHideTweenGroup { get { return _showHideTween; } }
	
	/// <summary>
	/// The defended flag picks both the title colour and the localization key; the glow colours are
	/// not applied here.
	/// </summary>
	public void Init(bool defended, float tweenDuration = 1f)
	{
		_title.color = defended ? _defendedTitleColor : _lostTitleColor;
		_title.text = Belvevik.Shared.Utility.Locale.L10NUtils.Localize(defended ? DEFENDED_LOC_KEY : LOST_LOC_KEY);
	}
}
