/*
 * Switches all game audio between full volume and silence when this button is clicked, and swaps
 * the button's sprite set to match. Awake caches the shared audio manager and hooks the click
 * listener. Start sets the first sprites and then looks up a scene object whose child audio
 * sources are kept in step with the sound-effects settings. Each toggle ends by calling
 * AdjustButtons, which reads the sound-effects volume to choose between the two sprite sets.
 */
using Belvevik.Kotr.Services;
using UnityEngine;

// Adjusts the sprite of the audio on/off button
public class AudioButtonSpriteChanger : MonoBehaviour
{
	public string _hiNormal;
	public string _muteNormal;
	public string _hiHover;
	public string _muteHover;
	public string _hiPressed;
	public string _mutePressed;
	
	private AudioManager _audioManager;
	private UIImageButton _button;
	private UIEventListener _listener;
	private GameObject _fireHolder;
	
	private void Awake()
	{
		_audioManager = ClientSingleton.Instance.AudioManager;
		_button = GetComponent<UIImageButton>();
		
		_listener = GetComponent<UIEventListener>();
		// Clicks are routed to ToggleVolume, so a click changes volume levels rather than the mute
		// flags.
		_listener.onClick += ToggleVolume;
	}
	
	private void Start()
	{
		AdjustButtons();
		// Looked up after AdjustButtons; if no such object exists, both toggles skip the child
		// sources.
		_fireHolder = GameObject.Find("FireHolder");
	}
	
	private void ToggleMute(GameObject go)
	{
		_audioManager.SoundEffectsSourceManager.Muted = !_audioManager.SoundEffectsSourceManager.Muted;
		_audioManager.MusicSourceManager.Muted = !_audioManager.MusicSourceManager.Muted;
		if (_fireHolder)
		{
			foreach (AudioSource source in _fireHolder.GetComponentsInChildren<AudioSource>(true))
			{
				source.mute = _audioManager.SoundEffectsSourceManager.Muted;
			}
		}
		AdjustButtons();
	}
	
	private void ToggleVolume(GameObject go)
	{
		// The music volume decides the new value for everything, e.g. music at 0.4 gives 0 and
		// music at 0 gives 1.
		float value = _audioManager.MusicSourceManager.Volume > 0 ? 0 : 1;
		_audioManager.SoundEffectsSourceManager.Volume = value;
		_audioManager.MusicSourceManager.Volume = value;
		// Mute flags are cleared only when turning sound back on; turning it off relies on volume
		// 0.
		if (value > 0)
		{
			_audioManager.SoundEffectsSourceManager.Muted = false;
			_audioManager.MusicSourceManager.Muted = false;
		}
		if (_fireHolder)
		{
			foreach (AudioSource source in _fireHolder.GetComponentsInChildren<AudioSource>(true))
			{
				source.volume = value;
				source.mute = false;
			}
		}
		AdjustButtons();
	}
	
	private void AdjustButtons()
	{
		// Below 0.1 counts as silent, e.g. a slider-set 0.05 shows the mute sprites.
		if (_audioManager.SoundEffectsSourceManager.Volume < 0.1f)
		{
			_button.normalSprite = _muteNormal;
			_button.hoverSprite = _muteHover;
			_button.pressedSprite = _mutePressed;
			_button.target.spriteName = _muteNormal;
		}
		else
		{
			_button.normalSprite = _hiNormal;
			_button.hoverSprite = _hiHover;
			_button.pressedSprite = _hiPressed;
			_button.target.spriteName = _hiNormal;
		}
		_button.target.MakePixelPerfect();
	}
}   
