/*
 * Stop control for a sound act, holding a delay and a volume fade. Its Build reads a play def, the
 * type Act_Sound_Def uses for stop defaults.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Effect_Audio_Stop : IEffect
    {
        [XmlIgnore]
        public EffectType effectType { get { return EffectType.Audio; } }

        [XmlAttribute("delay")]
        public string delay;

        [XmlElement("volume")]
        public Effect_Fade volume;

        /// <summary>
        /// Uses only the def's delay and volume; the def's duration is ignored.
        /// </summary>
        public void Build(Effect_Audio_Play_Def definition)
        {
            if (delay == null) { delay = definition.delay; }
            if (volume != null && definition.volume != null) { volume.Build(definition.volume); }
        }
    }

    public class Effect_Audio_Stop_Def
    {
        [XmlAttribute("delay")]
        public string delay;

        [XmlElement("volume")]
        public Effect_Fade_Def volume;
    }
}
