/// <summary>
/// Holds one attack type's name, category, three float modifiers that default to 1.0 and four flags
/// that default to false, and the constructor copies each optional argument into its field.
/// </summary>
public class AtkTypeDetail
{
    public string name = string.Empty;
    public AtkTypeCategory category;
    public float modAtk = 1.0f;
    public float modMaxhp = 1.0f;
    public float modSpeed = 1.0f;
    public bool isSplash = false;
    public bool isRanged = false;
    public bool isHeal = false;
    public bool isAfterDead = false;

    /**
     * コンストラクタ
     */
    public AtkTypeDetail(string name = "", AtkTypeCategory category = AtkTypeCategory.None, float modAtk = 1.0f, float modMaxhp = 1.0f, float modSpeed = 1.0f, bool isSplash = false, bool isRanged = false, bool isHeal = false, bool isAfterDead = false)
    {
        // The parameter defaults match the field initializers, so a call with no arguments leaves
        // every field as it would be anyway.
        this.name = name;
        this.category = category;
        this.modAtk = modAtk;
        this.modMaxhp = modMaxhp;
        this.modSpeed = modSpeed;
        this.isSplash = isSplash;
        this.isRanged = isRanged;
        this.isHeal = isHeal;
        this.isAfterDead = isAfterDead;
    }
}
