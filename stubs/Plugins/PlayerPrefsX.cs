// Stand-in for the PlayerPrefsX helper script (plain, members src calls only; stored through PlayerPrefs).
using System.Collections.Generic;
using System.Text;

using UnityEngine;

/// <summary>
/// Keeps a string array under one PlayerPrefs string key, each item written as its length, '|',
/// then the text, so any character may appear in an item.
/// </summary>
public static class PlayerPrefsX
{
	#region String arrays
	public static void SetStringArray(string key, string[] values)
	{
		StringBuilder packed = new StringBuilder();
		foreach (string value in values)
		{
			string item = value ?? string.Empty;
			packed.Append(item.Length).Append('|').Append(item);
		}
		PlayerPrefs.SetString(key, packed.ToString());
	}

	/// <summary>
	/// An empty array when the key is missing or holds no array.
	/// </summary>
	public static string[] GetStringArray(string key)
	{
		List<string> values = new List<string>();
		if (!PlayerPrefs.HasKey(key))
		{
			return values.ToArray();
		}

		string packed = PlayerPrefs.GetString(key);
		int pos = 0;
		while (pos < packed.Length)
		{
			int bar = packed.IndexOf('|', pos);
			int length;
			if (bar < 0 || !int.TryParse(packed.Substring(pos, bar - pos), out length) || length < 0 || bar + 1 + length > packed.Length)
			{
				return new string[0];
			}
			values.Add(packed.Substring(bar + 1, length));
			pos = bar + 1 + length;
		}
		return values.ToArray();
	}
	#endregion
}
