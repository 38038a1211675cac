/*
 * Each frame, until one is found, looks up a PremiumButton under _premiumButtonGO, then shows
 * _target only while its PremiumValue is nonzero.
 */
using UnityEngine;

public class DisableWhenFree : MonoBehaviour {
	
	[SerializeField]
	private GameObject _premiumButtonGO;
	[SerializeField]
	private GameObject _target;
	private PremiumButton _premiumButton;
	
	void Update()
	{
		
		if(_premiumButton == null)
		{
	    	_premiumButton = _premiumButtonGO.GetComponentInChildren<PremiumButton>();
		}
		
		if(_premiumButton != null)
		{
			_target.SetActive( _premiumButton.PremiumValue != 0 );
		}
	}
}
