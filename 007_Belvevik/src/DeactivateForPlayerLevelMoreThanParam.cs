/*
 * Checks every frame and deactivates its GameObject once the settlement level reaches _level,
 * which defaults to 3.
 */
using Belvevik.Shared.UI;
using UnityEngine;
using Belvevik.Kotr.Services;

public class DeactivateForPlayerLevelMoreThanParam : MediatedUi {
	[SerializeField]
	private int _level = 3;
	private void Update() {
		if (SettlementService.GetLevel() >= this._level) {
			this.gameObject.SetActive(false);
		}
	}
}
