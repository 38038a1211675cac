/*
 * Chains the intro camera animation to the lock and map animators: each Trigger method sets a bool
 * on a linked object's Animator, and the lock trigger also plays the swoop clip.
 */
using UnityEngine;

public class P_Camera : MonoBehaviour {
    public Animator animator;
    public ProvinceProgression _pProgression;
    public P_Map _fader;
    public P_Lock _lock;

    public AudioClip introSwoopAudio;
    private Belvevik.Kotr.Services.AudioManager _audioManager; // Audio manager is spawned post-init, leave till later

    void Trigger_00() {
        if (_lock != null) {
            _lock.animator.SetBool("Trigger", true);
            PlaySound();
        }
	}

    void PlaySound() {
        // Fetched on first use and cached; while it is still null, the lookup repeats and the
        // sound is skipped.
        if (_audioManager == null) {
            _audioManager = Belvevik.Kotr.Services.ClientSingleton.Instance.AudioManager;
        }

        if (introSwoopAudio != null && _audioManager != null) {
            _audioManager.PlaySoundClip(introSwoopAudio);
        }
	}

    void Trigger_01() {
        if (_fader != null) {
            _fader.animator.SetBool("Fade_From", true);
        }
	}

    void Trigger_02() {
        if (_fader != null) {
            _fader.animator.SetBool("Fade_To", true);
        }
    }

    void TriggerTextOn() {
    }

    void Start () {
        animator = GetComponent<Animator> ();

    }
	
	void Update () {
		
	}
}
