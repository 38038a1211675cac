/*
 * Plays a chest's idle and hover animations. Start sets a repeating timer that calls Spin, and
 * each tick alternates between the spin clip and the lid-opening clip, skipping ticks while
 * hovered. PlayHover and EndHover set the hovered flag, open the lid, and play the hover clip
 * forward or in reverse by setting its speed to 1 or -1.
 */
using UnityEngine;

public class GoldChestAnimator : MonoBehaviour
{
	[SerializeField]
	private Animation _hover;
	
	[SerializeField]
	private Animation _spin;

	[SerializeField]
	private Animation _openLid;

	[SerializeField]
	private float _secondsTillSpin;

	[SerializeField]
	private string _spinAnimationName;

	[SerializeField]
	private string _hoverAnimationName;

	private bool _hovered;

	/// <summary>
	/// Starts true so the first timed tick spins; Spin flips it after every non-hovered tick, so
	/// spins and lid openings alternate.
	/// </summary>
	private bool _spinORLidOpen = true;

	private void Start()
	{
		// A delay at or below 0.1 seconds, such as an unset 0, schedules no timer and so gives no
		// idle animation.
		if (_secondsTillSpin > 0.1f)
		{
			InvokeRepeating("Spin", _secondsTillSpin, _secondsTillSpin);
		}
	}

	private void Spin()
	{
		if (!_hovered)
		{
			if (_spinORLidOpen)
			{					
				_spin.Play();
			}
			else if(!_openLid.isPlaying)
			{
				_openLid.Play();
			}
			// Flips even when the lid clip was still playing and was not restarted, so that tick's
			// lid turn is lost rather than retried.
			_spinORLidOpen = !_spinORLidOpen;
		}
	}

	private void OpenLid()
	{
		if (!_hovered && !_openLid.isPlaying)
		{
			_openLid.Play ();
		}
	}

	public void EndHover()
	{
		_hovered = false;
		
		if (_hover[_hoverAnimationName].speed != -1f || !_spin.isPlaying)
		{
			// Speed -1 plays the hover clip backwards, returning the chest from its hover pose.
			_hover[_hoverAnimationName].speed = -1f;
			_hover.Play();
		}
	}
	
	public void PlayHover()
	{
		_hovered = true;

		if (!_openLid.isPlaying)
		{
			_openLid.Play();
		}

		if (_hover[_hoverAnimationName].speed != 1f || !_hover.isPlaying)
		{
			_hover[_hoverAnimationName].speed = 1f;
			_hover.Play();
		}
	}
}
