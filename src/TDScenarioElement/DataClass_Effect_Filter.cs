/*
 * Blend effect made of a color fade and an alpha fade. Build merges each part with the matching
 * part of a blend def.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Effect_Blend : IEffect
    {
        [XmlIgnore]
        public EffectType effectType { get { return EffectType.Filter; } }

        [XmlElement("color")]
        public Effect_Color color;

        [XmlElement("alpha")]
        public Effect_Alpha alpha;

        /// <summary>
        /// Parts missing on either side are skipped. The def's own delay, duration and method,
        /// inherited from Effect_Fade_Def, are not used.
        /// </summary>
        public void Build(Effect_Blend_Def def)
        {
            if (this.color != null && def.color != null) { this.color.Build(def.color); }
            if (this.alpha != null && def.alpha != null) { this.alpha.Build(def.alpha); }
        }
    }

    public class Effect_Blend_Def : Effect_Fade_Def
    {
        [XmlElement("color")]
        public Effect_Color_Def color;

        [XmlElement("alpha")]
        public Effect_Alpha_Def alpha;
    }
}
