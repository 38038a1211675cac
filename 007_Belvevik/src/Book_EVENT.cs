/*
 * Drives a book's animation flags, dust effect and two sounds through private parameterless
 * methods that no shown code calls. Start takes this object's Animator and up to two of its
 * AudioSources. Update clears the Locked flag on every frame once _book_locked is false.
 */
using UnityEngine;

public class Book_EVENT : MonoBehaviour
{
    public bool _book_locked = true;
    public Animator animator;
	
	public ANIMR_Receiver _book_mesh;
	public ANIMR_Receiver _pages_mesh;
	public ANIMR_Receiver _shadow;
	public ANIMR_Receiver _dust_FX;
	
	public AudioSource audio_00;
	public AudioSource audio_01;
	
	void Trigger_00() {
		_book_mesh.animator.SetBool("Open", true);
		_pages_mesh.animator.SetBool("Open", true);
    }
	void Trigger_01() {
		_book_mesh.animator.SetBool("Open", false);
		_pages_mesh.animator.SetBool("Open", false);
		// Closing also resets the shadow's Trigger flag, which no shown method sets to true.
		_shadow.animator.SetBool("Trigger", false);
    }
	void Trigger_02() {
		_book_mesh.animator.SetBool("Fall", true);
		_pages_mesh.animator.SetBool("Fall", true);
    }
	void Trigger_03() {
		_book_mesh.animator.SetBool("Fall", false);
		_pages_mesh.animator.SetBool("Fall", false);
    }
	void Dust_00() {
        _dust_FX.gameObject.SetActive(true);
    }
	void Audio_00() {
		// The null checks cover an object with fewer than two AudioSources, where Start leaves the
		// field as set in the inspector.
		if(audio_00 != null)
			audio_00.Play();
    }
	void Audio_01() {
		if(audio_01 != null)
			audio_01.Play();
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        AudioSource[] aSources = GetComponents<AudioSource>();
        if(aSources != null)
        {
            // The first source found becomes audio_00 and the second becomes audio_01. Any further
            // sources are ignored.
            if(aSources.Length > 0)
            {
                audio_00 = aSources[0]; 
                if(aSources.Length > 1)
                {
                    audio_01 = aSources[1];
                }
            }
        }
    }
    void Update()
    {
        if(!_book_locked)
        {
            // Nothing here sets Locked back to true, so unlocking is one way only.
            animator.SetBool("Locked", false);
        }
    }
    
}
