/*
 * Base scenario act for displayed text. XML attributes supply delay, rate, voice, color and
 * visibility as strings, and the XML element content supplies the text itself. Build does nothing
 * here; subclasses override it and actType.
 */
using System.Linq;
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Act_Label : IAct
    {
        [XmlIgnore]
        public virtual ActType actType { get { return ActType.None; } }

        [XmlIgnore]
        public string resouceId { get { return null; } }

        [XmlIgnore]
        public string relativeId { get { return null; } }

        [XmlText]
        public string[] text;

        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("rate")]
        public string rate;

        [XmlAttribute("voice")]
        public string voice;

        [XmlAttribute("color")]
        public string color;

        [XmlElement("alpha")]
        public Effect_Alpha alpha;

        [XmlAttribute("visible")]
        public string visible;

        public override string ToString()
        {
            // Joins the fragments with no separator: ["Hel","lo"] gives "Text:Hello", and a null
            // array gives "Text:".
            return "Text:" + (text != null ? string.Join(string.Empty, text) : null);
        }

        public virtual void Build(Section_Step_Def definition) { }
    }
}
