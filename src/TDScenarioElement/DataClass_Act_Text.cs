/*
 * Spoken-line act that extends the label act with a speaker id, a display name and show and hide
 * fades. Build fills unset values from the step's text defaults: first from the entry matching
 * characterId, then from the "*" entry. The speaker's own defaults therefore win, and the wildcard
 * only covers what remains.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Act_Text : Act_Label
    {
        [XmlIgnore]
        public override ActType actType { get { return ActType.Text; } }

        [XmlAttribute("characterId")]
        public string characterId;

        [XmlAttribute("name")]
        public string name;

        [XmlElement("show")]
        public Effect_Fade show;

        [XmlElement("hide")]
        public Effect_Fade hide;

        public override void Build(Section_Step_Def definition)
        {
            if (definition.act_text == null) { return; }

            Act_Text_Def act_def = null;
            foreach (var item in definition.act_text)
            {
                // A null characterId matches an entry with no characterId attribute, since both
                // values are null.
                if (item.characterId == this.characterId)
                {
                    act_def = item;
                    break;
                }
            }
            if (act_def != null)
            {
                if (this.name == null) { this.name = act_def.name; }
                if (this.color == null) { this.color = act_def.color; }
                // The alpha reference is copied, so this act and the def then share one
                // Effect_Alpha instance, and later merges into it affect both.
                if (this.alpha == null) { this.alpha = act_def.alpha; }
                if (this.rate == null) { this.rate = act_def.rate; }
                if (this.delay == null) { this.delay = act_def.delay; }
            }

            // The wildcard supplies color, alpha, rate and delay but never name. A speaker with no
            // entry of its own keeps a null name unless XML set one.
            act_def = null;
            foreach (var item in definition.act_text)
            {
                if (item.characterId == "*")
                {
                    act_def = item;
                    break;
                }
            }
            if (act_def != null)
            {
                if (this.color == null) { this.color = act_def.color; }
                if (this.alpha == null) { this.alpha = act_def.alpha; }
                if (this.rate == null) { this.rate = act_def.rate; }
                if (this.delay == null) { this.delay = act_def.delay; }
            }
        }
    }

    public class Act_Text_Def
    {
        [XmlAttribute("characterId")]
        public string characterId;

        [XmlAttribute("name")]
        public string name;

        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("rate")]
        public string rate;

        [XmlAttribute("color")]
        public string color;

        [XmlElement("alpha")]
        public Effect_Alpha alpha;
    }
}
