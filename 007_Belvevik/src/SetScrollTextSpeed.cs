/*
 * This sizes a scrolling label's tween. The duration is SecondsPerTextLine for each newline, and
 * the label starts InitialYOffsetPerLine per newline below its current y position.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TweenPosition), typeof(UILabel))]
public class SetScrollTextSpeed : MonoBehaviour {

	public float SecondsPerTextLine = 4f;

	public float InitialYOffsetPerLine = 33;


	// Use this for initialization
	void Start ()
	{
		// This counts newline characters, so "a\nb\nc" gives 2, which with the defaults means an
		// 8-second duration and a starting y of -66.
		int numberOfLines = GetComponent<UILabel>().text.Split('\n').Length - 1;
        
        var tp = GetComponent<TweenPosition> ();

        tp.duration = SecondsPerTextLine * numberOfLines;
        
        transform.localPosition = new Vector3(transform.localPosition.x, InitialYOffsetPerLine * numberOfLines * -1, transform.localPosition.z);
    }
}
