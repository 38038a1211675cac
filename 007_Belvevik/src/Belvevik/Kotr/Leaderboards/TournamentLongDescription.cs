namespace Belvevik.Kotr.Leaderboards
{
	using UnityEngine;
	
	using Belvevik.Kotr.Api;
	using Belvevik.Kotr.Model.Platform;
	
	using Belvevik.Shared.Utility;
	using Belvevik.Shared.Utility.Locale;


	/// <summary>
	/// Long description shown on the tournament leaderboards.
	/// </summary>
	public class TournamentLongDescription : MonoBehaviour
	{
		/// <summary>
		/// Text is write-only and forwards straight to this label, which must be assigned in the
		/// inspector.
		/// </summary>
		[SerializeField] private UILabel _label;

		/// <summary>
		/// Sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text
		{
			set
			{
				this._label.text = value;
			}
		}
	}
}
