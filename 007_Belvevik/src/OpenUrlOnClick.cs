using UnityEngine;

public class OpenUrlOnClick : MonoBehaviour {
	public UILabel lbl;

	/// <summary>
	/// This opens the link under the tap point, or else the first link in the label text.
	/// </summary>
	void OnClick() {
		if (lbl != null) {
			string url = lbl.GetUrlAtPosition(UICamera.lastHit.point);
			// no url here and label has markup but is toggled off, so get the first occurrence of [url
			if (string.IsNullOrEmpty (url)) {
				url = lbl.GetUrlAtCharacterIndex (lbl.text.IndexOf ("[url"));
			}
			if (!string.IsNullOrEmpty (url)) {
				Application.OpenURL(url);
			}
		}
	}
}
