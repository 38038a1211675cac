/*
 * Popup body that shows a message from the caller. It asks the host for a close button only, with
 * no image, glow or custom background height.
 */
using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;

using Belvevik.Shared.Utility.Locale;

public class NoInteractionPopup : MonoBehaviour, IPopupWidget {
    [SerializeField]
    private UILabel _text;
	
	public void SetData(params object[] args) {
		// The text is set only when exactly two args arrive, the second being the message;
		// otherwise the label keeps its earlier text.
		if(args.Length == 2){
			_text.text = (string)args[1];
		}
	}
	
	public bool IsImageGrayScale(){
		return false; 
	}

	public bool ShowCloseButton(){
		return true;
	}
	
	public string GetTexturePath(){
		return string.Empty;
	}

	public bool ShowImage(){
		return false;	
	}

	public bool ShowGlow(){
		return false;
	}

	public float GetBgHeight(){
		return 0;	
	}
}
