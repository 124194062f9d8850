using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts shown to the player, in the device's language where the table has them.
/// </summary>
public static class LocalizedText
{
	static readonly Dictionary<SystemLanguage, Dictionary<string, string>> texts = new Dictionary<SystemLanguage, Dictionary<string, string>>
	{
		{ SystemLanguage.Spanish, new Dictionary<string, string> { { "When Ready", "Cuando estés listo" } } },
	};

	// The key is the English text.
	public static string GetLocalized(string key)
	{
		Dictionary<string, string> table;
		string text;
		if (texts.TryGetValue(Application.systemLanguage, out table) && table.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}
}
