/*
 * Sets a filled sprite's fill amount, starting from StartPercent.
 */
using UnityEngine;

public class ProgressCircle : MonoBehaviour 
{
	public UIFilledSprite progressSprite;
	public float StartPercent;

	private void Start()
	{
		Progress(StartPercent);
	}

	public void Progress(float percent)
	{
		progressSprite.fillAmount = percent;
	}
}
