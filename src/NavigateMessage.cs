/*
 * Turns a message string with a small markup into characters fed one at a time to a
 * TDScenarioLabel, and advances the display on any finger touch. SetMessage runs BuildText, which
 * walks the text, hands each '<' to CheckTag and each '&' to CheckSymbol, and runs the AffectTag_
 * handler of each recognised tag. Open font tags are kept as a stack in _affectingTags and a
 * pending pause in _waitDuration; ReloadTextEffects reads both before every plain character, so
 * that character gets the current color and delay. Awake builds the lookup tables and the stack,
 * so it must run before the first SetMessage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using TDScenarioElement;
using TDScenarioElement.Text;

public class NavigateMessage : MonoBehaviour
{
	#region classes

	/// <summary>
	/// Pairs a tag's type with the handler BuildText calls for it; the handler gets the tag text,
	/// or null for a closing tag.
	/// </summary>
	private class TagData
	{
		public TagData(TagType tag, AffectTag affection)
		{
			this.tag = tag;
			this.affection = affection;
		}
		public TagType tag { get; private set; }
		public AffectTag affection { get; private set; }
	}

	private class SymbolData
	{
		public SymbolData(Symbol symbol, char replace)
		{
			this.symbol = symbol;
			this.replace = replace;
		}
		public Symbol symbol { get; private set; }
		public char replace { get; private set; }
	}

	private class TagAttribute
	{
		public string name { get; private set; }
		public string vallue { get; private set; }
	}

	#endregion // classes

	#region enums

	private enum Symbol
	{
		None,
		Amp,
		Lt,
		Gt,
	}

	#endregion // enums


	#region Protected

	/// <summary>
	/// 文字ラベル
	/// </summary>
	protected TDScenarioLabel label { get { return _label; } }

	#endregion // Protected

	#region Private

	/// <summary>
	/// 文字ラベル
	/// </summary>
	[SerializeField]
	private TDScenarioLabel _label = null;

	/// <summary>
	/// 適用用delegate
	/// </summary>
	/// <param name="tagStr">タグデータ文字列</param>
	private delegate bool AffectTag(string tagStr);
	/// <summary>
	/// Open tags in the order they were read, newest last; lookups and removals search from the
	/// end.
	/// </summary>
	private List<ITag> _affectingTags;

	/// <summary>
	/// Keys use the default string comparer, so tag names are case-sensitive and "&lt;BR&gt;"
	/// counts as unknown.
	/// </summary>
	private Dictionary<string, TagData> _tagDict = null;
	private Dictionary<string, SymbolData> _symbolDict = null;

	/// <summary>
	/// タグの文字列長の最大
	/// </summary>
	private int _maxTagLength = 0;
	/// <summary>
	/// シンボルの文字列長の最大
	/// </summary>
	private int _maxSymbolLength = 0;
	/// <summary>
	/// 待機時間
	/// </summary>
	private float _waitDuration = 0f;

	#endregion // Private

	#region MonobehaviourMethod

	private void Awake()
	{
		transform.localScale = Vector3.one;

		_tagDict = new Dictionary<string, TagData>()
		{// 解析可能なタグ
			{ "br", new TagData(TagType.LineBreak, AffectTag_LineBreak) },
			{ "font", new TagData(TagType.Font, AffectTag_Font) },
			{ "wait", new TagData(TagType.Wait, AffectTag_Wait) },
		};
		_symbolDict = new Dictionary<string, SymbolData>()
		{// 解析可能なシンボル
			{ "amp", new SymbolData(Symbol.Amp, '&') },
			{ "lt", new SymbolData(Symbol.Lt, '<') },
			{ "gt", new SymbolData(Symbol.Gt, '>') },
		};

		_affectingTags = new List<ITag>();

		// 最大文字列長
		_maxTagLength = 0;
		// With the keys "br", "font" and "wait" the longest is 4, so CheckTag reads at most four
		// name characters; a longer new key raises this bound automatically.
		foreach (KeyValuePair<string, TagData> keyValue in _tagDict)
		{
			if(_maxTagLength < keyValue.Key.Length)
				_maxTagLength = keyValue.Key.Length;
		}
		_maxSymbolLength = 0;
		foreach (KeyValuePair<string, SymbolData> keyValue in _symbolDict)
		{
			if(_maxSymbolLength < keyValue.Key.Length)
				_maxSymbolLength = keyValue.Key.Length;
		}
	}

    private void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so a disabled or destroyed
        // object stops receiving the static event.
        FingerGestures.OnFingerDown += OnFingerGesture_Down;
    }

    private void OnDisable()
    {
        FingerGestures.OnFingerDown -= OnFingerGesture_Down;
    }

	public void OnFingerGesture_Down(int fingerIndex, Vector2 fingerPos)
	{
		// Any finger, at any position, advances the message.
		this.Step();
	}

	#endregion // MonobehaviourMethod


	#region Method

	/// <summary>
	/// メッセージを設定
	/// </summary>
	public void SetMessage(string message)
	{
		// A null message leaves the label's text and state untouched.
		if(message != null)
		{
			BuildText(message);
			// Set after BuildText and before StartShowLabels; Step is what clears it.
			_label.isWaitDelay = true;
			_label.StartShowLabels();
		}
	}

	/// <summary>
	/// 文字ラベルの表示を進める
	/// </summary>
	public void Step()
	{
		_label.isWaitDelay = false;
	}

	/// <summary>
	/// テキストを生成
	/// </summary>
	/// <param name="text"></param>
	private void BuildText(string text)
	{
		Debug.Log(_label);
		_label.ClearText();

		// 改行関連を除いた文字列の生成
		text = text.Replace("\r", string.Empty);
		// Carriage returns and tabs are dropped before parsing; '\n' is not removed here.
		text = text.Replace("\t", string.Empty);

		int count = text.Length;
		for(int i = 0; i < count; i++)
		{
			char currentChar = text[i];
			switch(currentChar)
			{
			case '<':
				{
					int nextIndex;
					TagData tagData;
					string tagStr;
					// CheckTag returns true for every '<' and moves i to the closing '>', so the
					// loop's i++ resumes after the tag. An unknown tag has tagData null and is
					// dropped without output: "a<b>c" shows "ac".
					if(CheckTag(text, i, count, out nextIndex, out tagData, out tagStr))
					{
						i = nextIndex;

						// A known closing tag arrives with tagStr null, which each handler reads
						// as a close; every handler here returns true, so recognised tags print
						// nothing.
						if(tagData == null || tagData.affection(tagStr))
						{
							continue;
						}
					}
				}
				break;

			case '&':
				{
					int nextIndex;
					SymbolData symbolData;
					// An unknown symbol leaves i unchanged and falls through, so the '&' and the
					// characters after it print as plain text: "&foo;" shows literally.
					if (CheckSymbol(text, i, count, out nextIndex, out symbolData) && symbolData != null)
					{
						i = nextIndex;

						// Replacement characters skip ReloadTextEffects, so they reuse the label's
						// last delay and color and leave a pending wait for the next plain
						// character.
						_label.AppendText(symbolData.replace);
						continue;
					}
				}
				break;
			}

			// Runs before the append so this character takes the innermost font's color and any
			// pending wait.
			ReloadTextEffects();
			_label.AppendText(text[i]);
		}
		_label.Refresh();
	}

	/// <summary>
	/// シンボルが存在するか調べる + データ取得
	/// </summary>
	/// <param name="chars">文字一連</param>
	/// <param name="currentIndex">'&'の存在する位置</param>
	/// <param name="length">文字一連の長さ</param>
	/// <param name="nextIndex">タグ解析終了位置</param>
	/// <param name="symbolData">シンボルデータ</param>
	/// <returns>シンボルが存在すればtrue</returns>
	private bool CheckSymbol(string chars, int currentIndex, int length, out int nextIndex, out SymbolData symbolData)
	{
		nextIndex = currentIndex;
		if(chars[currentIndex] != '&')
		{
			symbolData = null;
			return false;
		}

		string symbolStr = string.Empty;
		int i;
		// Reads at most _maxSymbolLength characters after '&' and stops at a space, tab or ';'.
		// "&amp;" yields "amp".
		for(i = currentIndex; symbolStr.Length < _maxSymbolLength && ++i < length && chars[i] != ' ' && chars[i] != '\t' && chars[i] != ';';)
		{
			symbolStr += chars[i];
		}

		// An unknown name still returns true; BuildText ignores nextIndex because symbolData is
		// null.
		if(!_symbolDict.TryGetValue(symbolStr, out symbolData))
		{
			CommonDebug.LogWarning("不明なTextシンボルを検出 : " + symbolStr);
			symbolData = null;
		}

		// When the name filled the length limit or stopped at a space, this skips to the next ';'.
		// "&amp;" stops on 'p' after three characters and moves here to ';'; "&lt;" already stops
		// on ';'.
		if(symbolData != null && !(i < length && chars[i] == ';'))
		{
			for(; ++i < length && chars[i] != ';';){}
		}

		nextIndex = i;
		return true;
	}

	/// <summary>
	/// タグが存在するか調べる + データ取得
	/// </summary>
	/// <param name="chars">文字一連</param>
	/// <param name="currentIndex">'<'の存在する位置</param>
	/// <param name="length">文字一連の長さ/param>
	/// <param name="nextIndex">タグ解析終了位置</param>
	/// <param name="tagData">タグデータ</param>
	/// <param name="tagStr">タグ文字列</param>
	/// <returns>有効なタグならtrue</returns>
	private bool CheckTag(string chars, int currentIndex, int length, out int nextIndex, out TagData tagData, out string tagStr)
	{
		nextIndex = currentIndex;
		if(chars[currentIndex] != '<')
		{
			tagData = null;
			tagStr = null;
			return false;
		}

		tagStr = string.Empty;
		int i = currentIndex;

		bool isEndTag = false;
		bool isFinish = false;
		// A '/' anywhere marks a closing tag and is not counted toward the name; "<font ...>"
		// stops on 't' with isFinish still false.
		while(tagStr.Length < _maxTagLength && ++i < length && chars[i] != ' ' && chars[i] != '\t')
		{
            // タグを解析できるだけ解析し不明なものを弾く
			if(chars[i] == '>')
			{
				isFinish = true;
				break;
			}
			if(chars[i] == '/')
			{
				isEndTag = true;
				continue;
			}
			tagStr = tagStr + chars[i];
		}

		// Only the name part is looked up, so "<br/>" yields "br" with isEndTag set and still
		// reaches the line-break handler.
		if(!_tagDict.TryGetValue(tagStr, out tagData))
		{
			CommonDebug.LogWarning("不明なTextタグを検出 : " + tagStr);
			tagData = null;
		}
		
		if(isEndTag || tagData == null)
		{
			if(!isFinish)
			{
				for(; ++i < length && chars[i] != '>';){}
			}
			tagStr = null;
		}
		else
		{
			if(!isFinish)
			{
				// For an opening tag whose name ended early, the rest up to '>' is kept: "<wait
				// ...>" gives "wait ..." and then "<wait ...>" below.
				for(; ++i < length && chars[i] != '>';)
				{
					tagStr = tagStr + chars[i];
				}
			}
			
			// 以降の処理のため"<"、">"を含める
			tagStr = '<' + tagStr + '>';
		}

		// Returns true for every '<'; whether the tag is known is reported only through tagData.
		nextIndex = i;
		return true;
	}
	
	/// <summary>
	/// タグリアクション削除
	/// </summary>
	/// <param name="tagType">タグタイプ</param>
	private void RemoveTag(TagType tagType)
	{
		// Searching from the end closes the innermost open tag of the type; with none open nothing
		// changes.
		ITag removeTag = null;
		int last = _affectingTags.Count;
		for (int i = last - 1; i >= 0; i--)
		{
			ITag tag = _affectingTags[i];
			if (tag.tagType == tagType)
			{
				removeTag = tag;
				break;
			}
		}
		if (removeTag != null)
		{
			_affectingTags.Remove(removeTag);
		}
	}

	/// <summary>
	/// 改行を適用
	/// </summary>
	/// <param name="tagStr">タグデータ文字列</param>
	private bool AffectTag_LineBreak(string tagStr)
	{
		// tagStr is ignored, so "<br>", "<br/>" and "</br>" all break the line.
		_label.LineBreak();
		return true;
	}

	// 文字送り
	/// <summary>
	/// 文字が現れる間隔
	/// </summary>
	/// <returns>秒</returns>
	private float GetAppendDelay(Font font)
	{
		return 0.1f;
	}

	private Color GetTextColor(Font font)
	{
		// With no open font, or a font without a color, text is dark grey.
		if(font == null || font.color == null)
		{
			return new Color(0.15f, 0.15f, 0.15f);
		}
		return font.value_color;
	}

	/// <summary>
	/// 文字追加反映
	/// </summary>
	private void ReloadTextEffects()
	{
		Font font = null;
		int last = _affectingTags.Count;
		// The newest Font wins, so in "<font A><font B>x</font>y" x takes B's color and y takes
		// A's.
		for (int i = last - 1; i >= 0; i--)
		{
			ITag tag = _affectingTags[i];
			if (tag.tagType == TagType.Font)
			{
				font = tag as Font;
				break;
			}
		}
		// A pending wait is added to this one character's delay and then cleared: a wait of 0.5
		// gives 0.1 + 0.5 = 0.6 seconds, then 0.1 again.
		_label.delay = GetAppendDelay(font) + _waitDuration;
		_label.color = GetTextColor(font);

		_waitDuration = 0f;
	}



	/// <summary>
	/// フォントを適用
	/// </summary>
	/// <param name="tagStr">タグデータ文字列</param>
	/// <returns>継続処理</returns>
	private bool AffectTag_Font(string tagStr)
	{
		if(tagStr != null)
		{
			// Appending "</font>" closes the element so the opening tag text parses as XML: "<font
			// ...>" becomes "<font ...></font>".
			Font font = TDFileUtility.SerializeXML<Font>(tagStr + "</font>");
			_affectingTags.Add(font);
		}
		else
		{
			// A closing tag pops the innermost font.
			RemoveTag(TagType.Font);
		}

        return true;
    }


	/// <summary>
	/// 一時停止を適用
	/// </summary>
	/// <param name="tagStr">タグデータ文字列</param>
	/// <returns>継続処理</returns>
	private bool AffectTag_Wait(string tagStr)
	{
		if(tagStr != null)
		{
			// A second wait before the next plain character replaces the pending duration instead
			// of adding to it.
			Wait wait = TDFileUtility.SerializeXML<Wait>(tagStr);
			// float.Parse uses the invariant culture and throws on text that cannot be parsed. A
			// closing </wait> does nothing.
			_waitDuration = float.Parse(wait.duration, CultureInfo.InvariantCulture);
		}

		return true;
	}

	#endregion // Method
}
