/*
 * Popup body that names a troop. SetData looks up the localized unit name for the int id in
 * args[1]. The other methods ask for a close button and no image, glow or resized background.
 */
using UnityEngine;

using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;

using Belvevik.Shared.Utility.Locale;

public class NoTroopPopup : MonoBehaviour, IPopupWidget {
    [SerializeField]
    private UILabel _troopName;
	
	public void SetData(params object[] args) {
		// The cast throws unless args[1] is a boxed int; the host uses args[0] as the prefab path.
		_troopName.text = L10NUtils.Localize("unit_TRINITY_UNIT_" + (int)args[1]);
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
