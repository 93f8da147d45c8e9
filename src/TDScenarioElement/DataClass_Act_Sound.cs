/*
 * Holds a sound act carrying music or a sound effect, plus play, stop and shot controls, and
 * merges it with the step's sound defaults. Build first applies every "*" entry, then the first
 * entry whose soundId matches. The control merges only fill nulls, so for the controls earlier
 * entries win. Only the specific pass can create a missing music or se from its def.
 */
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Act_Sound : IAct
    {
        [XmlIgnore]
        public ActType actType { get { return ActType.Sound; } }

        /// <summary>
        /// Builds an id from the sound kind and number. Music number "12" gives "snd_music_12";
        /// with no music, the se number is used instead, as in "snd_se_12".
        /// </summary>
        [XmlIgnore]
        public string relativeId { get { return "snd_" + (music != null ? ("music_" + music.number) : ("se_" + se.number)); } }

        [XmlIgnore]
        public string soundNo { get { return music != null ? music.number : se.number; } }

        [XmlAttribute("soundId")]
        public string soundId;

        [XmlElement("music")]
        public Effect_Music music;

        [XmlElement("se")]
        public Effect_SE se;

        [XmlElement("shot")]
        public Effect_Audio_Shot shot;

        [XmlElement("play")]
        public Effect_Audio_Play play;

        [XmlElement("stop")]
        public Effect_Audio_Stop stop;

        [XmlElement("volume")]
        public Effect_Fade volume;

        public void Build(Section_Step_Def definition)
        {
            if (definition.act_sound == null) { return; }

            // There is no break here, so every wildcard entry is applied in order. When both the
            // entry and the act have music and se, the controls are merged twice, and the second
            // merge finds nothing new to fill.
            foreach (var item in definition.act_sound)
            {
                if (item.soundId != "*") { continue; }
                if (this.music != null && item.music != null)
                {
                    this.music.Build(item.music);
                    if (this.play != null && item.play != null) { this.play.Build(item.play); }
                    if (this.stop != null && item.stop != null) { this.stop.Build(item.stop); }
                    if (this.shot != null && item.shot != null) { this.shot.Build(item.shot); }
                }
                if (this.se != null && item.se != null)
                {
                    this.se.Build(item.se);
                    if (this.play != null && item.play != null) { this.play.Build(item.play); }
                    if (this.stop != null && item.stop != null) { this.stop.Build(item.stop); }
                    if (this.shot != null && item.shot != null) { this.shot.Build(item.shot); }
                }
            }

            // Without a soundId, only wildcard defaults apply.
            if (this.soundId == null) { return; }
            Act_Sound_Def act_def = null;
            foreach (var item in definition.act_sound)
            {
                if (item.soundId == this.soundId)
                {
                    act_def = item;
                    break;
                }
            }
            if (act_def != null)
            {
                // The def's music or se is merged into the act's, or converted through FromDef
                // when the act has none.
                if (act_def.music != null)
                {
                    if (this.music != null)
                    { this.music.Build(act_def.music); }
                    else
                    { this.music = Effect_Music.FromDef(act_def.music); }
                }
                if (act_def.se != null)
                {
                    if (this.se != null)
                    { this.se.Build(act_def.se); }
                    else
                    { this.se = Effect_SE.FromDef(act_def.se); }
                }
                if (this.play != null && act_def.play != null) { this.play.Build(act_def.play); }
                if (this.stop != null && act_def.stop != null) { this.stop.Build(act_def.stop); }
                if (this.shot != null && act_def.shot != null) { this.shot.Build(act_def.shot); }
            }
        }
    }

    /// <summary>
    /// Defaults for one soundId, or for all sounds with "*". Stop uses the play def type, which is
    /// the type Effect_Audio_Stop.Build accepts.
    /// </summary>
    public class Act_Sound_Def
    {
        [XmlAttribute("soundId")]
        public string soundId;

        [XmlElement("music")]
        public Effect_Music_Def music;

        [XmlElement("se")]
        public Effect_SE_Def se;

        [XmlElement("play")]
        public Effect_Audio_Play_Def play;

        [XmlElement("stop")]
        public Effect_Audio_Play_Def stop;

        [XmlElement("shot")]
        public Effect_Audio_Shot_Def shot;

        [XmlElement("volume")]
        public Effect_Fade_Def volume;
    }
}
