/*
 * Popout panel whose slider drives both the music and the sound-effects volume, and which a UI
 * manager can show or hide through IUIManaged. Start and every reveal copy the sound-effects
 * volume back to the slider and re-apply it, so music is forced to match it, e.g. effects 0.3 and
 * music 0.8 both end at 0.3.
 */
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;

public class AudioVolume : PopoutPanel, IUIManaged
{
    public UISlider _slider;
    public UIPanel _topPanel;
    
    private AudioManager _audioManager;
    
    protected override void Awake()
    {
        base.Awake();
        _audioManager = ClientSingleton.Instance.AudioManager;
    }
    private void Start()
    {
        _slider.sliderValue = (float)_audioManager.SoundEffectsSourceManager.Volume;
        VolumeSliderChange((float)_audioManager.SoundEffectsSourceManager.Volume);
    }
    
    public void VolumeSliderChange(float val)
    {
        // Set music to same volume
        _audioManager.MusicSourceManager.Volume = val;
   
        _audioManager.SoundEffectsSourceManager.Volume = val;
        
        // The top panel is optional; refreshing it lets widgets under it redraw after the change.
        if (_topPanel)
        {
            _topPanel.Refresh();
        }
    }

    protected override void StartRevealing()
    {
        _slider.sliderValue = (float)_audioManager.SoundEffectsSourceManager.Volume;
        VolumeSliderChange((float)_audioManager.SoundEffectsSourceManager.Volume);
    }
    
    
	
	//
	// IUIManaged happenings for popout panel.
	//
	public void InitUIFromCache(params object[] args)
	{
	}
	
	public void ShowUI(OnAnimationCompleted callback)
	{
		// The callback argument is not passed on; only the panel reveal is started.
		RevealPanel();
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
		DismissPanel();
	}
	
	public void ReturnUIToCache()
	{
	}
}
