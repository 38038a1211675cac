/*
 * Fades the startup music in as login progresses. Start schedules playback, and each frame Update
 * sets the clip volume to login progress times the music volume, or zero when music is muted or at
 * zero volume.
 */
using Belvevik.Kotr;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class StartupMusicManagement : MonoBehaviour
{
    private AudioSource _musicComp;

    public SimpleProgressBar LoginProgress;

    private AudioManager _audioMan;

    // Use this for initialization
    void Start ()
    {
        _musicComp = GetComponent<AudioSource>();
		// After half a second, playback starts 10.5 seconds into the clip.
		StartCoroutine(DelayedMusicStart());
        _audioMan = ClientSingleton.Instance.AudioManager;
    }
	
	// Update is called once per frame
	void Update ()
	{
	    // Looked up again each frame until the AudioManager exists.
	    if (_audioMan == null)
	    {
	        _audioMan = ClientSingleton.Instance.AudioManager;
	    }
        
	    if (_musicComp == null)
        {
            _musicComp = GetComponent<AudioSource>();
        }
        
	    if (LoginProgress == null)
        {
            Belvevik.Lumberjack.Logger.LogUi(LogLevel.WARN, "StartupMusicManagement:Update => LoginProgress is null");
        }

	    if (_audioMan != null && _musicComp != null && LoginProgress != null)
	    {
            // Example: progress 0.5 with music volume 0.8 gives a volume of 0.4.
            _musicComp.volume = LoginProgress.Progress * _audioMan.MusicSourceManager.Volume;
	        if (_audioMan.MusicSourceManager.Muted || _audioMan.MusicSourceManager.Volume == 0)
	        {
	            _musicComp.volume = 0;
            }
	    }
    }

	private IEnumerator DelayedMusicStart() 
	{
		yield return new WaitForSeconds (0.5f);
		_musicComp.time = 10.5f;
		_musicComp.Play ();
	}
}
