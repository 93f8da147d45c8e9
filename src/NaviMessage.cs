 /*
  * Displays the guide character's message box. It moves the box on and off screen with position
  * tweens, plays a voice line and types out the matching localized text with inline markup.
  * BuildText walks the text one character at a time, turning br, font and wait tags and amp, lt
  * and gt entities into label calls; the most recently opened font tag sets the color and delay of
  * each appended character. Talking state is shared through _isTalking, _isTapped and
  * _currentVoice: the Talk methods set it, Step (driven by finger-down input) ends it, and the
  * label's show-finished event clears it. The returned coroutines let callers yield until the line
  * is done or tapped.
  */
 using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Font = TDScenarioElement.Text.Font;
using Wait = TDScenarioElement.Text.Wait;
using TagType = TDScenarioElement.Text.TagType;
using ITag = TDScenarioElement.Text.ITag;

/// <summary>
/// 案内人メッセージ。
/// </summary>
public class NaviMessage : MonoBehaviour
{
	/// <summary>
	/// アフェクションタグ
	/// </summary>
	private class TagData
	{
		/// <summary>
		/// Pairs a tag type with the callback that applies that tag to the label while text is
		/// built.
		/// </summary>
		public TagData (TagType tag, AffectTag affection)
		{
			this.tag = tag;
			this.affection = affection;
		}
		public TagType tag { get; private set; }
		public AffectTag affection { get; private set; }
	}

	private class TagAttribute
	{
	    public string name { get; private set; }
	    public string vallue { get; private set; }
	}
	
	/// <summary>
	/// シンボルタグ情報
	/// </summary>
	private enum Symbol
	{
		None = 0,
		/// <summary>
		/// <![CDATA[ & ]]> 半角アンド
		/// </summary>
		Amp,
		/// <summary>
		/// <![CDATA[ < ]]> より小さいを表す半角不等号
		/// </summary>
		Lt,
		/// <summary>
		/// <![CDATA[ > ]]> より大きいを表す半角不等号
		/// </summary>
		Gt,
	}

	/// <summary>
	/// シンボルタグ情報
	/// </summary>
	private class SymbolData
	{
		/// <summary>
		/// Holds the character that replaces the entity in the displayed text.
		/// </summary>
		public SymbolData(Symbol symbol, char replace )
		{
			this.symbol = symbol;
			this.replace = replace;
		}
		public Symbol symbol { get; private set; }
		public char replace { get; private set; }
	}

	/// <summary>
	/// 所持する演出系タグコンテナ
	/// </summary>
	private List<ITag> _affectingTags = null;
	
	/// <summary>
	/// テキスト表示。
	/// </summary>
	[SerializeField]
	private TDScenarioLabel _label = null;

	/// <summary>
	/// ボックスが移動中か。
	/// </summary>
	private bool _isMoveing;
	
	/// <summary>
	/// Textの文言繰り返し用フラグ管理変数。
	/// </summary>
	private bool _isTalking;

	/// <summary>
	/// Textの文言繰り返し用フラグ管理変数。
	/// </summary>
	private bool _isTapped;

	/// <summary>
	/// 配置位置。
	/// </summary>
	private NaviCharacter.Position _position;

	/// <summary>
	/// タグ用ディクショナリ。
	/// </summary>
	private Dictionary<string, TagData> _tagDict;

	/// <summary>
	/// シンボルタグ用ディクショナリ
	/// </summary>
	private Dictionary<string, SymbolData> _symbolDict;
	
	/// <summary>
	/// タグの最大文字数。
	/// </summary>
	private int _maxTagLength;

	/// <summary>
	/// シンボルタグの最大文字数。
	/// </summary>
	private int _maxSymbolLength;
	
	/// <summary>
	/// ロック用フラグ管理変数。
	/// </summary>
	private int _lockRef;
	
	/// <summary>
	/// 再生中ボイスの名前。
	/// </summary>
	private string _currentVoice;
	
	/// <summary>
	/// ウェイト用変数。
	/// </summary>
	private float _waitDuration;
	
	/// <summary>
	/// スケールを固定するかどうか
	/// </summary>
	public bool isFixedScale = true;
	
	/// <summary>
	/// メッセージが終了した時のイベント。
	/// </summary>
	public event System.Action onMessageFinished;

	/// <summary>
	/// ラベル。
	/// </summary>
	protected TDScenarioLabel label
	{
		get
		{
			return _label;
		}
	}

	/// <summary>
	/// Textの文言繰り返し用フラグ。
	/// </summary>
	public bool isTalking
	{
		get
		{
			return _isTalking;
		}
	}

	/// <summary>
	/// Tapされた状態フラグ
	/// </summary>
	public bool isTapped
	{
		get
		{
			return _isTapped;
		}
	}
	
	/// <summary>
	/// ロックされているか。
	/// </summary>
	public bool isLock
	{
		get
		{
			// Counts pending voice loads: playVoice increments it and OnStartVoice decrements it,
			// and Step does nothing while it is above zero.
			return _lockRef > 0;
		}
	}
	
	/// <summary>
	/// 選択可能か
	/// </summary>
	public bool enabledSkip { get; set; }
	
	/// <summary>
	/// 初期化。
	/// </summary>
	private void Awake ()
	{
		// Skipping on tap is on by default, so every finger-down advances the message unless a
		// caller turns this off.
		this.enabledSkip = true;
		if(this.isFixedScale)
		{
			this.transform.localScale = Vector3.one;
		}
		// <さん、&さん、>さんは予約語に入れておく。
		_tagDict = new Dictionary<string, TagData>
		{
			{ "br", new TagData(TagType.LineBreak, AffectTag_LineBreak) },
			{ "font", new TagData(TagType.Font, AffectTag_Font) },
			{ "wait", new TagData(TagType.Wait, AffectTag_Wait) },
		};

		_symbolDict = new Dictionary<string, SymbolData>
		{
			{ "amp", new SymbolData( Symbol.Amp, '&' ) } ,
			{ "lt", new SymbolData( Symbol.Lt, '<' ) } ,
			{ "gt", new SymbolData( Symbol.Gt, '>' ) } ,
		};
		
		_affectingTags = new List<ITag>();

		// The longest key sets how many name characters CheckTag reads: br, font and wait give 4.
		// The entity keys give 3 for CheckSymbol.
		_maxTagLength = 0;
		
		foreach(KeyValuePair<string, TagData> data in _tagDict)
		{
			if(data.Key.Length > _maxTagLength)
			{
				_maxTagLength = data.Key.Length;
			}
		}

		_maxSymbolLength = 0;

		foreach (KeyValuePair<string,SymbolData> sd in _symbolDict )
		{
			if ( sd.Key.Length > _maxSymbolLength )
			{
				_maxSymbolLength = sd.Key.Length;
			}
		}
		
		// When the typed text finishes, the talking state ends even without a tap.
		label.onShowFinished += OnLabelSnowFinished;
	}

	private void OnLabelSnowFinished( TDScenarioLabel sender )
	{
		_isTalking = false;
		_isTapped = false;
	}

	private void OnEnable ()
	{
		// The handler is subscribed only while the component is enabled, so a disabled box ignores
		// touches.
		FingerGestures.OnFingerDown += OnFingerGesture_Down;
	}
    
    private void OnDisable ()
    {
		FingerGestures.OnFingerDown -= OnFingerGesture_Down;
    }
	
	/// <summary>
	/// タッチイベントを処理する
	/// </summary>
	public void OnFingerGesture_Down( int fingerIndex, Vector2 fingerPos )
	{
		if(enabledSkip)
		{
			Step ();
		}
	}
	
	/// <summary>
	/// テキスト表示をリセット。
	/// </summary>
	public void ClearMessae ()
	{
		_label.ClearText();
	}

	/// <summary>
	/// メッセージを喋らせる。
	/// </summary>
	/// <param name="voiceNo">再生するボイスナンバー。</param>
	public Coroutine TalkMessage (int voiceNo)
	{
		// No text is shown here. OnStartVoice shows it once the voice starts, using the voice name
		// as the localization key.
		playVoice (voiceNo);
		
		return StartCoroutine (CoWaitTalking ());
	}
	
	/// <summary>
	/// ボイスなしでしゃべらせる
	/// </summary>
	public Coroutine TalkMessageNoVoice(int voiceNo)
	{
		_isTalking = _isTapped = false;
		
		// The voice name is used only as the localization key and nothing is played. It stays in
		// _currentVoice, so the wait also checks whether that voice is playing.
		_currentVoice = TDAssetName.GetSoundVoice( TDCharacterNo.Fairy, voiceNo );
		
		string str;
		// With no localized text, _isTalking stays false and the returned wait ends after its 0.3
		// s tail.
		if (Localization.instance.TryGet ( _currentVoice, out str) == true)
		{
			TalkMessage(str);
		}
		
		return StartCoroutine(CoWaitTalking());
	}
	
	/// <summary>
	/// ボイスなしでしゃべらせる(Stepするまで勝手に次へ進まない)
	/// </summary>
	public Coroutine TalkMessageWaitTap(int voiceNo)
	{
		_isTalking = _isTapped = false;
		
		_currentVoice = TDAssetName.GetSoundVoice( TDCharacterNo.Fairy, voiceNo );
		
		string str;
		if (Localization.instance.TryGet ( _currentVoice, out str) == true)
		{
			TalkMessage(str);
		}
		
		// This wait ends only when Step sets _isTapped. The label finishing on its own clears that
		// flag instead, so typing alone never completes it.
		return StartCoroutine(CoWaitTalkingWaitTap());
	}
	
	/// <summary>
	/// ボイスの再生
	/// </summary>
	private void playVoice( int voiceNo )
	{
		// The lock is held until OnStartVoice runs, so a tap cannot skip the line before its text
		// appears.
		this._lockRef++;
		_isTalking = true;
		_isTapped = false;
		_currentVoice = TDAssetName.GetSoundVoice( TDCharacterNo.Fairy, voiceNo );
		// The voice name is passed as the callback data, and OnStartVoice reads it back as the
		// localization key.
		TDSoundManager.Instance.PlayVoice( _currentVoice, OnStartVoice, null, _currentVoice );
	}

	private void OnStartVoice( AudioClip audioClip, object data )
	{
		this._lockRef--;
		
		string str;
		if (Localization.instance.TryGet (data.ToString(), out str) == true)
		{
			TalkMessage (str);
		}
	}

	/// <summary>
	/// メッセージを喋らせる。
	/// </summary>
	/// <param name="message">表示するメッセージ。</param>
	public Coroutine TalkMessage(string message)
	{
		_isTalking = true;
		_isTapped = false;
		
		// All characters go into the label first, and StartShowLabels then reveals them with the
		// per-character delays.
		BuildText(message);
		
		// Step sets this to false when it is tapped while the label is still busy.
		_label.isWaitDelay = true;
		_label.StartShowLabels();

		return StartCoroutine (CoWaitTalking ());
	}
	
	/// <summary>
	/// 僧侶か終わるまで待つ
	/// </summary>
	public Coroutine WaitTalking()
	{
		return StartCoroutine(CoWaitTalking());
	}
	
	/// <summary>
	/// 僧侶か終わるまで待つ
	/// </summary>
	private IEnumerator CoWaitTalking()
	{
		// Waits for both the text and the voice to end, then adds a 0.3 s pause.
		while(_isTalking || (_currentVoice != string.Empty && TDSoundManager.Instance.IsPlayingVoice(_currentVoice) == true))
		{
			yield return 0;
		}
		yield return new WaitForSeconds(0.3f);
	}
	
	/// <summary>
	/// Tapするまで待つ
	/// </summary>
	private IEnumerator CoWaitTalkingWaitTap()
	{
		while(_isTapped == false)
		{
			yield return 0;
		}
	}
	/// <summary>
	/// 案内人を移動させる。
	/// </summary>
	/// <param name="to">移動後の位置。</param>
	/// <param name="from">移動前の位置。</param>
	public Coroutine Move (NaviCharacter.Position to = NaviCharacter.Position.Top, NaviCharacter.Position from = NaviCharacter.Position.None)
	{
		return StartCoroutine (CoShow (to, from));
	}

	/// <summary>
	/// 案内人を隠す。
	/// </summary>
	public Coroutine Hide ()
	{
		// Top and Center both leave upward. Any other position moves to itself, which CoShow
		// skips.
		switch (_position)
		{
			case NaviCharacter.Position.Top:
			case NaviCharacter.Position.Center:
				return Move (NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
				case NaviCharacter.Position.Left:
				return Move (NaviCharacter.Position.LeftOut, NaviCharacter.Position.None);
				case NaviCharacter.Position.Right:
				return Move (NaviCharacter.Position.RightOut, NaviCharacter.Position.None);
				case NaviCharacter.Position.Bottom:
				return Move (NaviCharacter.Position.BottomOut, NaviCharacter.Position.None);
				default:
				return Move (_position, NaviCharacter.Position.None);
		}
	}

	/// <summary>
		/// 案内人の位置から座標を取得。
	/// </summary>
	/// <param name="code">位置情報。</param>
	/// <returns>位置情報から算出した座標。</returns>
	private Vector3 GetPosition (NaviCharacter.Position code)
	{
		// Positions without a case here, including None, Left, Right and their out positions, keep
		// the current local position, so a None origin means the box starts from where it already
		// is.
		var pos = base.transform.localPosition;
		var diff = 200f;
		
		switch (code)
		{
		case NaviCharacter.Position.TopOut:
			// Off-screen positions sit 320 units beyond the on-screen offset of 200, at 520 and
			// -520.
			pos = new Vector3 (0, 320f + diff, pos.z);
			break;
		case NaviCharacter.Position.Top:
			pos = new Vector3 (0, diff, pos.z);
			break;
		case NaviCharacter.Position.Center:
			pos = new Vector3 (0, 0, pos.z);
			break;
		case NaviCharacter.Position.Bottom:
			pos = new Vector3 (0, -diff, pos.z);
			break;
		case NaviCharacter.Position.BottomOut:
			pos = new Vector3 (0, -(320f + diff), pos.z);
			break;
		}
		
		return pos;
	}

	/// <summary>
	/// メッセージボックスを移動させる。
	/// </summary>
	/// <param name="to">移動後の位置。</param>
	/// <param name="from">移動前の位置。</param>
	private IEnumerator CoShow (NaviCharacter.Position to = NaviCharacter.Position.Top, NaviCharacter.Position from = NaviCharacter.Position.None)
	{
		// The box is already at the target and no start was given, so there is nothing to animate.
		if (from == NaviCharacter.Position.None && to == _position)
		{
			yield break;
		}

		_position = to;
		base.transform.localPosition = GetPosition (from);

		var pos = GetPosition(to);
		var distance = Vector3.Distance (base.transform.localPosition, pos);
		
		// Speed is fixed at 1000 units per second: Top (200) to TopOut (520) moves 320 units in
		// 0.32 s.
		var tweenPos = TweenPosition.Begin (base.gameObject, distance / 1000f, pos);
		// Waits until the tween disables itself at the end.
		while (tweenPos.enabled)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 呟き。
	/// </summary>
	public void Step ()
	{
		// Taps are ignored while a voice is still loading.
		if (isLock == false)
		{
			if (_label.isBusy == true)
			{
				// A tap while the text is still showing only turns off the wait delay, and a later
				// tap ends the line.
				_label.isWaitDelay = false;
			}
			else
			{
				if (_currentVoice != string.Empty)
				{
					TDSoundManager.Instance.StopVoice( _currentVoice );
				}
				_currentVoice = null;
				_isTalking = false;
				// _isTapped is the flag CoWaitTalkingWaitTap waits for.
				_isTapped = true;
				if (onMessageFinished != null)
				{
					onMessageFinished ();
				}
			}
		}
	}
	
	/// <summary>
	/// Textを生成。
	/// </summary>
	/// <param name="text">テキストフォーマット。</param>
	private void BuildText (string text)
	{
		_label.ClearText();

		// The two-character sequence backslash n in the source text becomes a br tag.
		text = text.Replace( "\\n", "<br/>" );

		var length = text.Length;
		// Each pass either consumes a tag or entity and continues, or appends one character with
		// the current effects.
		for (var lni = 0; lni < length; ++lni)
		{
			var str = text[lni];
			int nextIndex;
			switch (str)
			{
				case '<':
					TagData tagData;
					string tagStr;
					if (CheckTag (text, lni, length, out nextIndex,out tagData ,out tagStr ))
					{
						// nextIndex points at the tag's closing '>', and the loop increment then
						// moves past it. Example: for <br/>, CheckTag reads b and r, marks the
						// slash as an end, stops at '>', and the line-break callback runs with a
						// null tag string.
						lni = nextIndex;
						// Unknown tags come back with null data and are dropped from the text.
						// Known tags skip the character append only if their callback returns
						// true.
						if (tagData == null || tagData.affection (tagStr))
						{
							continue;
						}
					}
					break;
				case '&':
					SymbolData symbolData;
					// Unknown entities return true with null data, so the '&' falls through and is
					// shown as written.
					if ( CheckSymbol( text, lni, length, out nextIndex, out symbolData ) && symbolData != null )
					{
						lni = nextIndex;
						_label.AppendText( symbolData.replace );
						continue;
					}
					break;
			}
			// Effects are applied per character, just before that character is appended.
			ReloadTextEffects ();
			_label.AppendText (text[lni]);
		}
		
		_label.Refresh ();
	}

	/// <summary>
	/// シンボルかチェック
	/// </summary>
	private bool CheckSymbol( string chars, int currentIndex, int length, out int nextIndex, out SymbolData symbolData )
	{
		nextIndex = currentIndex;

		if ( chars[currentIndex] != '&' )
		{
			symbolData = null;
			return false;
		}
		
		var symbolStr = string.Empty;
		
		var i = currentIndex;
		// Reads at most _maxSymbolLength characters after '&', stopping at a space, tab or ';'.
		// Example: &amp; reads amp, and the loop below then moves i to the ';'.
		for ( ; symbolStr.Length < _maxSymbolLength && ++i < length && chars[i] != ' ' && chars[i] != '\t' && chars[i] != ';' ; )
		{
			symbolStr += chars[i];
		}
		
		if (!_symbolDict.TryGetValue(symbolStr, out symbolData))
		{
			CommonDebug.LogWarning( "不明なTextシンボルを検出 : " + symbolStr );
			symbolData = null;
		}
		
		if (symbolData != null)
		{
			// Only a known entity is consumed through ';'; otherwise the caller ignores nextIndex.
			while ( i < length && chars[i] != ';' )
			{
				++i;
			}
		}
		
		nextIndex = i;
		return true;
	}
	
	/// <summary>
	/// タグかチェック。
	/// </summary>
	/// <param name="chars">チェックする文字列。</param>
	/// <param name="currentIndex">現在のインデックス二つ。</param>
	/// <param name="length">文字列の文字数。</param>
	/// <param name="nextIndex">次の判定を開始するインデックス。</param>
	/// <param name="tagData">タグデータ。</param>
	/// <param name="tagStr">タグの文字列。</param>
	/// <returns>タグか。</returns>
	private bool CheckTag (string chars, int currentIndex, int length, out int nextIndex, out TagData tagData, out string tagStr)
	{
		nextIndex = currentIndex;

		if (chars[currentIndex] != '<')
		{
			tagData = null;
			tagStr = null;
			return false;
		}
		
		tagStr = string.Empty;
		
		var i = currentIndex;
		var isEnd = false;
		var isSingle = false;
		
		// The length check runs before ++i, so reading stops on the last name character once the
		// longest key length is reached. A slash anywhere in the name marks an end tag, and '>'
		// ends a tag that has no attributes.
		for (; tagStr.Length < _maxTagLength && ++i < length && chars[i] != ' ' && chars[i] != '\t' ;)
		{
			if (chars[i] == '>')
			{
				isSingle = true;
				break;
			}
			if (chars[i] == '/')
			{
				isEnd = true;
				continue;
			}
			
			tagStr += chars[i];
		}
		
		if (!_tagDict.TryGetValue(tagStr, out tagData))
		{
			CommonDebug.LogWarning("不明なTextタグを検出 : "+tagStr);
			tagData = null;
		}
		
		// End tags and unknown tags skip to '>' and return a null tag string, which the font
		// callback treats as closing the latest font.
		if (isEnd || tagData == null)
		{
			if (!isSingle)
			{
				while (++i < length && chars[i] != '>')
				{
					// スキップ
				}
			}
			tagStr = null;
		}
		else
		{
			if (!isSingle)
			{
				// The rest of the tag, attributes included, is kept so it can be read as XML.
				// Example: an opening font tag with a color attribute is rebuilt with its brackets
				// for AffectTag_Font.
				for (; ++i < length && chars[i] != '>';)
				{
					tagStr += chars[i];
				}
			}
			tagStr = '<' + tagStr + ">";
		}
		
		nextIndex = i;
		return true;
	}

	/// <summary>
	/// 指定したタグを除去
	/// </summary>
	private void RemoveTag( TagType tagType )
	{
		ITag removeTag = null;
		int length = _affectingTags.Count;
		// Searching from the end removes the most recently opened tag of that type, so nested font
		// tags close innermost first.
		for(int i = length - 1; i >= 0; --i)
		{
			ITag obj = _affectingTags[i];

			if ( obj.tagType ==tagType)
			{
				removeTag = obj;
				break;
			}
		}

		if ( removeTag != null )
		{
			_affectingTags.Remove( removeTag );
		}
	}

	#region AffectTag Callback

	private delegate bool AffectTag( string tagStr );

	private bool AffectTag_LineBreak (string tagStr)
	{
		_label.LineBreak ();
		return true;
	}

	private float GetAppendDelay(Font font)
	{
		return 0.03f;
	}

	private Color GetTextColor( Font font  )
	{
		// With no open font tag, or no color on it, text is drawn dark gray.
		return null == font || null == font.color ? new Color(0.15f,0.15f,0.15f) : font.value_color;
	}

	private void ReloadTextEffects()
	{
		Font nowFont = null;
		int length = _affectingTags.Count;

		// The newest open font tag wins.
		for(int i = length - 1; i >= 0; --i)
		{
			ITag obj = _affectingTags[i];

			if ( obj.tagType == TagType.Font )
			{
				nowFont = obj as Font;
				break;
			}
		}
		
		// A wait duration is added to the delay of the next character only, then cleared.
		_label.delay = GetAppendDelay(nowFont) + _waitDuration;
		_label.color = GetTextColor(nowFont);

		_waitDuration = 0.0f;
	}
	
	private bool AffectTag_Font( string tagStr )
	{
		if ( tagStr != null)
		{
			// The closing tag is appended so that the opening tag alone parses as a complete XML
			// element.
			Font font = TDFileUtility.SerializeXML <Font>( tagStr + "</font>" );
			
			_affectingTags.Add( font );
		}
		else
		{
			RemoveTag( TagType.Font );
		}
		
		return true;
	}

	private bool AffectTag_Wait( string tagStr )
	{
		// A closing wait tag passes null and changes nothing.
		if ( tagStr != null )
		{
			Wait tag = TDFileUtility.SerializeXML <Wait>( tagStr );
			// The value is parsed with the invariant culture, so a dot is the decimal separator.
			// A missing or malformed value throws here.
			_waitDuration = float.Parse(tag.duration, System.Globalization.CultureInfo.InvariantCulture);
		}

		return true;
	}

	#endregion
}
