/*
 * Fades a UIPanel in or out at 2 alpha per second, following ShowSpinner. It also pops the spinner
 * up to 1.4 scale at 3 per second, then eases it back to 1.
 */
using UnityEngine;

public class DefenseScreenSpinner : MonoBehaviour
{
	[SerializeField] private UISprite _spinner = null;
	public bool AnimateGrow = false;
	public bool ShowSpinner = false;
	private UIPanel _panel;

	void Awake ()
	{
		_panel = GetComponent<UIPanel> ();
		_panel.alpha = 0f;
	}

	void Update ()
	{
		if (AnimateGrow) {
			if (_spinner.transform.localScale.x < 1.4f) {
				_spinner.transform.localScale += Time.deltaTime * Vector3.one * 3;
			} else {
				AnimateGrow = false;
			}
		} 

		// This is not an else, so shrinking starts in the same frame that growing ends.
		if(!AnimateGrow) {
			if (_spinner.transform.localScale.x > 1) {
				_spinner.transform.localScale -= Time.deltaTime * Vector3.one;
			}
		}

		if (ShowSpinner) {
			_panel.alpha = Mathf.Clamp01(_panel.alpha + Time.deltaTime * 2f);
		} else {
			_panel.alpha = Mathf.Clamp01(_panel.alpha - Time.deltaTime * 2f);
		}
	}
}
