/*
 * Holds a character act read from XML and fills its unset effect values from the step's character
 * defaults. Build applies the "*" entry first and the entry matching characterId second. Image,
 * color and alpha merges only fill nulls, so where both entries define one of those values the
 * wildcard's value wins. The first pass that finds an entry creates the image even if that entry
 * has no image, and later passes only fill its nulls.
 */
using System;
using System.Xml.Serialization;
namespace TDScenarioElement
{
    public class Act_Character : IAct
    {
        [XmlIgnore]
        public ActType actType { get { return ActType.Char; } }

        /// <summary>
        /// Identifies the character by characterId and falls back to the image number when no id is
        /// set. For example, a null characterId with image number "5" gives "5".
        /// </summary>
        [XmlIgnore]
        public string relativeId { get { return characterId != null ? characterId : image.number; } }

        [XmlAttribute("characterId")]
        public string characterId;

        [XmlElement("image")]
        public Effect_Image image;

        /// <summary>
        /// Build merges only this position array; positionX and positionY stay as read from XML.
        /// </summary>
        [XmlElement("position")]
        public Effect_Position[] position;

        [XmlElement("positionX")]
        public Effect_Position[] positionX;

        [XmlElement("positionY")]
        public Effect_Position[] positionY;

        [XmlElement("color")]
        public Effect_Color[] color;

        [XmlElement("scale")]
        public Effect_Scale[] scale;

        [XmlElement("alpha")]
        public Effect_Alpha[] alpha;

        [XmlElement("shake")]
        public Effect_Shake[] shake;

        /// <summary>
        /// Returns without change when the step has no character defaults. Otherwise image is
        /// non-null on return if any entry matched.
        /// </summary>
        public void Build(Section_Step_Def definition)
        {
            if (definition.act_character == null) { return; }

            Act_Character_Def act_def = null;
            foreach (var item in definition.act_character)
            {
                if (item.characterId == "*") { act_def = item; break; }
            }
            if (act_def != null)
            {
                // FromDef accepts a null def and yields an image with null fields, so a matching
                // entry without an image still produces one.
                if (this.image == null)
                { this.image = Effect_Image.FromDef(act_def.image); }
                else
                {
                    if (act_def.image != null) { this.image.Build(act_def.image); }
                }
                if (this.color != null && act_def.color != null) { foreach (var item in this.color) { item.Build(act_def.color); } }
                if (this.alpha != null && act_def.alpha != null) { foreach (var item in this.alpha) { item.Build(act_def.alpha); } }
                if (this.position != null && act_def.position != null) { foreach (var item in this.position) { item.Build(act_def.position); } }
                if (this.scale != null && act_def.scale != null) { foreach (var item in this.scale) { item.Build(act_def.scale); } }
                if (this.shake != null && act_def.shake != null) { foreach (var item in this.shake) { item.Build(act_def.shake); } }
            }

            // A null characterId matches an entry with no characterId attribute. Each effect array
            // is merged only when both the act and the entry have it.
            act_def = null;
            foreach (var item in definition.act_character)
            {
                if (item.characterId == this.characterId) { act_def = item; break; }
            }
            if (act_def != null)
            {
                if (this.image == null)
                { this.image = Effect_Image.FromDef(act_def.image); }
                else
                {
                    if (act_def.image != null) { this.image.Build(act_def.image); }
                }
                if (this.color != null && act_def.color != null) { foreach (var item in this.color) { item.Build(act_def.color); } }
                if (this.alpha != null && act_def.alpha != null) { foreach (var item in this.alpha) { item.Build(act_def.alpha); } }
                if (this.position != null && act_def.position != null) { foreach (var item in this.position) { item.Build(act_def.position); } }
                if (this.scale != null && act_def.scale != null) { foreach (var item in this.scale) { item.Build(act_def.scale); } }
                if (this.shake != null && act_def.shake != null) { foreach (var item in this.shake) { item.Build(act_def.shake); } }
            }
        }

        public override string ToString()
        {
            // Example: characterId "a", image number "3" and pattern "2" give
            // "Char/charId:a/charNo:3/charPattern:2".
            return string.Format("{0}/charId:{1}/charNo:{2}/charPattern:{3}",
                this.actType,
                this.characterId,
                (this.image != null ? this.image.number : string.Empty),
                (this.image != null ? this.image.pattern : string.Empty));
        }
    }

    /// <summary>
    /// Defaults for one characterId, or for all characters when the id is "*", with a single def
    /// per effect kind.
    /// </summary>
    public class Act_Character_Def
    {
        [XmlAttribute("characterId")]
        public string characterId;

        [XmlElement("image")]
        public Effect_Image_Def image;

        [XmlElement("position")]
        public Effect_Position_Def position;

        [XmlElement("color")]
        public Effect_Color_Def color;

        [XmlElement("scale")]
        public Effect_Scale_Def scale;

        [XmlElement("alpha")]
        public Effect_Alpha_Def alpha;

        [XmlElement("shake")]
        public Effect_Shake_Def shake;
    }
}
