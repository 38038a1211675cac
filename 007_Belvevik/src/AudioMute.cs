using Belvevik.Kotr.Services;
using UnityEngine;

// Keeps the music mute checkbox in sync with the music source
public class AudioMute : MonoBehaviour 
{
	public UIToggle _muteCheckbox;
	
	private void Awake()
	{
		// The checkbox is checked when music is not muted.
		_muteCheckbox.startsChecked = !ClientSingleton.Instance.AudioManager.MusicSourceManager.Muted;
	}
	
	/// <summary>
	/// The parameter is the checkbox state, so a true value means music on (unmuted).
	/// </summary>
	private void MuteMusic(bool mute)
	{
		ClientSingleton.Instance.AudioManager.MusicSourceManager.Muted = !mute;
	}
}   
