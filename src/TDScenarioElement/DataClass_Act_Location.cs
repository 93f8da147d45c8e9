/*
 * Holds a location act with a name and a visibility flag taken from XML attributes. Build does
 * nothing and the defaults class has no members, so no step defaults apply.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Act_Location : IAct
    {
        [XmlIgnore]
        public ActType actType { get { return ActType.Location; } }

        [XmlIgnore]
        public string relativeId { get { return null; } }

        [XmlIgnore]
        public string resouceId { get { return null; } }

        [XmlAttribute("name")]
        public string name;

        [XmlAttribute("visible")]
        public string visible;

        public void Build(Section_Step_Def definition)
        {
        }
    }

    public class Act_Location_Def
    {
    }
}
