using UnityEngine;

using Belvevik.Shared.UI;
using Belvevik.StateManager.Client;

/// <summary>
/// A panel that springs between dismissPosition and revealPosition, optionally showing a touch
/// stopper during the move.
/// </summary>
public class PopoutPanel : MediatedUi
{
	/// <summary>
	/// Optional slip in touch stopper panel. When provided we will only show / hide this panel during the transition
	//	to / from the popout panel.
	/// </summary>
	public GameObject popoutTouchStopper;
	/// <summary>
	/// The reveal position.
	/// </summary>
	public Vector3 revealPosition;
	/// <summary>
	/// The dismiss position.
	/// </summary>
	public Vector3 dismissPosition;
	/// <summary>
	/// The reveal strength.
	/// </summary>
	public float revealStrength = 20;

	/// <summary>
	/// Actions to run when showing the panel
	/// </summary>
	protected virtual void StartRevealing()
	{
	}
	/// <summary>
	/// Actions to run when dismissing the panel
	/// </summary>
	protected virtual void DismissedComplete()
	{
	}

	/// <summary>
	/// Gets the parent panel of the popout panel
	/// </summary>
	protected UIPanel GetParentPanel()
	{
		// Requires a parent transform; a root-level panel throws here.
		return gameObject.transform.parent.gameObject.GetComponent<UIPanel>();
	}
	/// <summary>
	/// Notifies the change in area of the popout panel
	/// </summary>
	protected void RefreshParentPanel()
	{
		var parentPanel = GetParentPanel();
		
		if(parentPanel != null)
		{
			parentPanel.Refresh();
		}
	}
	/// <summary>
	/// Reveal the pop out panel.
	/// </summary>
	public void RevealPanel()
	{
		// Already at the reveal position means no hooks run and no spring restarts.
		if (transform.localPosition != revealPosition)
		{
			StartRevealing();
			
			// The parent is refreshed both before and after the spring starts, so its area
			// reflects the panel at each step.
			RefreshParentPanel();
			
			if(popoutTouchStopper != null)
			{
				popoutTouchStopper.SetActive(true);
			}
			
			var spring = SpringPosition.Begin(gameObject, revealPosition, revealStrength);	
			spring.eventReceiver = gameObject;
			// The spring calls this method by name on eventReceiver, so renaming PanelRevealed
			// breaks the callback silently.
			spring.callWhenFinished = "PanelRevealed";
			RefreshParentPanel();
		}
	}
	/// <summary>
	/// Dismiss the pop out panel.
	/// </summary>
	public void DismissPanel()
	{
		// There is no position guard here, so dismissing an already dismissed panel still runs
		// PanelDismissed and DismissedComplete.
		var spring = SpringPosition.Begin(gameObject, dismissPosition, revealStrength);
		spring.eventReceiver = gameObject;
		spring.callWhenFinished = "PanelDismissed";
	}
	/// <summary>
	/// Panels the dismissed.
	/// </summary>
	public void PanelDismissed()
	{
		if(popoutTouchStopper != null)
		{
			popoutTouchStopper.SetActive(false);
		}
		
		DismissedComplete();
		RefreshParentPanel();
	}
	/// <summary>
	/// Panel revealed.
	/// </summary>
	public void PanelRevealed()
	{
	}
}
