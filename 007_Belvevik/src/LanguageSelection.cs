using UnityEngine;


/// <summary>
/// This needs to be attached to a separate game object for NGUI to work correctly.
/// </summary>

#if UNITY_EDITOR || ((!UNITY_3_5 || UNITY_4_0 || UNITY_iOS || UNITY_IPHONE || UNITY_ANDROID) && !UNITY_FLASH && !UNITY_BLACKBERRY && !UNITY_WP8 && !UNITY_METRO)
[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	[SerializeField]
	private bool _reloadSceneOnSelection = true;

	UIPopupList mList;

	/// <summary>
	/// Fill the popup list with the available languages and listen for selection changes.
	/// </summary>

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		UpdateList();
		mList.eventReceiver = gameObject;
		mList.functionName = "OnLanguageSelection";
	}

	void UpdateList ()
	{
		if (Localization.instance != null && Localization.instance.languages != null)
		{
			mList.items.Clear();

			for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
			{
				TextAsset asset = Localization.instance.languages[i];
				if (asset != null) mList.items.Add(asset.name);
			}
			mList.selection = Localization.instance.GetCurrentLanguage();
		}
	}

	/// <summary>
	/// Callback triggered when the selection gets changed.
	/// </summary>

	void OnLanguageSelection (string language)
	{
		if (Localization.instance != null) {
			Belvevik.Kotr.Services.ClientSingleton.Instance.LanguageManager.SetLanguage(language, _reloadSceneOnSelection, true);
		}
	}
}
#endif
