// Stand-in for NGUI's Localization (not the real library): holds the loaded "key = value" language tables and looks keys up in the current one.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Localization : MonoBehaviour
{
	const string LanguagePref = "Language";
	const string UserPickedPref = "UserPickedLanguage";

	static Localization mInst;

	/// <summary>The one Localization: the scene's, or a new one on its own object when the scene has none.</summary>
	static public Localization instance
	{
		get
		{
			if (mInst == null)
			{
				mInst = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInst == null)
				{
					GameObject go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					mInst = go.AddComponent<Localization>();
				}
			}
			return mInst;
		}
	}

	/// <summary>Whether a Localization exists yet.</summary>
	static public bool isActive { get { return mInst != null; } }

	/// <summary>The language used until one is chosen.</summary>
	public string startingLanguage = "English";
	/// <summary>Language files shipped with the scene, each named after its language.</summary>
	public TextAsset[] languages;

	readonly Dictionary<string, Dictionary<string, string>> mTables = new Dictionary<string, Dictionary<string, string>>();
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;
	bool mDefaultSet = false;

	/// <summary>Whether the current language's table has been set up (from the shipped files, or empty when none ships).</summary>
	public bool DefaultSet { get { Init(); return mDefaultSet; } }

	/// <summary>The language the player chose; empty when none was chosen. Kept in PlayerPrefs.</summary>
	public string userPickedLanguage
	{
		get { return PlayerPrefs.GetString(UserPickedPref, ""); }
		set { PlayerPrefs.SetString(UserPickedPref, value ?? ""); }
	}

	/// <summary>The two-letter code of the current language ("EN", "TR", ...).</summary>
	public string currentLanguageCode
	{
		get
		{
			switch (GetCurrentLanguage())
			{
				case "English": return "EN";
				case "French": return "FR";
				case "Italian": return "IT";
				case "German": return "DE";
				case "Spanish": return "ES";
				case "Portuguese": return "PT";
				case "Turkish": return "TR";
				case "Russian": return "RU";
			}
			string lang = GetCurrentLanguage();
			return lang.Length >= 2 ? lang.Substring(0, 2).ToUpperInvariant() : lang.ToUpperInvariant();
		}
	}

	void Awake()
	{
		if (mInst == null)
		{
			mInst = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (mInst != this)
		{
			Destroy(gameObject);
			return;
		}
		Init();
	}

	void OnDestroy()
	{
		if (mInst == this) mInst = null;
	}

	void Init()
	{
		if (mLanguage != null) return;
		SetCurrentLanguage(PlayerPrefs.GetString(LanguagePref, startingLanguage), true);
		mDefaultSet = true;
	}

	public string GetCurrentLanguage()
	{
		Init();
		return mLanguage;
	}

	/// <summary>Makes this language current (force: again even when it already is, after its table was reloaded) and tells the UI (OnLocalize).</summary>
	public void SetCurrentLanguage(string language, bool force)
	{
		if (string.IsNullOrEmpty(language)) return;
		if (!force && language == mLanguage) return;

		Dictionary<string, string> table;
		if (!mTables.TryGetValue(language, out table))
		{
			TextAsset asset = FindShipped(language);
			if (asset != null)
			{
				Load(language, asset.bytes);
				mTables.TryGetValue(language, out table);
			}
		}
		mLanguage = language;
		mDictionary = table ?? new Dictionary<string, string>();
		PlayerPrefs.SetString(LanguagePref, language);

		Object[] roots = Object.FindObjectsOfType(typeof(UIRoot));
		for (int i = 0; i < roots.Length; ++i)
		{
			UIRoot root = roots[i] as UIRoot;
			if (root != null) root.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	TextAsset FindShipped(string language)
	{
		if (languages != null)
			for (int i = 0; i < languages.Length; ++i)
				if (languages[i] != null && languages[i].name == language) return languages[i];
		return Resources.Load(language, typeof(TextAsset)) as TextAsset;
	}

	/// <summary>Reads a language file ("key = value" lines; "//" comments; "\n" for a line break) into that language's table.</summary>
	public void Load(string language, byte[] bytes)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		string text = Encoding.UTF8.GetString(bytes ?? new byte[0]);
		string[] lines = text.Split('\n');
		for (int i = 0; i < lines.Length; ++i)
		{
			string line = lines[i].TrimEnd('\r');
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			string val = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			table[key] = val;
		}
		mTables[language] = table;
		if (language == mLanguage) mDictionary = table;
	}

	/// <summary>The current language's text for this key; the key itself when it has none.</summary>
	string Get(string key)
	{
		Init();
		string val;
		return (key != null && mDictionary.TryGetValue(key, out val)) ? val : key;
	}

	/// <summary>The current language's text for this key (the key itself when there is none).</summary>
	static public string Localize(string key)
	{
		return instance.Get(key);
	}
}
