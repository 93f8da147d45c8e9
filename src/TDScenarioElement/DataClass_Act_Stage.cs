/*
 * Holds a stage act with shake and blend effects and merges them with the step's stage defaults.
 * Build applies the "*" entry first and then the first entry whose stageId matches. Each shake and
 * blend element is merged with the entry's single def of that kind.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Act_Stage : IAct
    {
        [XmlIgnore]
        public ActType actType { get { return ActType.Stage; } }

        [XmlIgnore]
        public string resouceId { get { return null; } }

        [XmlIgnore]
        public string relativeId { get { return null; } }

        [XmlAttribute("stageId")]
        public string stageId;

        [XmlElement("shake")]
        public Effect_Shake[] shake;

        [XmlElement("blend")]
        public Effect_Blend[] blend;

        public void Build(Section_Step_Def definition)
        {
            // Returns unchanged when the step has no stage defaults. An effect list is merged only
            // when both the act and the entry have it.
            if (definition.act_stage == null) { return; }

            Act_Stage_Def act_def = null;
            foreach (var item in definition.act_stage)
            {
                if (item.stageId == "*")
                {
                    act_def = item;
                    break;
                }
            }
            if (act_def != null)
            {
                if (this.shake != null && act_def.shake != null) { foreach (var item in this.shake) { item.Build(act_def.shake); } }
                if (this.blend != null && act_def.blend != null) { foreach (var item in this.blend) { item.Build(act_def.blend); } }
            }

            // Blend merges only fill null values, so the specific entry does not replace a blend
            // value that came from the wildcard.
            act_def = null;
            foreach (var item in definition.act_stage)
            {
                if (item.stageId == this.stageId)
                {
                    act_def = item;
                    break;
                }
            }
            if (act_def != null)
            {
                if (this.shake != null && act_def.shake != null) { foreach (var item in this.shake) { item.Build(act_def.shake); } }
                if (this.blend != null && act_def.blend != null) { foreach (var item in this.blend) { item.Build(act_def.blend); } }
            }
        }
    }

    /// <summary>
    /// Defaults for one stageId, or for all stages when the id is "*".
    /// </summary>
    public class Act_Stage_Def
    {
        [XmlAttribute("stageId")]
        public string stageId;

        [XmlElement("shake")]
        public Effect_Shake_Def shake;

        [XmlElement("blend")]
        public Effect_Blend_Def blend;
    }
}
