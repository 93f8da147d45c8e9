/*
 * Feeds an act's text into a TDScenarioLabel one character at a time, interpreting <br>, <font
 * ...> and <wait .../> tags and the &amp;, &lt; and &gt; entities. Initialization builds the tag
 * and entity tables and their longest key lengths, then finishes only once the label's reserve
 * labels exist and it is no longer busy. Tags go to handlers that break the line, push or pop font
 * state, or store a one-shot wait, and each visible character takes its delay and colour from the
 * innermost font.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TDScenarioElement;
using TDScenarioElement.Text;

public class TDScenarioActor_LabelBasis<T> : TDScenarioActor_Basis<T> where T : TDScenarioElement.Act_Label {
	/// <summary>
	/// tagStr is the full tag text for an opening tag and null for an end tag; a true return makes
	/// BuildText skip the tag without appending anything.
	/// </summary>
	private delegate bool AffectTag(string tagStr);

	private enum Symbol {
		None,
		Amp,
		Lt,
		Gt,
	}

	private class TagAttribute {
		public string name {
			get; private set;
		}
		
		public string vallue {
			get; private set;
		}
	}

	private class TagData {
		public TagData(TagType tag, AffectTag affection) {
			this.tag = tag;
			this.affection = affection;
		}

		public TagType tag {
			get; private set;
		}
		
		public AffectTag affection {
			get; private set;
		}
	}

	private class SymbolData {
		public SymbolData(Symbol symbol, char replace) {
			this.symbol = symbol;
			this.replace = replace;
		}

		public Symbol symbol {
			get; private set;
		}
		
		public char replace {
			get; private set;
		}
	}

	/// <summary>
	/// Stack of open font tags; the last entry is the innermost one and is the one
	/// ReloadTextEffects applies.
	/// </summary>
	private List<ITag>                       _affectingTags;
	[SerializeField]
	private TDScenarioLabel                  _textLabel;
	private Dictionary<string, TagData>      _tagDict;
	private Dictionary<string, SymbolData>   _symbolDict;

	/// <summary>
	/// Longest table key (4 for tags, 3 for entities), which caps how many name characters CheckTag
	/// and CheckSymbol collect.
	/// </summary>
	private int  _maxTagLength;
	private int  _maxSymbolLength;
	
	/// <summary>
	/// Extra delay from the last &lt;wait&gt; tag; it is added to the next appended character only
	/// and then cleared.
	/// </summary>
	private float         _waitDuration;

	protected TDScenarioLabel textLabel {
		get {
			return this._textLabel;
		}
	}

	public override float actorWidth {
		get { 
			return this._textLabel.width;
		}
	}

	public override float actorHeight {
		get {
			return this._textLabel.height;
		}
	}

	protected override void OnInitializeScenario() {
		this.transform.localScale = Vector3.one;

		this._tagDict = new Dictionary<string, TagData>
		{
			{ "br",   new TagData(TagType.LineBreak, AffectTag_LineBreak) },
			{ "font", new TagData(TagType.Font,      AffectTag_Font) },
			{ "wait", new TagData(TagType.Wait,      AffectTag_Wait) },
		};

		this._symbolDict = new Dictionary<string, SymbolData>
		{
			{ "amp", new SymbolData(Symbol.Amp, '&') },
			{ "lt",  new SymbolData(Symbol.Lt,  '<') },
			{ "gt",  new SymbolData(Symbol.Gt,  '>') },
		};

		this._affectingTags = new List<ITag>();

		this._maxTagLength = 0;
		foreach (var tag in this._tagDict) {
			if (tag.Key.Length > this._maxTagLength) {
				this._maxTagLength = tag.Key.Length;
			}
		}

		this._maxSymbolLength = 0;
		foreach (var symbol in this._symbolDict) {
			if (symbol.Key.Length > this._maxSymbolLength) {
				this._maxSymbolLength = symbol.Key.Length;
			}
		}

		this.isAutoStepNextAct = false;
		this.isAutoFinishBlankAct = true;

		this.gameObject.SetActive(true);

		this.steppingMode = SteppingMode.Act;
		TDSystemSetting.instance.StartCoroutine(this.CoWaitInitialize());
	}

	private IEnumerator CoWaitInitialize() {
		// The label's busy flag is polled once per frame after its reserve labels are created.
		yield return TDSystemSetting.instance.StartCoroutine(this._textLabel.CoStartCreateReserveLabels());
		while (this._textLabel.isBusy) {
			yield return 0;
		}
		
		this.FinishScenarioInitialize();
	}

	protected override void OnPlayScenario(PlayData playData) {
		this.gameObject.SetActive(true);
		this._textLabel.isWaitDelay = true;
		if (playData.act.text != null) {
			this.BuildText(playData.act);
		} else {
			this._textLabel.ClearText();
		}
		this._textLabel.StartShowLabels();
	}

	protected override void OnStepScenario(PlayData playData) {
		this.StopCoroutine("CoPlayScenario");
		this._textLabel.isWaitDelay = ((this.actorState & ActorState.Stepping) == 0);
	}

	private void BuildText(TDScenarioElement.Act_Label act_label) {
		this._textLabel.ClearText();

		// Only the first text entry is used, and newlines, carriage returns and tabs are stripped
		// so line breaks come only from <br>.
		var chars = act_label.text[0].Replace("\n", string.Empty);
		chars = chars.Replace("\r", string.Empty);
		chars = chars.Replace("\t", string.Empty);

		int length = chars.Length;

		for (int i = 0; i < length; i++) {
			char c = chars[i];
			if (c == '<') {
				TagData tag;
				string tagStr;
				// CheckTag leaves i on the tag's closing '>' so the loop increment moves past it;
				// unknown tags come back with tag null and are dropped.
				if (this.CheckTag(chars, i, length, out i, out tag, out tagStr)) {
					if (tag == null || tag.affection(tagStr)) {
						continue;
					}
				}
			}
			else if (c == '&') {
				SymbolData symbol;
				if (this.CheckSymbol(chars, i, length, out i, out symbol)) {
					if (symbol != null) {
						this._textLabel.AppendText(symbol.replace);
					}
					continue;
				}
			}

			// Recomputed before every visible character so each one picks up the current innermost
			// font and any pending wait.
			this.ReloadTextEffects(act_label);
			this._textLabel.AppendText(chars[i]);
		}
		
		this._textLabel.Refresh();
	}
	
	private bool CheckSymbol(string chars, int currentIndex, int length, out int nextIndex, out SymbolData symbolData) {
		nextIndex = currentIndex;
		
		if (chars[currentIndex] != '&') {
			symbolData = null;
			return false;
		}
		
		string symbolStr = string.Empty;
		int nameStrIndex = currentIndex;
		
		// Collects the entity name after '&' up to a space, tab or ';', or until _maxSymbolLength
		// characters: "&lt;" stops on ';' with "lt". An unknown name appends nothing, and the
		// characters scanned for it are skipped.
		while (symbolStr.Length < this._maxSymbolLength && ++nameStrIndex < length) {
			if (chars[nameStrIndex] == ' ' || chars[nameStrIndex] == '\t' || chars[nameStrIndex] == ';') {
				break;
			}
			
			symbolStr += chars[nameStrIndex];
		}
		
		if (! this._symbolDict.TryGetValue(symbolStr, out symbolData)) {
			CommonDebug.LogWarning("不明なTextシンボルを検出 : " + symbolStr);
			symbolData = null;
		}
		
		if (symbolData != null) {
			// Moves on to the ';' so that the loop's increment passes it; for example "&amp;x"
			// leaves nextIndex on ';'.
			while (nameStrIndex < length && chars[nameStrIndex] != ';') {
				nameStrIndex++;
			}
		}

		{
			nextIndex = nameStrIndex;
		}
		
		return true;
	}

	private bool CheckTag(string chars, int currentIndex, int length, out int nextIndex, out TagData tagData, out string tagStr) {
		nextIndex = currentIndex;
		
		if (chars[currentIndex] != '<') {
			tagData = null;
			tagStr = null;
			return false;
		}
		
		tagStr = string.Empty;
		int tagStrIndex = currentIndex;
		
		bool isEndTag = false;
		bool isOpenTag = false;
		// Collects up to _maxTagLength name characters after '<', skipping '/' (which only marks
		// an end tag) and stopping at a space, tab or '>'. "<font color=...>" yields "font" with
		// the index on 't', while "<br>" yields "br" with the index on '>' and isOpenTag set.
		while (tagStr.Length < this._maxTagLength && ++tagStrIndex < length) {
			if (chars[tagStrIndex] == ' ' || chars[tagStrIndex] == '\t') {
				break;
			}
			else if (chars[tagStrIndex] == '>') {
				isOpenTag = true;

				break;
			}
			else if (chars[tagStrIndex] == '/') {
				isEndTag = true;
			}
			else {
				tagStr += chars[tagStrIndex];
			}
		}
		
		if (! this._tagDict.TryGetValue(tagStr, out tagData)) {
			CommonDebug.LogWarning("不明なTextタグを検出 : " + tagStr);
			tagData = null;
		}
		
		// End tags and unknown tags skip ahead to '>' and return a null tagStr, so "</font>"
		// reaches AffectTag_Font as null and pops the innermost font.
		if (isEndTag || tagData == null) {
			if (! isOpenTag) {
				while (tagStrIndex < length) {
					if (chars[tagStrIndex] == '>') {
						break;
					}
					
					tagStrIndex++;
				}
			}
			
			tagStr = null;
		}
		else {
			// A known opening tag gets its remaining text appended up to '>', so the full tag
			// string is rebuilt and "<wait .../>" keeps its self-closing slash.
			if (! isOpenTag) {
				while (++tagStrIndex < length) {
					if (chars[tagStrIndex] == '>') {
						break;
					}
					
					tagStr += chars[tagStrIndex];
				}
			}
			
			tagStr = "<" + tagStr + ">";
		}

		nextIndex = tagStrIndex;
		
		return true;
	}
	
	private void RemoveTag(TagType tagType) {
		ITag removeTag = null;
		// Removes only the most recently added tag of this type, so nested fonts close innermost
		// first; nothing happens if none is open.
		for (int i = this._affectingTags.Count - 1; i >= 0; i--) {
			var tag = this._affectingTags[i];
			if (tag.tagType == tagType) {
				removeTag = tag;
				break;
			}
		}
		
		if (removeTag != null) {
			this._affectingTags.Remove(removeTag);
		}
	}

	private bool AffectTag_LineBreak(string tagStr) {
		this._textLabel.LineBreak();
		
		return true;
	}
	
	private float GetAppendDelay(Act_Label act, TDScenarioElement.Text.Font font) {
		if ((this.actorState & ActorState.Stepping) != 0) {
			return 0.0f;
		}
		
		if (font != null && font.rate != null) {
			return this.scenarioParam.GetSpeakingRate(font.rate);
		} else {
			return this.scenarioParam.GetSpeakingRate(act.rate);
		}
	}
	
	private Color GetTextColor(Act_Label act, TDScenarioElement.Text.Font font) {
		if (font != null && font.color != null) {
			return font.value_color;
		} else {
			return this.scenarioParam.GetValue(act.color, Color.white);
		}
	}

	private void ReloadTextEffects(Act_Label act) {
		TDScenarioElement.Text.Font font = null;
		for (int i = this._affectingTags.Count - 1; i >= 0; i--) {
			var tag = this._affectingTags[i];
			if (tag.tagType == TagType.Font) {
				font = tag as TDScenarioElement.Text.Font;
				break;
			}
		}
		
		// If the pending wait resolved to 1.0 and the speaking rate to 0.05, the next character
		// gets a delay of 1.05 and later ones 0.05.
		this._textLabel.delay = this.GetAppendDelay(act, font) + this._waitDuration;
		this._textLabel.color = this.GetTextColor(act, font);

		this._waitDuration = 0.0f;
	}

	private bool AffectTag_Font(string tagStr) {
		if (tagStr != null) {
			// The opening tag alone is not well-formed XML, so "</font>" is appended before it is
			// deserialized into a font entry.
			var font = TDFileUtility.SerializeXML<TDScenarioElement.Text.Font>(tagStr + "</font>");
			this._affectingTags.Add(font as ITag);
		} else {
			this.RemoveTag(TagType.Font);
		}

		return true;
	}

	private bool AffectTag_Wait(string tagStr) {
		if (tagStr != null) {
			// Deserialized without adding a closing tag, so the tag text must be self-closing; an
			// end tag (null) changes nothing.
			var wait = TDFileUtility.SerializeXML<TDScenarioElement.Text.Wait>(tagStr);
			this._waitDuration = this.scenarioParam.GetTime(wait.duration);
		}

		return true;
	}
}
