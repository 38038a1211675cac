/*
 * Shows a localized "next info" line for an incoming attack, with the remaining milliseconds
 * turned into localized time text.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.Shared.Mil2 {

	public class NextIncomingInfoWidget : MonoBehaviour {

		[SerializeField] private UILabel _label;
		
		public void SetTimeRemaining (long millis) {
			_label.text = string.Format(L10NUtils.Localize("incoming_attack_info_nextinfo_label"), L10NUtils.LocalizeTime(millis, false));
		}
		
	}

}
