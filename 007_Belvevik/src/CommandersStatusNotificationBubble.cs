/*
 * Shows the number of injured, given by its mediator, in a bubble on a radio button. SetData
 * stores and labels the count. Update hides the bubble each frame while the button is checked or
 * the count is zero.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Controller;
using UnityEngine;

public class CommandersStatusNotificationBubble : MediatedUi
{
	[SerializeField]
	private UILabel _numberLabel;
	
	[SerializeField]
	private GameObject _groupHolder;
	
	RadioButton _radioButton;
	private int _numToShow = 0;
	
	void Start () 
	{
		_radioButton = gameObject.GetComponent<RadioButton>();
		
        _mediator = new CommandersStatusNotificationBubbleMediator(this);
        UpdateInterval = 1f;
	}

	void Update () 
	{
		bool visible = !_radioButton.isChecked && _numToShow > 0;
		_groupHolder.SetActive(visible);
	}
	
    public void SetData(int numInjured)
    {
        _numToShow = numInjured;
        _numberLabel.text = L10NUtils.LocalizeNumber(numInjured);
    }
}
