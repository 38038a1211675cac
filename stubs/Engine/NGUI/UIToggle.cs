// Stand-in for NGUI's UIToggle/checkbox (not the real library): keeps its checked state and fires onStateChange; toggles under one radioButtonRoot keep one on.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	/// <summary>The state taken at Start.</summary>
	public bool startsChecked = true;
	/// <summary>Toggles under the same root form a group: turning one on turns the others off.</summary>
	public Transform radioButtonRoot;
	/// <summary>Whether a group's checked toggle may be turned off, leaving none on.</summary>
	public bool optionCanBeNone = false;
	/// <summary>Called with the new state each time it changes.</summary>
	public OnStateChange onStateChange;

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Start()
	{
		mStarted = true;
		mChecked = !startsChecked;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			// Before Start only the state to start with is kept.
			mChecked = state;
			startsChecked = state;
			return;
		}
		if (mChecked == state) return;

		if (radioButtonRoot != null && state)
		{
			UIToggle[] group = radioButtonRoot.GetComponentsInChildren<UIToggle>(true);
			for (int i = 0; i < group.Length; ++i)
			{
				UIToggle other = group[i];
				if (other != this && other.radioButtonRoot == radioButtonRoot) other.Set(false);
			}
		}

		mChecked = state;
		if (onStateChange != null) onStateChange(mChecked);
	}
}
