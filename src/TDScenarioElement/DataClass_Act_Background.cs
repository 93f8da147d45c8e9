/*
 * Holds a background act read from XML and fills its unset values from the step's background
 * defaults. Build first merges the entry whose backgroundId equals the act's own, then the "*"
 * entry. Color and alpha merges only fill nulls, so values from the specific entry survive the
 * wildcard pass. The image comes only from the specific entry, while color and alpha are merged
 * from both entries.
 */
using System.Xml.Serialization;
using TDScenarioElement;
namespace TDScenarioElement
{
    public class Act_Background : IAct
    {
        [XmlIgnore]
        public ActType actType { get { return ActType.Bg; } }

        [XmlIgnore]
        public string relativeId { get { return null; } }

        [XmlAttribute("backgroundId")]
        public string backgroundId;

        [XmlElement("image")]
        public Effect_Image image;

        [XmlElement("color")]
        public Effect_Color[] color;

        [XmlElement("alpha")]
        public Effect_Alpha[] alpha;

        /// <summary>
        /// Returns at once when the step has no background defaults, which can leave image null.
        /// Otherwise image is non-null on return.
        /// </summary>
        public void Build(Section_Step_Def definition)
        {
            if (definition.act_bg == null) { return; }

            Act_Bg_Def act_def = null;
            foreach (var item in definition.act_bg)
            {
                if (item.backgroundId == this.backgroundId)
                {
                    act_def = item;
                    break;
                }
            }
            if (act_def != null)
            {
                if (act_def.image != null)
                {
                    // An existing image only gets its null number, pattern and duration filled. A
                    // missing image is created from the def, which copies number and duration.
                    if (this.image != null)
                    { this.image.Build(act_def.image); }
                    else
                    { this.image = Effect_Image.FromDef(act_def.image); }
                }
                if (this.color != null && act_def.color != null)
                {
                    foreach (var item in this.color) { item.Build(act_def.color); }
                }
                if (this.alpha != null && act_def.alpha != null)
                {
                    foreach (var item in this.alpha) { item.Build(act_def.alpha); }
                }
            }

            // This is the wildcard pass. If the act's own backgroundId is "*", the same entry is
            // merged twice, which changes nothing because these merges only fill nulls.
            act_def = null;
            foreach (var item in definition.act_bg)
            {
                if (item.backgroundId == "*")
                {
                    act_def = item;
                    break;
                }
            }
            if (act_def != null)
            {
                if (this.color != null && act_def.color != null) { foreach (var item in this.color) { item.Build(act_def.color); } }
                if (this.alpha != null && act_def.alpha != null) { foreach (var item in this.alpha) { item.Build(act_def.alpha); } }
            }

            // Guarantees a non-null image, with all fields null, when no entry supplied one.
            if (this.image == null) { this.image = new Effect_Image(); }
        }

    }

    /// <summary>
    /// Defaults for one backgroundId, or for every background when the id is "*". Each effect def
    /// is applied to every effect of that kind in the act.
    /// </summary>
    public class Act_Bg_Def
    {
        [XmlAttribute("backgroundId")]
        public string backgroundId;

        [XmlElement("image")]
        public Effect_Image_Def image;

        [XmlElement("color")]
        public Effect_Color_Def color;

        [XmlElement("alpha")]
        public Effect_Alpha_Def alpha;
    }
}
