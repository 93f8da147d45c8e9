/*
 * Maps scenario effect tags such as shake, text, music and se onto XmlSerializer classes whose
 * attributes stay raw strings. Shake, music and SE come in pairs: a Def class holding defaults
 * from the step definition, and an IEffect class whose Build fills each attribute that is still
 * null from those defaults. Position and scale reuse the fade classes and change only the reported
 * effect type. Turning the strings into numbers is left to callers.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace TDScenarioElement {
	/// Position用定義
	//	<position ratio="1.0"/>
	public class Effect_Position_Def : Effect_Fade_Def {
	}

	/// Position用
	//	<position ratio="1.0"/>
	public class Effect_Position : Effect_Fade {
		public Effect_Position() : base () {
		}

		/// <summary>
		/// XmlIgnore keeps this computed value out of the XML, and reporting Position is all that
		/// separates this class from the fade effect it extends.
		/// </summary>
		[XmlIgnore]
		public override EffectType effectType { get { return EffectType.Position; } }
	}


	/// Scale用定義
	//	<scale ratio="1.0"/>
	public class Effect_Scale_Def : Effect_Fade_Def {
	}

	/// Scale用
	//	<scale ratio="1.0"/>
	public class Effect_Scale : Effect_Fade {
		public Effect_Scale() : base () {
		}

		/// <summary>
		/// Same pattern as position: the fade behaviour is inherited and only the reported type
		/// becomes Scale.
		/// </summary>
		[XmlIgnore]
		public override EffectType effectType { get { return EffectType.Scale; } }
	}

	/// Shake用定義
	//  <shake delay="0" duration="1.0" />
	public class Effect_Shake_Def {
		[XmlAttribute( "delay" )]
		public string delay;

		[XmlAttribute( "duration" )]
		public string duration;

		[XmlAttribute( "power" )]
		public string power;
	}

	// Shake用
	//  <shake delay="0" duration="1.0" />
	public class Effect_Shake : IEffect {
		/// <summary>
		/// Fixed per class and excluded from serialization, so XML cannot set it.
		/// </summary>
		[XmlIgnore]
		public EffectType effectType { get { return EffectType.Shake; } }

		[XmlAttribute( "delay" )]
		public string delay;

		[XmlAttribute( "duration" )]
		public string duration;

		[XmlAttribute( "power" )]
		public string power;

		/// <summary>
		/// Only attributes the tag left out (null) take the default, so an attribute written on the
		/// tag wins even when it is empty. Example: shake duration="2" with defaults delay="0"
		/// duration="1.0" ends with delay "0" and duration "2".
		/// </summary>
		public void Build( Effect_Shake_Def def ) {
			if( delay == null ) delay = def.delay;
			if( duration == null ) duration = def.duration;
			if( power == null ) power = def.power;
		}
	}

	// Image用定義
	//  <image number="001" pattern="off" duration="1.0"/>
	public class Effect_Image_Def {
		[XmlAttribute( "number" )]
		public string number;

		[XmlAttribute( "pattern" )]
		public string pattern;

		[XmlAttribute( "duration" )]
		public string duration;
	}


	// Text用
	public class Effect_Text : IEffect {
		[XmlIgnore]
		public EffectType effectType { get { return EffectType.Text; } }

		/// <summary>
		/// XmlText binds the element's character content, while speed, color and alpha come from
		/// attributes; this class has no Def or Build, so no defaults are merged.
		/// </summary>
		[XmlText]
		public string text;

		[XmlAttribute( "speed" )]
		public string speed;

		[XmlAttribute( "color" )]
		public string color;

		[XmlAttribute( "alpha" )]
		public string alpha;
	}


	// 音楽用

	// Music用定義
	//<music number="001"/>
	public class Effect_Music_Def {
		[XmlAttribute( "number" )]
		public string number;
	}

	
	// Music用
	//<music number="001"/>
	public class Effect_Music : IEffect {
		public Effect_Music() {
		}

		[XmlIgnore]
		public EffectType effectType { get { return EffectType.Music; } }

		[XmlAttribute( "number" )]
		public string number;

		public void Build( Effect_Music_Def def ) {
			// Same null-only merge as shake, so a number written on the tag overrides the default.
			if( number == null ) number = def.number;
		}

		/// <summary>
		/// Unlike Build, this copies the default number unconditionally into a new instance; def
		/// must be non-null.
		/// </summary>
		public static Effect_Music FromDef( Effect_Music_Def def ) {
			Effect_Music result = new Effect_Music();
			result.number = def.number;
			return result;
		}
	}


	// 音楽用

	// SE用定義
	//<se number="001"/>
	public class Effect_SE_Def {
		[XmlAttribute( "number" )]
		public string number;
	}
	
	// SE用
	//<se number="001"/>
	public class Effect_SE : IEffect {
		public Effect_SE() {
		}

		[XmlIgnore]
		public EffectType effectType { get { return EffectType.SE; } }

		[XmlAttribute( "number" )]
		public string number;

		public void Build( Effect_SE_Def def ) {
			if( number == null ) number = def.number;
		}

		/// <summary>
		/// Copies the default into a new SE effect, the same way as Effect_Music.FromDef.
		/// </summary>
		public static Effect_SE FromDef( Effect_SE_Def def ) {
			Effect_SE result = new Effect_SE();
			result.number = def.number;
			return result;
		}
	}
}
