/*
 * Pops out a panel with an optional error panel that is shown once the panel is revealed and
 * hidden before the base dismissal runs.
 */
using UnityEngine;

public class AttentionAreaSlideOut : PopoutPanel {

	public GameObject errorPanel;
    
	public void DismissPanel()
	{
        if(errorPanel != null) {
            errorPanel.SetActive(false);
        }
        
		base.DismissPanel();
    }
    
    public void PanelRevealed()
    {
        if(errorPanel != null) {
            errorPanel.SetActive(true);
        }
    }
}
