/*
 * Stages book animations for a blacksmith scene. Each even-numbered trigger moves the previous
 * prop aside and opens the next book, and the following odd-numbered trigger sets the same two
 * bools back to false. The chain runs through the table dressing and book 00, then book 00 and
 * book 01, then book 01 and book 02. Two coroutines clear the Fade_Out flag on the book 00 UI
 * after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Blacksmith_Camera : MonoBehaviour
{
    int cameraLayer = 31;
	public Animator animator;
	public Book_EVENT _tableDressing;
	public Book_EVENT _book_00;
	public Book_EVENT _book_01;
	public Book_EVENT _book_02;

	public Camera _cameraUI;
	public ANIMR_Receiver _UI_unlocked_book_01;

	public ANIMR_Receiver _UI_book_00;

	public P_Map _fader;

	private bool _idleBook_00 = true;
	private bool _idleBook_01 = false;
	private bool _idleBook_02 = false;
	
	private bool _openBook_00 = false;
	private bool _openBook_01 = false;
	private bool _openBook_02 = false;
	
	private bool _craft_01 = false;
	
	private bool _unlock_01 = false;

	private bool _wait = false;


	/// <summary>
	/// Every reference is null-checked, so a scene can leave any book or the table dressing
	/// unassigned without errors.
	/// </summary>
	void Trigger_00()
	{
		if(_tableDressing != null)
		{
			_tableDressing.animator.SetBool("Move", true);
		}
		if(_book_00 != null)
		{
			_book_00.animator.SetBool("Open", true);
		}
	}
	void Trigger_01()
	{
		if(_tableDressing != null)
		{
			_tableDressing.animator.SetBool("Move", false);
		}
		if(_book_00 != null)
		{
			_book_00.animator.SetBool("Open", false);
		}
	}
	void Trigger_02()
	{
		if(_book_00 != null)
		{
			_book_00.animator.SetBool("Move", true);
		}
		if(_book_01 != null)
		{
			_book_01.animator.SetBool("Open", true);

            Debug.Log("book 01 open");
		}
	}
	void Trigger_03()
	{
		if(_book_00 != null)
		{
			_book_00.animator.SetBool("Move", false);
		}
		if(_book_01 != null)
		{
			_book_01.animator.SetBool("Open", false);
		}
	}
	void Trigger_04()
	{
		if(_book_01 != null)
		{
			_book_01.animator.SetBool("Move", true);
		}
		if(_book_02 != null)
		{
			_book_02.animator.SetBool("Open", true);
		}
	}
	void Trigger_05()
	{
		if(_book_01 != null)
		{
			_book_01.animator.SetBool("Move", false);
		}
		if(_book_02 != null)
		{
			_book_02.animator.SetBool("Open", false);
		}
	}
	/// <summary>
	/// Waits one second before clearing Fade_Out; Wait_Seconds does the same after 1.7 seconds.
	/// </summary>
	IEnumerator Wait_Second()
	{
		yield return new WaitForSeconds(1f);
		
		_UI_book_00.animator.SetBool("Fade_Out", false);
	}	
	
	IEnumerator Wait_Seconds()
	{
		yield return new WaitForSeconds(1.7f);
		
		_UI_book_00.animator.SetBool("Fade_Out", false);
	}
	// Use this for initialization
	void Start ()
    {
		// Replaces any Animator assigned in the Inspector with the one on this object.
		animator = GetComponent<Animator>();
	}

    // Update is called once per frame
    void Update ()
    {

	}
}
