using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Finds and blanks out rude words in text the user types. The words ship with the program in
/// BadWords.txt, one a line; they match as whole words in any case. No scene holds this filter:
/// the first use of instance makes it.
/// </summary>
public class ProfanityFilter
{
	#region member data
	
	private const string BAD_WORDS_FILE = "BadWords.txt";
	
	private static ProfanityFilter theInstance = null;
	
	/// <summary>
	/// Matches any of the words, whole and in any case; null when the list is empty.
	/// </summary>
	private Regex badWords = null;
	
	#endregion
	
	
	#region properties
	
	public static ProfanityFilter instance
	{
		get
		{
			if (null == theInstance)
			{
				theInstance = new ProfanityFilter();
			}
			return theInstance;
		}
	}
	
	#endregion
	
	
	#region public methods
	
	public ProfanityFilter()
	{
		// The build copies src/*.txt next to the program.
		string path = Path.Combine(System.AppContext.BaseDirectory, BAD_WORDS_FILE);
		if (!File.Exists(path))
		{
			Debug.Log("ProfanityFilter: " + BAD_WORDS_FILE + " not found in " + System.AppContext.BaseDirectory);
			return;
		}
		
		List<string> words = new List<string>();
		foreach (string line in File.ReadAllLines(path))
		{
			string word = line.Trim();
			if (word.Length > 0 && !word.StartsWith("#"))
			{
				words.Add(Regex.Escape(word));
			}
		}
		
		if (words.Count > 0)
		{
			badWords = new Regex(@"\b(" + string.Join("|", words) + @")\b", RegexOptions.IgnoreCase);
		}
	}
	
	public bool DoesStringContainBadWords(string text)
	{
		if (null == badWords || string.IsNullOrEmpty(text))
		{
			return false;
		}
		return badWords.IsMatch(text);
	}
	
	/// <summary>
	/// Replaces each bad word in text with as many asterisks; other text is left as it was.
	/// </summary>
	public void FilterBadWords(ref string text)
	{
		if (null == badWords || string.IsNullOrEmpty(text))
		{
			return;
		}
		text = badWords.Replace(text, match => new string('*', match.Length));
	}
	
	#endregion
}
