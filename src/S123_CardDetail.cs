/*
 * Shows the full detail panel for one library card held in a LibraryData. Assigning data only
 * marks the panel dirty. The next Update then rebuilds the labels, cost number, attack type,
 * rarity, large card image and mask in one pass, so several assignments in one frame cost a single
 * redraw. Owned cards show their computed stats and skills, other states show placeholders, and
 * null data blanks the panel and hides the card.
 */
using UnityEngine;

public class S123_CardDetail : MonoBehaviour
{
    public UILabel idLabel;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel atkLabel;
    public UILabel hpLabel;
    public UILabel normalSkillLabel;
    public UILabel leaderSkillLabel;
    public BitmapNumber costNumber;
    public S104_UIAtkType atkType;
    public S104_UIRarity rarity;
    public S123_LibraryDetailCard card;
    public UISprite maskSprite;
    private S123_LibraryListItemWidget.LibraryData _data;
    public Vector3 unitPosition = new Vector3(-180f, -275f, 0f);
    private bool _isDirty = true;

    /// <summary>
    /// The setter compares by reference, so changing fields on the same instance and reassigning it
    /// does not trigger a redraw.
    /// </summary>
    public S123_LibraryListItemWidget.LibraryData data
    {
        get { return this._data; }
        set
        {
            if( this._data != value )
            {
                this._data = value;
                this._isDirty = true;
            }
        }
    }

    private void Awake()
    {
        if( card != null )
        {
            // Fixes the large size up front, matching the size passed to LoadTexture in Update.
            card.setCardSize( Card.CardSize.L );
        }
    }

    public void Unload()
    {
        this._data = null;
        if( card != null )
        {
            card.UnloadTexture();
        }
    }

    private void Update()
    {
        if( this._isDirty == false )
        {
            return;
        }

        this._isDirty = false;

        SkillMap skillMap;
        if( _data != null )
        {
            // D8 zero-pads to eight digits, so cardId 123 becomes "NO：00000123".
            idLabel.text = string.Format( "NO：{0:D8}", _data.map.cardId );
            nameLabel.text = _data.map.cardName;
            if( _data.type == CardLibraryType.Gotten )
            {
                atkLabel.text = "" + _data.calcAtk;
                hpLabel.text = "" + _data.calcHp;
                // The level label shows the card's maximum level.
                levelLabel.text = string.Format( "{0}", _data.map.maxLv );

                // A null SkillMap leaves the matching skill label empty rather than throwing.
                skillMap = SkillMap.GetSkill( _data.map.leaderSkillId );
                leaderSkillLabel.text = skillMap != null ? skillMap.skillName : string.Empty;
                skillMap = SkillMap.GetSkill( _data.map.nomalSkillId );
                normalSkillLabel.text = skillMap != null ? skillMap.skillName : string.Empty;
            }
            else
            {
                // Any type other than Gotten, such as Encounted, hides stats and skills, but name,
                // id, cost, attack type, rarity and image are still filled in below.
                var unknown = "？？？？？";
                levelLabel.text = unknown;
                normalSkillLabel.text = unknown;
                leaderSkillLabel.text = unknown;
                hpLabel.text = unknown;
                atkLabel.text = unknown;
            }

            costNumber.SetValue( _data.map.summonCost );
            atkType.atkType = (AtkType)_data.map.atkType;
            rarity.rarity = (Rarity)_data.map.rarity;

            if( card != null )
            {
                (card as Component).gameObject.SetActiveRecursively( true );
                card.LoadTexture( _data.map.cardId, Card.CardSize.L );
                // Only owned cards can zoom, because the detail card's tween methods return at
                // once when this is false.
                card.isEnabledZoom = _data.type == CardLibraryType.Gotten;
            }
            // The mask covers the image only for Encounted cards.
            maskSprite.gameObject.SetActiveRecursively( _data.type == CardLibraryType.Encounted );
        }
        else
        {
            var unknown = "？？？？？";
            levelLabel.text = unknown;
            normalSkillLabel.text = unknown;
            leaderSkillLabel.text = unknown;
            hpLabel.text = unknown;
            atkLabel.text = unknown;
            nameLabel.text = unknown;

            // With null data, the id label, attack type and rarity keep whatever they showed last.
            costNumber.SetValue( 0 );
            if( card != null )
            {
                (card as Component).gameObject.SetActiveRecursively( false );
            }
            maskSprite.gameObject.SetActiveRecursively( false );
        }
    }
}
