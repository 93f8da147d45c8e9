/*
 * Narration act that extends the label act with alignment and position. Its Build fills color,
 * rate and delay from the step's narration defaults when XML left them unset.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Act_Narration : Act_Label
    {
        [XmlIgnore]
        public override ActType actType { get { return ActType.Narration; } }

        [XmlAttribute("alignment")]
        public string alignment;

        [XmlElement("position")]
        public Effect_Position[] position;

        public override void Build(Section_Step_Def definition)
        {
            if (definition.act_narration == null) { return; }

            // Uses the first narration entry without any id matching, and an empty array leaves
            // the act unchanged. Only null values are replaced.
            Act_Narration_Def act_def = definition.act_narration != null && definition.act_narration.Length > 0 ? definition.act_narration[0] : null;
            if (act_def != null)
            {
                if (this.color == null) { this.color = act_def.color; }
                if (this.rate == null) { this.rate = act_def.rate; }
                if (this.delay == null) { this.delay = act_def.delay; }
            }
        }
    }

    public class Act_Narration_Def
    {
        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("rate")]
        public string rate;

        [XmlAttribute("color")]
        public string color;
    }
}
