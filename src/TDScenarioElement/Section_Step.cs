/*
 * Holds one step of a scenario: timing attributes, UI visibility flags and arrays of act elements,
 * each array filled by XmlSerializer from repeated child tags. Build has to run before any lookup.
 * It fills null timing attributes from the step defaults, builds every act against those defaults,
 * flattens the acts into one array and indexes each non-empty array by its runtime type. GetActs
 * and GetAct then search that index by type, with optional relativeId matching.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TDScenarioElement {
	/// <summary>
	/// タグ情報定義
	/// </summary>
	public class Section_Step {
		[XmlAttribute( "delay" )]
		public string delay;

		[XmlAttribute( "duration" )]
		public string duration;

		[XmlAttribute( "progress" )]
		public string progress;

		/// ----------------------
		// UI表示フラグ.

		/// 一括で表示/非表示にする。最優先.
		[XmlAttribute( "visible-ui-all" )]
		public string visible_ui_all;

		/// Location非表示.
		[XmlAttribute( "visible-ui-location" )]
		public string visible_ui_location;

		/// 名前欄非表示.
		[XmlAttribute( "visible-ui-name" )]
		public string visible_ui_name;

		/// テキスト欄非表示.
		[XmlAttribute( "visible-ui-text" )]
		public string visible_ui_text;

		/// スキップボタン非表示.
		[XmlAttribute( "visible-ui-skip" )]
		public string visible_ui_skip;

		/// ↓・▲キャンセル ボタン非表示.
		[XmlAttribute( "visible-ui-arrow" )]
		public string visible_ui_arrow;
		///---------------------.

		[XmlElement( "location" )]
		public Act_Location[] act_location;

		[XmlElement( "display" )]
		public Act_Display[] act_display;

		[XmlElement( "stage" )]
		public Act_Stage[] act_stage;

		// 演出用背景
		[XmlElement( "background" )]
		public Act_Background[] act_bg;

		[XmlElement( "character" )]
		public Act_Character[] act_character;

		[XmlElement( "text" )]
		public Act_Text[] act_text;

		[XmlElement( "narration" )]
		public Act_Narration[] act_narration;

		[XmlElement( "sound" )]
		public Act_Sound[] act_sound;

		///----------------------
		[XmlIgnore]
		private Dictionary<Type, IEnumerable<IAct>> _actDict;

		[XmlIgnore]
		private IAct[] _actArray;

		[XmlIgnore]
		public IAct[] acts { get{ return _actArray; } }

		public void Build( TDScenarioDefinition definition ) {

			// The ActType keys only group the typed arrays for the loop below and are not kept
			// after Build.
			Dictionary<ActType, IAct[]> actListDict = new Dictionary<ActType, IAct[]>() {
				{ ActType.Display, act_display },
				{ ActType.Stage, act_stage },
				{ ActType.Bg, act_bg },
				{ ActType.Char, act_character },
				{ ActType.Sound, act_sound },
				{ ActType.Text, act_text },
				{ ActType.Narration, act_narration },
				{ ActType.Location, act_location },
			};

			_actDict = new Dictionary<Type, IEnumerable<IAct>>();

			// Step timing falls back to definition.step, so definition and definition.step have to
			// be non-null whenever an attribute is missing or any act exists.
			if( duration == null ) duration = definition.step.duration;
			if( delay == null ) delay = definition.step.delay;
			if( progress == null ) progress = definition.step.progress;

			List<IAct> list = new List<IAct>();

			foreach( KeyValuePair<ActType, IAct[]> pair in actListDict ) {
				if( pair.Value != null && pair.Value.Length > 0 ) {
					// The key is the runtime type of the first element, so GetActs<T> finds an
					// array only when T is exactly that class. Null or empty arrays get no key and
					// add nothing to acts.
					_actDict[ pair.Value[ 0 ].GetType() ] = pair.Value;
					foreach( IAct act in pair.Value ) {
						// Each act merges its own defaults from the step definition before it is
						// collected.
						act.Build( definition.step );
						list.Add( act );
					}
				}
			}

			_actArray = list.ToArray();
		}

		/// <summary>
		/// "*" on either side matches anything, and equal strings match. A leading '!' on one side
		/// matches when the rest equals the other side, so ("!a", "a") is true and ("!a", "b") is
		/// false. A null or empty value that reaches the '!' checks throws when it is indexed.
		/// </summary>
		private bool CompareString( string a, string b ) {
			// 引数２個
			if( a == "*" || b == "*" ) return true;
			if( a == b ) return true;

			// 反転
			if( a[ 0 ] == '!' && a.Remove( 0, 1 ) == b ) return true;
			if( b[ 0 ] == '!' && b.Remove( 0, 1 ) == a ) return true;

			return false;
		}

		/// <summary>
		/// Returns null rather than an empty array when no array was indexed for T. With a
		/// relativeId the acts are filtered through CompareString, so "*" returns them all. This
		/// needs Build first, because _actDict is only created there.
		/// </summary>
		public T[] GetActs<T>( string relativeId = null ) where T:class, IAct {
			IEnumerable<IAct> outAll;
			if( _actDict.TryGetValue( typeof(T), out outAll ) ) {
				var listT = new List<T>();

				if( relativeId != null ) {
					foreach( IAct act in outAll ) {
						if( CompareString( act.relativeId, relativeId ) ) listT.Add( act as T );
					}
				} else {
					foreach( IAct act in outAll ) listT.Add( act as T );
				}

				return listT.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Unlike GetActs, this uses plain equality, so "*" is not a wildcard; it returns the first
		/// act whose relativeId is equal, or null.
		/// </summary>
		public T GetAct<T>( string relativeId ) where T:class, IAct {
			IEnumerable<T> allActs = GetActs<T>();
			if( allActs != null ) {
				T outAct = null;
				foreach( T act in allActs ) {
					if( act.relativeId == relativeId ) {
						outAct = act;
						break;
					}
				}
				return outAct;
			}
			return null;
		}

		/// <summary>
		/// Zero before Build, because _actArray is only set there.
		/// </summary>
		public int actsCount { get { return _actArray != null ? _actArray.Length : 0; } }
	}


	//C# XMLInterface
	public class Section_Step_Def {
		/// <summary>
		/// Default timing and per-kind act defaults for steps; Section_Step.Build reads the timing
		/// from it and passes it to each act's Build.
		/// </summary>
		[XmlAttribute( "delay" )]
		public string delay;

		[XmlAttribute( "duration" )]
		public string duration;

		[XmlAttribute( "progress" )]
		public string progress;

		[XmlElement( "display" )]
		public Act_Display_Def[] act_display;

		[XmlElement( "stage" )]
		public Act_Stage_Def[] act_stage;

		// 演出用背景
		[XmlElement( "background" )]
		public Act_Bg_Def[] act_bg;

		[XmlElement( "character" )]
		public Act_Character_Def[] act_character;

		[XmlElement( "text" )]
		public Act_Text_Def[] act_text;

		[XmlElement( "narration" )]
		public Act_Narration_Def[] act_narration;

		[XmlElement( "sound" )]
		public Act_Sound_Def[] act_sound;
	}
}
