using System;
using Belvevik.Kotr.View.Chat.Mediators;
using UnityEngine;

/// <summary>
/// One row of the chat list (prefab "ChatEntryItem"): shows one chat message, can be marked as
/// selected, and reports a click on it with the sender and the message's server timestamp.
/// </summary>
public class ChatEntry : MonoBehaviour
{
	public delegate void PlayerClickedDelegate(String playerId, String playerName, long messageTimestamp, bool isModerator);

	[SerializeField]
	private UILabel _senderLabel;
	[SerializeField]
	private UILabel _messageLabel;
	[SerializeField]
	private GameObject _selectedHighlight;

	private ChatAction _message;
	private bool _isSelected;
	private PlayerClickedDelegate _clickHandler;

	/// <summary>User id of the sender of the shown message; null before a message is set.</summary>
	public String PlayerId
	{
		get { return _message != null ? _message.SenderUserId : null; }
	}

	/// <summary>Server timestamp of the shown message; 0 before a message is set.</summary>
	public long RawServerTimestamp
	{
		get { return _message != null ? _message.ServerTimestamp : 0L; }
	}

	public bool IsSelected
	{
		get { return _isSelected; }
		set
		{
			_isSelected = value;
			_selectedHighlight.SetActive(value);
		}
	}

	/// <summary>
	/// Shows the message: the sender's name (when showSender) and the text in the given colour.
	/// </summary>
	public void SetUI(ChatAction message, bool showSender, Color textColor)
	{
		_message = message;
		_senderLabel.text = showSender ? message.SenderName : String.Empty;
		_messageLabel.text = message.Message;
		_messageLabel.color = textColor;
	}

	public void RegisterClickHandler(PlayerClickedDelegate handler)
	{
		_clickHandler = handler;
		UIEventListener.Get(gameObject).onClick -= OnClicked;
		UIEventListener.Get(gameObject).onClick += OnClicked;
	}

	/// <summary>Lets a drag that starts on this row scroll the chat list.</summary>
	public void RegisterDraggablePanel(UIDraggablePanel panel)
	{
		gameObject.AddComponent<UIDragPanelContents>().draggablePanel = panel;
	}

	private void OnClicked(GameObject go)
	{
		if (_clickHandler != null && _message != null)
		{
			_clickHandler(_message.SenderUserId, _message.SenderName, _message.ServerTimestamp, _message.IsModerator);
		}
	}
}
