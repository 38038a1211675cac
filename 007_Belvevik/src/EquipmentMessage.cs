/*
 * Puts the given title and body strings into two labels as they are.
 */
using UnityEngine;

public class EquipmentMessage : MonoBehaviour 
{
    [SerializeField]
	private UILabel _messageTitle;
	[SerializeField]
	private UILabel _messageBody;

    public void SetData(string messageTitle, string messageBody)
    {
        _messageTitle.text = messageTitle;
        _messageBody.text = messageBody;
    }
}
