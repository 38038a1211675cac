/*
 * Shows one of three child objects, for the normal, hover and disabled looks, in response to hover
 * messages. ForceOn pins the hover look and makes OnHover ignore input until it is released.
 */
using UnityEngine;

public class HoverGroups : MonoBehaviour
{
	public GameObject _normal;
	public GameObject _hover;
	public GameObject _disabled;
	public bool _isDisabled = false;

	private bool _forceOn;

	public bool Disabled
	{
		set 
		{ 
			_isDisabled = value;
			_hover.SetActive(false);
			_disabled.SetActive(_isDisabled);
			_normal.SetActive(!_isDisabled);
		}
		get { return _isDisabled; }
	}

	public bool IsOn
	{
		get { return _hover.activeSelf; }
	}


    void Start ()
	{
		_hover.SetActive(false);
		_disabled.SetActive(_isDisabled);
		_normal.SetActive(!_isDisabled);
	}

	public void ForceOn( bool on )
	{
		_forceOn = on;
		// Here _normal is simply the inverse of the force flag, while _disabled keeps following
		// _isDisabled.
		_hover.SetActive(_forceOn);
		_disabled.SetActive(_isDisabled);
		_normal.SetActive(!_forceOn);
	}

	/// <summary>
	/// Called when the mouse hovers over the game object.
	/// </summary>
	void OnHover (bool isOver)
	{
		if (false == _forceOn)
		{
			// Hover shows only when enabled and the pointer is over; normal shows only when
			// enabled and the pointer is not over.
			_hover.SetActive(!_isDisabled && isOver);
			_disabled.SetActive(_isDisabled);
			_normal.SetActive(!isOver && !_isDisabled);
		}
	}
}
