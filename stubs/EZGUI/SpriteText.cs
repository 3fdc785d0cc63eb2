// Stand-in for the EZ GUI plug-in's SpriteText (a text label: text, colour, font, size, word wrap).
using System.Text;
using UnityEngine;

/// <summary>
/// A text label. Text and text are the same text. DisplayString is the text as shown: word-wrapped
/// at maxWidth (when set), counting each character as half the character size wide (there are no
/// font metrics here).
/// </summary>
public class SpriteText : MonoBehaviour
{
	#region Fields
	/// <summary>The tint of the text.</summary>
	public Color color = Color.white;
	/// <summary>The font definition.</summary>
	public TextAsset font;
	/// <summary>The height of a character, in world units.</summary>
	public float characterSize = 1f;
	/// <summary>The width at which lines wrap, in world units; 0 = no wrapping.</summary>
	public float maxWidth;


	protected string m_Text = "";
	protected Material m_FontMaterial;
	protected bool m_IsHidden;

	/// <summary>How wide a character is, as a part of the character size.</summary>
	const float CharacterWidth = 0.5f;
	#endregion

	#region Text
	public string Text
	{
		get { return m_Text; }
		set { m_Text = value ?? ""; }
	}

	public string text
	{
		get { return Text; }
		set { Text = value; }
	}

	/// <summary>The text as displayed: wrapped at maxWidth, one line per '\n'.</summary>
	public string DisplayString
	{
		get
		{
			if (0f >= maxWidth || 0f >= characterSize)
			{
				return m_Text;
			}
			int lineLength = System.Math.Max(1, (int)(maxWidth / (characterSize * CharacterWidth)));
			StringBuilder result = new StringBuilder();
			string[] paragraphs = m_Text.Split('\n');
			for (int p = 0; p < paragraphs.Length; p++)
			{
				if (0 < p)
				{
					result.Append('\n');
				}
				int length = 0;
				foreach (string word in paragraphs[p].Split(' '))
				{
					if (0 < length && length + 1 + word.Length > lineLength)
					{
						result.Append('\n');
						length = 0;
					}
					else if (0 < length)
					{
						result.Append(' ');
						length++;
					}
					result.Append(word);
					length += word.Length;
				}
			}
			return result.ToString();
		}
	}
	#endregion

	#region Look
	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetFont(TextAsset fontDef, Material fontMaterial)
	{
		font = fontDef;
		m_FontMaterial = fontMaterial;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}
	#endregion

	#region Hiding
	public void Hide(bool hide)
	{
		m_IsHidden = hide;
	}

	public bool IsHidden()
	{
		return m_IsHidden;
	}
	#endregion
}
