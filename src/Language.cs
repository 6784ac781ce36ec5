using UnityEngine;

public class Language
{
	/// <summary>
	/// The language code stored under "language"; "en" when none is stored.
	/// </summary>
	public static string GetLanguage()
	{
		return PlayerPrefs.GetString("language", "en");
	}
}
