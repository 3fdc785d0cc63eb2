using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Gives the text shown to the user for a key. The texts ship with the program in Strings.txt,
/// one KEY=text per line, where \n in a text stands for a line break. Lines starting with # and
/// empty lines are skipped. GetText loads the file on first use, so no LoadLanguage call is
/// needed before it.
/// </summary>
public static class TextManager
{
	#region member data
	
	private const string STRINGS_FILE = "Strings.txt";
	
	/// <summary>
	/// Key to text of the loaded language; null until the first load.
	/// </summary>
	private static Dictionary<string, string> texts = null;
	
	private static string currentLanguage = string.Empty;
	
	#endregion
	
	
	#region public methods
	
	/// <summary>
	/// Loads the texts of a language. English is the only one shipped, so every language reads
	/// Strings.txt. Asking again for the loaded language does nothing.
	/// </summary>
	public static void LoadLanguage(string language)
	{
		if (null != texts && language == currentLanguage)
		{
			return;
		}
		
		texts = new Dictionary<string, string>();
		currentLanguage = language;
		
		// The build copies src/*.txt next to the program.
		string path = Path.Combine(System.AppContext.BaseDirectory, STRINGS_FILE);
		if (!File.Exists(path))
		{
			Debug.Log("TextManager: " + STRINGS_FILE + " not found in " + System.AppContext.BaseDirectory);
			return;
		}
		
		foreach (string line in File.ReadAllLines(path))
		{
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			
			int split = line.IndexOf('=');
			if (split <= 0)
			{
				continue;
			}
			
			texts[line.Substring(0, split)] = line.Substring(split + 1).Replace("\\n", "\n");
		}
	}
	
	/// <summary>
	/// The text for a key. An unknown key gives the key itself, so a message is never empty.
	/// </summary>
	public static string GetText(string key)
	{
		if (null == texts)
		{
			LoadLanguage("English");
		}
		
		string text;
		if (texts.TryGetValue(key, out text) && text.Length > 0)
		{
			return text;
		}
		return key;
	}
	
	#endregion
}
