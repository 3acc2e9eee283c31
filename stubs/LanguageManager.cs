/*
 * Stand-in for the localization plug-in: texts come from Resources/Localization/<language>.txt,
 * one Key=Value a line, with \n in a value read as a line break. Not the plug-in itself.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LanguageManager
{
	static LanguageManager instance;
	Dictionary<string, string> texts = new Dictionary<string, string>();
	public string language;

	public static LanguageManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LanguageManager();
				instance.ChangeLanguage("en");
			}
			return instance;
		}
	}

	public string GetSystemLanguage() { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }

	public bool IsLanguageSupported(string lang) { return Resources.Load("Localization/" + lang) is TextAsset; }

	public void ChangeLanguage(string lang)
	{
		TextAsset file = Resources.Load("Localization/" + lang) as TextAsset;
		language = lang;
		texts.Clear();
		foreach (string line in file.text.Split('\n'))
		{
			string[] pair = line.TrimEnd('\r').Split('=', 2);
			if (pair.Length == 2) texts[pair[0]] = pair[1].Replace("\\n", "\n");
		}
	}

	public string GetTextValue(string key) { return texts.TryGetValue(key, out string text) ? text : null; }

	/// <summary>The texture that the key's value names.</summary>
	public Texture2D GetTexture(string key) { return Resources.Load(GetTextValue(key)) as Texture2D; }
}
