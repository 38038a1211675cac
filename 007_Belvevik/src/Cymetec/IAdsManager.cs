using Cymetec;
using UnityEngine;

namespace Cymetec
{
	/// <summary>
	/// Describes the interface for an Ads factory
	/// </summary>
    public interface IAdsManager
    {
		/// <summary>
		/// Initialize the ads manager
		/// </summary>
		void Init();

		/// <summary>
		/// Load an ads interstitial
		/// </summary>
		void LoadInterstitial();

		/// <summary>
		/// Show an ads interstitial
		/// </summary>
		void ShowInterstitial();

		/// <summary>
		/// Load an incentivized ad
		/// </summary>
		void LoadIncentivized();

		/// <summary>
		/// Whether an incentivized ad is available
		/// </summary>
        bool IsIncentivizedAvailable { get; }

		/// <summary>
		/// Show an incentivized ad
		/// </summary>
        void ShowIncentivized();

		/// <summary>
		/// Load an offer wall
		/// </summary>
        void LoadOfferWall();

		/// <summary>
		/// Show an offer wall
		/// </summary>
        void ShowOfferWall();
		
		/// <summary>
		/// Set ads particular userII
		/// </summary>
        void SetUserId(string userId);

		/// <summary>
		/// Track Ad
		/// </summary>
		void TrackAd(string msg);

		/// <summary>
		/// Track Ad Controller
		/// </summary>
		void TrackAdController(string msg);

		/// <summary>
		/// Sets the interstitial keywords.
		/// </summary>
		/// <param name="keywords">Keywords.</param>
		void SetInterstitialKeywords(System.Collections.Generic.Dictionary<string, string> keywords);
    }
}
