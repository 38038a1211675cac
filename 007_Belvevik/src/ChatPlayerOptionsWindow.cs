using System;
using UnityEngine;

/// <summary>
/// The options window that opens when a player is clicked in the chat: shows that player's name
/// and whether the player is a moderator (the mute/unmute and private message buttons are
/// handled by ChatScreen).
/// </summary>
public class ChatPlayerOptionsWindow : MonoBehaviour
{
	[SerializeField]
	private UILabel _playerNameLabel;
	[SerializeField]
	private GameObject _moderatorIndicator;

	public void Init(String playerId, String playerName, bool isModerator)
	{
		_playerNameLabel.text = playerName ?? String.Empty;
		_moderatorIndicator.SetActive(playerId != null && isModerator);
	}
}
