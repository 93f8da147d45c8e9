/*
 * Inline font tag inside scenario text, carrying color, size, rate and delay as raw strings, with
 * value_color turning the hex color into a Unity Color.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace TDScenarioElement.Text{

	[XmlRoot("font")]
	public class Font: ITag{
		[XmlAttribute("color")]
		public string color;
		
		[XmlAttribute("size")]
		public string size;
		
		[XmlAttribute("rate")]
		public string rate;

		[XmlAttribute("delay")]
		public string delay;

		//C#処理
		#region C# Interface
		public TagType tagType { get { return TagType.Font; } }
		#endregion
		#region //C#用メソッド
		public Color value_color{
			get{
				if (color == null) return Color.white;
				// Removes every '#' and then parses hex, so "#FF8000" gives (1, ≈0.502, 0).
				// Non-hex text throws FormatException, and a missing color gives white.
				int col = int.Parse(color.Replace("#", string.Empty), System.Globalization.NumberStyles.HexNumber);
				return new Color(((col & 0xFF0000) >> 16) / 255f, ((col & 0x00FF00) >> 8) / 255f, (col & 0x0000FF) / 255f);
			}
		}
		#endregion
	}
}
