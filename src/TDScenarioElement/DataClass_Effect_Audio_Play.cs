/*
 * Play control for a sound act, holding delay, duration, a loop flag and a volume fade. Build
 * fills unset values from a play def.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Effect_Audio_Play : IEffect
    {
        [XmlIgnore]
        public EffectType effectType { get { return EffectType.Audio; } }

        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("duration")]
        public string duration;

        /// <summary>
        /// Never taken from defaults, since the def has no loop value.
        /// </summary>
        [XmlAttribute("loop")]
        public string loop;

        [XmlElement("volume")]
        public Effect_Fade volume;


        /// <summary>
        /// Fills only null fields. Volume is merged but never created, and the definition must be
        /// non-null.
        /// </summary>
        public void Build(Effect_Audio_Play_Def definition)
        {
            if (delay == null) { delay = definition.delay; }
            if (duration == null) { duration = definition.duration; }
            if (volume != null && definition.volume != null) { volume.Build(definition.volume); }
        }
    }

    public class Effect_Audio_Play_Def
    {
        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("duration")]
        public string duration;

        [XmlElement("volume")]
        public Effect_Fade_Def volume;
    }

}
