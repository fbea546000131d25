// Stand-in for NGUI 3's Localization and UILocalize (NGUI, not on this machine). A language is the text file
// Resources/Localization/<Language>.txt of "key = value" lines; "\n" in a value is a new line.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
	static Localization mInstance;
	public static Localization instance { get { return mInstance ?? (mInstance = new Localization()); } }

	readonly Dictionary<string, string> mDict = new Dictionary<string, string>();
	TextAsset[] mLanguages;
	string mLanguage;

	/// Every language file; each one's name is its language's.
	public TextAsset[] languages { get { return mLanguages ?? (mLanguages = Resources.LoadAll<TextAsset>("Localization")); } }

	/// The language of the texts (English until set); setting it loads the language and re-localizes the UILocalize labels.
	public string currentLanguage
	{
		get { if (mLanguage == null) currentLanguage = "English"; return mLanguage; }
		set
		{
			TextAsset asset = Resources.Load<TextAsset>("Localization/" + value);
			if (asset == null) { Debug.LogError("Localization: no language " + value); return; }
			mLanguage = value;
			mDict.Clear();
			foreach (string line in asset.text.Split('\n'))
			{
				int i = line.IndexOf('=');
				if (i > 0) mDict[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
			}
			foreach (UILocalize l in Object.FindObjectsOfType<UILocalize>()) l.Localize();
		}
	}

	/// The text of the key in the current language, or the key itself when the language lacks it.
	public string Get(string key)
	{
		string value;
		return currentLanguage != null && mDict.TryGetValue(key, out value) ? value : key;
	}

	public static string Localize(string key) { return instance.Get(key); }
}

/// Sets its object's UILabel to the text of its key (by default the label's own text) when enabled, when the key
/// changes and when the language changes.
public class UILocalize : MonoBehaviour
{
	[SerializeField] string mKey = "";

	public string key
	{
		get { return mKey; }
		set { mKey = value; if (isActiveAndEnabled) Localize(); }
	}

	void OnEnable() { Localize(); }

	internal void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null) return;
		if (string.IsNullOrEmpty(mKey)) mKey = label.text;
		label.text = Localization.instance.Get(mKey);
	}
}
