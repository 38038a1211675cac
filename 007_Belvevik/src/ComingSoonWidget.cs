/*
 * Sizes a background sprite and message label to a width and height, optionally setting the text
 * first. It then centres the label by offsetting it half the width right and half the height down.
 */
using System;
using UnityEngine;
using Belvevik.Kotr.Utility;

public class ComingSoonWidget : MonoBehaviour {

	[SerializeField]
	private UISprite _background;

	[SerializeField]
	private UILabel _messageLabel;

	public void SetSize(float x, float y, string localizedText) {
		_messageLabel.text = localizedText;
		SetSize(x, y);
	}

	public void SetSize(float x, float y) {
		_background.width = Convert.ToInt32(x);
		_background.height = Convert.ToInt32(y);
		_messageLabel.width = Mathf.RoundToInt(x);
		_messageLabel.gameObject.transform.localPosition = new Vector3(x * 0.5f, y * -0.5f, -1);

	}
}
