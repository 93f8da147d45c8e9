/*
 * One-shot sound control whose delay, duration, count and volume are all plain strings. Build
 * copies each value from the def when the act left it null.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Effect_Audio_Shot : IEffect
    {
        [XmlIgnore]
        public EffectType effectType { get { return EffectType.Audio; } }

        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("duration")]
        public string duration;

        [XmlAttribute("count")]
        public string count;

        /// <summary>
        /// Unlike the other audio controls, volume here is a string attribute, so Build copies it
        /// outright instead of merging it as a fade.
        /// </summary>
        [XmlAttribute("volume")]
        public string volume;

        public void Build(Effect_Audio_Shot_Def definition)
        {
            if (delay == null) { delay = definition.delay; }
            if (duration == null) { duration = definition.duration; }
            if (volume == null) { volume = definition.volume; }
            if (count == null) { count = definition.count; }
        }
    }

    public class Effect_Audio_Shot_Def
    {
        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("duration")]
        public string duration;

        [XmlAttribute("count")]
        public string count;

        [XmlAttribute("volume")]
        public string volume;
    }
}
