/*
 * Holds a display act and merges its blend effects with the step's display defaults. The "*" entry
 * is applied before the entry matching displayId. Because the color and alpha merges only fill
 * nulls, wildcard values take precedence.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Act_Display : IAct
    {
        [XmlIgnore]
        public ActType actType { get { return ActType.Display; } }

        [XmlIgnore]
        public string relativeId { get { return null; } }

        [XmlIgnore]
        public string resouceId { get { return null; } }

        [XmlElement("displayId")]
        public string displayId;

        [XmlElement("blend")]
        public Effect_Blend[] filter;

        /// <summary>
        /// Each loop uses only the first matching entry. With no defaults, or no blend list on
        /// either side, the act is left as read.
        /// </summary>
        public void Build(Section_Step_Def definition)
        {
            if (definition.act_display == null) { return; }

            foreach (var item in definition.act_display)
            {
                if (item.displayId == "*")
                {
                    if (this.filter != null && item.filter != null) { foreach (var subItem in this.filter) { subItem.Build(item.filter); } }
                    break;
                }
            }

            foreach (var item in definition.act_display)
            {
                if (item.displayId == this.displayId)
                {
                    if (this.filter != null && item.filter != null) { foreach (var subItem in this.filter) { subItem.Build(item.filter); } }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Its blend def is read from a "filter" element, while the act reads its effects from "blend"
    /// elements.
    /// </summary>
    public class Act_Display_Def
    {
        [XmlElement("displayId")]
        public string displayId;

        [XmlElement("filter")]
        public Effect_Blend_Def filter;
    }
}
