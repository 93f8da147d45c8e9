/*
 * Alpha fade: an Effect_Fade that reports a different effect type. Its def adds nothing to the
 * fade def.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Effect_Alpha : Effect_Fade
    {
        [XmlIgnore]
        public override EffectType effectType { get { return EffectType.Alpha; } }
    }

    public class Effect_Alpha_Def : Effect_Fade_Def
    {
    }
}
