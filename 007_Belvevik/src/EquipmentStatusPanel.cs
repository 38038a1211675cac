/*
 * Shows the level of four equipment slots (weapon, armour, shield, bag) as numeral sprites and
 * forwards clicks on the manage, confirm and cancel buttons to public delegates that callers
 * assign. Awake wires the button clicks once. The delegates are read at click time, so they can be
 * set or replaced later, and a click with no delegate assigned does nothing. ConfirmCancel
 * switches between showing the manage button alone and showing the confirm and cancel pair.
 */
using UnityEngine;
using Belvevik.Shared.Utility;

public class EquipmentStatusPanel : MonoBehaviour {
	public UIEventListener.VoidDelegate ManageEquipmentHandler;
	public UIEventListener.VoidDelegate ConfirmEquipmentHandler;
	public UIEventListener.VoidDelegate CancelEquipmentHandler;

	public bool ConfirmCancel {
		set {
			if ( value ) {
				_manageEquipmentButton.gameObject.SetActive( false );
				_confirmEquipmentButton.gameObject.SetActive( true ); 
				_cancelEquipmentButton.gameObject.SetActive( true ); 
			} else {
				_manageEquipmentButton.gameObject.SetActive( true );
				_confirmEquipmentButton.gameObject.SetActive( false );
				_cancelEquipmentButton.gameObject.SetActive( false ); 
			}
		}
	}

	[SerializeField]
	private UISprite _weaponLevel = null;

	[SerializeField]
	private UISprite _armourLevel = null;

	[SerializeField]
	private UISprite _shieldLevel = null;

	[SerializeField]
	private UISprite _bagLevel = null;

	[SerializeField]
	private UISprite _weaponIcon = null;

	[SerializeField]
	private UISprite _armourIcon = null;

	[SerializeField]
	private UISprite _shieldIcon = null;

	[SerializeField]
	private UISprite _bagIcon = null;

	[SerializeField]
	private UIImageButton _manageEquipmentButton = null;

	[SerializeField]
	private UIImageButton _confirmEquipmentButton = null;

	[SerializeField]
	private UIImageButton _cancelEquipmentButton = null; 

	[SerializeField]
	private UISprite _background = null;

	private void Awake () {
		// Subscribes with +=, so these handlers are added to the listener on each button object
		// every time Awake runs.
		UIEventListener.Get( _manageEquipmentButton.gameObject ).onClick += ManageEquipmentClick;
		UIEventListener.Get( _confirmEquipmentButton.gameObject ).onClick += HandleConfirmClick;
		UIEventListener.Get( _cancelEquipmentButton.gameObject ).onClick += HandleCancelClick;
	}

	void ManageEquipmentClick( GameObject go ) {
		if ( ManageEquipmentHandler != null ) {
			ManageEquipmentHandler( go );
		}
	}

	void HandleConfirmClick( GameObject go ) {
		if ( ConfirmEquipmentHandler != null ) {
			ConfirmEquipmentHandler( go );
		}
	}

	void HandleCancelClick( GameObject go ) {
		if ( CancelEquipmentHandler != null ) {
			CancelEquipmentHandler( go );
		}
	}

	/// <summary>
	/// Each slot is handled the same way. A nonzero level such as 7 selects
	/// "icon_6px_equipment_numeral07", shows the numeral and draws the icon fully opaque, while
	/// level 0 hides the numeral and fades the icon to half alpha. Negative levels take the nonzero
	/// branch.
	/// </summary>
	public void SetLevels ( int weaponLevel, int armourLevel, int shieldLevel, int bagLevel ) {
		if( weaponLevel != 0) {
			Utilities.ChangeSprite( _weaponLevel, "icon_6px_equipment_numeral" + weaponLevel.ToString( "00" ) );
			_weaponLevel.gameObject.SetActive( true );
			_weaponIcon.color = Color.white;
		} else {
			_weaponIcon.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
			_weaponLevel.gameObject.SetActive( false );
		}

		if( armourLevel != 0) {
			Utilities.ChangeSprite( _armourLevel, "icon_6px_equipment_numeral" + armourLevel.ToString( "00" ) );
			_armourLevel.gameObject.SetActive( true );
			_armourIcon.color = Color.white;
		} else {
			_armourIcon.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
			_armourLevel.gameObject.SetActive( false );
		}

		if( shieldLevel != 0) {
			Utilities.ChangeSprite( _shieldLevel, "icon_6px_equipment_numeral" + shieldLevel.ToString( "00" ) );
			_shieldLevel.gameObject.SetActive( true );
			_shieldIcon.color = Color.white;
		} else {
			_shieldIcon.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
			_shieldLevel.gameObject.SetActive( false );
		}

		if( bagLevel != 0) {
			Utilities.ChangeSprite( _bagLevel, "icon_6px_equipment_numeral" + bagLevel.ToString( "00" ) );
			_bagLevel.gameObject.SetActive( true );
			_bagIcon.color = Color.white;
		} else {
			_bagIcon.color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
			_bagLevel.gameObject.SetActive( false );
		}
	}

	public void SetConfirmCancelEnabled( bool enableConfirm, bool enableCancel ) {
		// Toggles the button components' enabled flag, not their GameObjects, so the buttons stay
		// in view either way; which buttons are visible is set by ConfirmCancel.
		_confirmEquipmentButton.enabled = enableConfirm;
		_cancelEquipmentButton.enabled	= enableCancel;
	}

	public void ActivateBackground() {
		// Only turns the background on; nothing in this class turns it off again.
		_background.gameObject.SetActive( true );
	}
}
