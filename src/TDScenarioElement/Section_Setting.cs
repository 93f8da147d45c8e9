/*
 * Describes the setting block of a scenario as nested XmlSerializer classes. It holds parameters
 * (time scale, stage size, volume range), named color and speaking-rate tables, and image and
 * sound file extensions. Every value is kept as the raw attribute string, and an element missing
 * from the XML leaves its field null.
 */
using System.Xml;
using System.Xml.Serialization;

namespace TDScenarioElement {
	/// <summary>
	/// タグ情報定義
	/// </summary>
	public class Section_Setting {
		/// <summary>
		/// The element name is spelled paramaters; it has to match the XML tag exactly, so renaming
		/// the string stops this section from loading.
		/// </summary>
		[XmlElement( "paramaters" )]
		public Paramaters paramaters;

		[XmlElement( "colors" )]
		public Defines colors;
	
		[XmlElement( "speaking-rates" )]
		public Defines speaking_rates;
	
		[XmlElement( "resources" )]
		public Resources resources;
	
		public class Paramaters {
			[XmlElement( "time" )]
			public Time time;
	
			[XmlElement( "stage" )]
			public Stage stage;
	
			[XmlElement( "volume" )]
			public Volume volume;
	
			public class Time {
				[XmlAttribute( "scale" )]
				public string scale;
			}
	
			public class Stage {
				[XmlAttribute( "width" )]
				public string width;
	
				[XmlAttribute( "height" )]
				public string height;
			}
	
			public class Volume {
				[XmlAttribute( "range" )]
				public string range;
			}
		}
	
		public class Resources {
			[XmlAttribute( "type" )]
			public string type;
	
			[XmlElement( "image" )]
			public Image image;
	
			[XmlElement( "sound" )]
			public Sound sound;
	
			public class Image {
				[XmlAttribute( "extension" )]
				public string extension;
			}
	
			public class Sound {
				[XmlAttribute( "extension" )]
				public string extension;
			}
		}
		
		public class Defines {
			/// <summary>
			/// XmlElement on an array collects each repeated define element directly under colors
			/// or speaking-rates, with no wrapper element around them.
			/// </summary>
			[XmlElement( "define" )]
			public Define[] define;
		
			//C# XMLInterface			
			public class Define {
				[XmlAttribute( "name" )]
				public string name;
				[XmlAttribute( "value" )]
				public string value;
			}
		}
	}
}
