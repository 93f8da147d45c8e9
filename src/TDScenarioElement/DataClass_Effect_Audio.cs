/*
 * Audio effect with delay, duration and a volume fade. Build fills its unset values from an audio
 * def.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Effect_Audio : IEffect
    {
        [XmlIgnore]
        public EffectType effectType { get { return EffectType.Audio; } }

        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("duration")]
        public string duration;


        /// <summary>
        /// Delay and duration are replaced only when null. Volume is merged only when both sides
        /// have one, and a missing volume is never created. The definition must be non-null.
        /// </summary>
        public void Build(Effect_Audio_Def definition)
        {
            if (delay == null) { delay = definition.delay; }
            if (duration == null) { duration = definition.duration; }
            if (volume != null && definition.volume != null) { volume.Build(definition.volume); }
        }

        [XmlElement("volume")]
        public Effect_Fade volume;
    }

    public class Effect_Audio_Def
    {
        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("duration")]
        public string duration;

        [XmlElement("volume")]
        public Effect_Fade_Def volume;
    }
}
