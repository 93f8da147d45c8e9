// Stand-in for NGUI 2.x's UILabel and UIFont: the label keeps its text and measures it with a plain
// metric (no glyph data here: an ASCII character is half an em wide, any other character one em, a line
// one em high); nothing is drawn.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth = 0;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] bool mEncoding = true;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;

	public UIFont font
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; mChanged = true; } }
	}

	/// <summary>
	/// The text as given; null is kept as an empty string.
	/// </summary>
	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText != value) { mText = value; mChanged = true; }
		}
	}

	/// <summary>
	/// Maximum width of a line in pixels (0: no wrapping).
	/// </summary>
	public int lineWidth
	{
		get { return mMaxLineWidth; }
		set { if (mMaxLineWidth != value) { mMaxLineWidth = value; mChanged = true; } }
	}

	/// <summary>
	/// Maximum number of lines (0: any).
	/// </summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = value; mChanged = true; } }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { if (mEffectStyle != value) { mEffectStyle = value; mChanged = true; } }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { if (!mEffectColor.Equals(value)) { mEffectColor = value; mChanged = true; } }
	}

	/// <summary>
	/// Size of the printed text in font units (multiply by the transform's scale for pixels): the widest
	/// line by the number of lines, after colour codes are taken out and the text wrapped to lineWidth.
	/// </summary>
	public override Vector2 relativeSize
	{
		get
		{
			string s = mEncoding ? UIFont.StripEncoding(mText) : mText;
			float width = 0f;
			if (mMaxLineWidth > 0)
			{
				float scale = cachedTransform.localScale.x;
				width = (scale > 0f) ? mMaxLineWidth / scale : mMaxLineWidth;
			}
			List<string> lines = UIFont.Wrap(s, width, mMaxLineCount);
			float w = 0f;
			foreach (string line in lines) w = Mathf.Max(w, UIFont.Measure(line));
			return new Vector2(w, Mathf.Max(1, lines.Count));
		}
	}
}

public class UIFont : MonoBehaviour
{
	/// <summary>
	/// Breaks the text into lines no wider than maxWidth (in font units), at most maxLineCount lines
	/// (0: any); the lines are joined with '\n'.
	/// </summary>
	public string WrapText(string text, float maxWidth, int maxLineCount)
	{
		return string.Join("\n", Wrap(text, maxWidth, maxLineCount));
	}

	internal static float CharWidth(char c) { return (c < 0x80) ? 0.5f : 1f; }

	internal static float Measure(string line)
	{
		float w = 0f;
		foreach (char c in line) w += CharWidth(c);
		return w;
	}

	/// <summary>
	/// Takes NGUI's colour codes ([rrggbb] and [-]) out of the text.
	/// </summary>
	internal static string StripEncoding(string text)
	{
		if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0) return text ?? "";
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (text[i] == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') { i += 2; continue; }
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6)) { i += 7; continue; }
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; ++i)
		{
			char c = s[i];
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) return false;
		}
		return true;
	}

	/// <summary>
	/// Lines of the text: split at '\n', then at spaces (or anywhere for text without spaces) so that
	/// no line is wider than maxWidth (0: no limit); at most maxLineCount lines (0: any).
	/// </summary>
	internal static List<string> Wrap(string text, float maxWidth, int maxLineCount)
	{
		List<string> lines = new List<string>();
		if (text == null) text = "";
		foreach (string para in text.Replace("\r\n", "\n").Split('\n'))
		{
			if (maxWidth <= 0f || Measure(para) <= maxWidth)
			{
				lines.Add(para);
				continue;
			}
			StringBuilder line = new StringBuilder();
			float w = 0f;
			int lastSpace = -1;
			for (int i = 0; i < para.Length; ++i)
			{
				char c = para[i];
				float cw = CharWidth(c);
				if (w + cw > maxWidth && line.Length > 0)
				{
					if (c == ' ') { lines.Add(line.ToString()); line.Length = 0; w = 0f; lastSpace = -1; continue; }
					if (lastSpace > 0)
					{
						string rest = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
						lines.Add(line.ToString(0, lastSpace));
						line.Length = 0;
						line.Append(rest);
						w = Measure(rest);
					}
					else
					{
						lines.Add(line.ToString());
						line.Length = 0;
						w = 0f;
					}
					lastSpace = -1;
				}
				if (c == ' ') lastSpace = line.Length;
				line.Append(c);
				w += cw;
			}
			lines.Add(line.ToString());
		}
		if (maxLineCount > 0 && lines.Count > maxLineCount) lines.RemoveRange(maxLineCount, lines.Count - maxLineCount);
		return lines;
	}
}
