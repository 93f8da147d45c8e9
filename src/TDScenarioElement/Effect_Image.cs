/*
 * Image selection effect with number, pattern and duration. It is either created from an image def
 * or has its gaps filled by one.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Effect_Image : IEffect
    {
        [XmlIgnore]
        public EffectType effectType { get { return EffectType.Image; } }

        [XmlAttribute("number")]
        public string number;

        [XmlAttribute("pattern")]
        public string pattern;

        [XmlAttribute("duration")]
        public string duration;

        /// <summary>
        /// Copies number and duration from the def and leaves pattern null. A null def gives an
        /// image with all fields null.
        /// </summary>
        public static Effect_Image FromDef(Effect_Image_Def def)
        {
            Effect_Image t = new Effect_Image();
            if (def != null)
            {
                t.number = def.number;
                t.duration = def.duration;
            }
            else
            {
                t.number = null;
                t.pattern = null;
                t.duration = null;
            }
            return t;
        }

        /// <summary>
        /// Fills each null field from the def, including pattern. The def must be non-null.
        /// </summary>
        public void Build(Effect_Image_Def def)
        {
            if (number == null) { number = def.number; }
            if (pattern == null) { pattern = def.pattern; }
            if (duration == null) { duration = def.duration; }
        }
    }
}
