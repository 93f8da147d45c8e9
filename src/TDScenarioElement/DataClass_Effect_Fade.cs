/*
 * Base timed transition from one value to another, with every value kept as a string from XML
 * attributes. Build fills unset timing values from a def. The alpha and color effects inherit both
 * the fields and Build.
 */
using System.Linq;
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Effect_Fade : IEffect
    {
        [XmlIgnore]
        public virtual EffectType effectType { get { return EffectType.Fade; } }

        [XmlAttribute("delay")]
        public string delay;

        [XmlAttribute("duration")]
        public string duration;

        [XmlAttribute("from")]
        public string from;

        [XmlAttribute("to")]
        public string to;

        [XmlAttribute("method")]
        public string method;

        /// <summary>
        /// Fills duration, delay and method only when null, so values from XML or from earlier
        /// merges are kept. From and to are never defaulted. A null def throws, so callers check
        /// for null first.
        /// </summary>
        public virtual void Build(Effect_Fade_Def def_effect)
        {
            Effect_Fade_Def definition = def_effect;
            if (this.duration == null) { this.duration = definition.duration; }
            if (this.delay == null) { this.delay = definition.delay; }

            if (this.method == null) { this.method = definition.method; }
        }
    }

    public class Effect_Fade_Def
    {
        [XmlAttribute("delay")]
        public string delay;
        [XmlAttribute("duration")]
        public string duration;
        [XmlAttribute("method")]
        public string method;
    }
}
