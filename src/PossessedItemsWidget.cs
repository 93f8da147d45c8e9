/*
 * Shows one possessed item as a table row: a name label, a "×" count, an icon sprite, and a stack
 * of one-line detail labels built from the item description. SetItemContent stores the raw record
 * and copies it into widgetData. OnEnable then calls UpdateObject, which reads that stored record
 * to fill the labels. A click is forwarded as an OnSelectItem message to the nearest
 * S105_PossessedItems ancestor, with this widget as the argument. The purchase-type icon is always
 * hidden for these rows.
 */
using UnityEngine;

/// <summary>
/// Overrides content only to pass both accessors straight through to the base class, so storage and
/// behaviour match TDUITableItem.
/// </summary>
public class PossessedItems : TDUITableItem
{
    public override object content
    {
        set { base.content = value; }
        get { return base.content; }
    }
}

public class PossessedItemsWidget : TDUITableItemWidget
{
    [SerializeField]
    private UISprite _background;

    [SerializeField]
    private UILabel _itemNameLabel;

    [SerializeField]
    private UITable _itemDetailLabels;

    [SerializeField]
    private UISprite _purchaseTypeIcon;

    [SerializeField]
    private UISprite _itemIcon;

    [SerializeField]
    private UILabel _value;

    /// <summary>
    /// Built by SetItemContent from the possessed-item record. Buy type and price are fixed at 0,
    /// and iconName is already resolved from iconType through GetItemIconName.
    /// </summary>
    public ProtocolStruct.WidgetItems widgetData;

    /// <summary>
    /// The cast throws if content is not a ProtocolStruct.PossessedItems. It fills only _info and
    /// widgetData; the on-screen labels change only when UpdateObject runs, for example on the next
    /// OnEnable.
    /// </summary>
    public override void SetItemContent(object content)
    {
        this._info = (ProtocolStruct.PossessedItems)content;

        widgetData = new ProtocolStruct.WidgetItems();
        widgetData.itemId = this._info.itemId;
        widgetData.isSetItem = this._info.isSetItem;
        widgetData.category = this._info.category;
        widgetData.buyType = 0;
        widgetData.buyPrice = 0;
        widgetData.iconName = GetItemIconName(this._info.iconType);
        widgetData.itemName = this._info.itemName;
        widgetData.desc = this._info.desc;
        widgetData.detailDesc = this._info.detailDesc;
        widgetData.possessNum = this._info.possessNum;
    }

    /// <summary>
    /// Stays null until SetItemContent runs, and UpdateObject does nothing while it is null.
    /// </summary>
    private ProtocolStruct.PossessedItems _info;

    /// <summary>
    /// The row is rebuilt every time the object becomes active, so the labels match whatever _info
    /// held at that moment.
    /// </summary>
    public void OnEnable()
    {
        UpdateObject();
    }

    public void UpdateObject()
    {
        TDPossessedItemsData possessedItemsData = TDDataManager.instance.possessedItemsData;
        if (_info != null)
        {
            this._itemNameLabel.text = this._info.itemName;

            // For example, possessNum 3 gives the text "× 3".
            this._value.text = "× " + this._info.possessNum.ToString();

            string itemIconName = GetItemIconName(this._info.iconType);
            this._itemIcon.spriteName = itemIconName;

            this._purchaseTypeIcon.gameObject.SetActiveRecursively(false);

            if (this._itemDetailLabels != null)
            {
                // Clears the labels left by an earlier call before creating new ones, so repeated
                // enables do not stack extra lines.
                foreach (Transform child in this._itemDetailLabels.children)
                {
                    if (child.gameObject != null)
                    {
                        Destroy(child.gameObject);
                    }
                }

                // A throwaway template label is configured once here, cloned for each wrapped
                // line, and destroyed after the loop.
                GameObject baseObject = new GameObject();
                UILabel baseLabell = baseObject.AddComponent<UILabel>();
                baseLabell.transform.localScale = this.detailLabelScale;
                baseLabell.maxLineCount = 1;
                baseLabell.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                baseLabell.font = this._itemNameLabel.font;
                baseLabell.pivot = UIWidget.Pivot.Left;
                baseLabell.effectStyle = UILabel.Effect.Outline;
                // Labels are scaled by 30, so the wrap width is 360 / 30 = 12 in unscaled font
                // units. The third argument asks for at most 3 lines, and splitting on '\n' yields
                // one string per line.
                string[] _strings = baseLabell.font.WrapText(this._info.desc, this.detailLabelWidth / this.detailLabelScale.x, 3).Split(this._separators);
                int cnt = 0;
                foreach(string _string in _strings)
                {
                    // Each clone goes under the detail table on the table's layer and is named
                    // "0_lbl", "1_lbl" and so on, in line order.
                    UILabel label = TDGameObjectUtility.CreateObjectFromPrefab(baseObject, this._itemDetailLabels.transform).GetComponent<UILabel>();
                    label.gameObject.layer = this._itemDetailLabels.gameObject.layer;
                    label.text = _string;
                    label.name = cnt.ToString() + "_lbl";
                    cnt++;
                }

                Vector3 tablevec = new Vector3();
                tablevec = this._itemDetailLabels.transform.localPosition;
                // Shifts the table down 10 units for each line short of 3. Three lines give y =
                // 13, two give 3, and one gives -7.
                tablevec.y = 13.0f - (10.0f * (3 - cnt));
                this._itemDetailLabels.transform.localPosition = tablevec;
                
                // Asks the table to lay out its new children on its next update rather than
                // immediately.
                this._itemDetailLabels.repositionNow = true;

                Destroy(baseObject);
            }
        }
    }

    /// <summary>
    /// Splits the wrapped description into single lines.
    /// </summary>
    protected char[] _separators = new char[]{'\n'};

    /// <summary>
    /// The wrap width in scaled units; it is divided by detailLabelScale.x before wrapping.
    /// </summary>
    private int detailLabelWidth = 360;
    private Vector2 detailLabelScale = new Vector2(30.0f, 30.0f);

    /// <summary>
    /// Maps iconType to a sprite name. Ids 1–3, 4–6, 7–9 and 10–12 each share a sprite, while 13,
    /// 14 and 15 each have their own. Any other value falls back to the sprite used for 1–3. For
    /// example, iconType 8 gives "time_001".
    /// </summary>
    private string GetItemIconName(int iconNum)
    {
        string iconName;
        switch (iconNum)
        {
            case 1:
            case 2:
            case 3:
                iconName = "heal";
                break;
            case 4:
            case 5:
            case 6:
                iconName = "raid_001";
                break;
            case 7:
            case 8:
            case 9:
                iconName = "time_001";
                break;
            case 10:
            case 11:
            case 12:
                iconName = "ruru_shizuku_sp";
                break;
            case 13:
                iconName = "item";
                break;
            case 14:
                iconName = "book";
                break;
            case 15:
                iconName = "gacha";
                break;
            default:
                iconName = "heal";
                break;
        }
        return iconName;
    }

    /// <summary>
    /// Maps a buy type to a currency sprite. Types 2, 4, 5 and unknown values all give
    /// "icon_orb_s".
    /// </summary>
    private string GetBuyTypeIcon(int buyTypeNum)
    {
        string iconName;
        switch (buyTypeNum)
        {
            case 1: // ソル
                iconName = "icon_sol_s";
                break;
            case 2: // オーブ
                iconName = "icon_orb_s";
                break;
            case 3: // フレンド
                iconName = "icon_friend_s";
                break;
            case 4: // ドル
                iconName = "icon_orb_s";
                break;
            case 5: // 円
                iconName = "icon_orb_s";
                break;
            case 6: // ルル
                iconName = "icon_ruru";
                break;
            default:
                iconName = "icon_orb_s";
                break;
        }
        return iconName;
    }

    /// <summary>
    /// With DontRequireReceiver, a missing OnSelectItem handler on the ancestor is not an error. No
    /// message is sent if there is no S105_PossessedItems ancestor.
    /// </summary>
    private void OnClick()
    {
        CommonDebug.Log("********* PossessedItemsWidget OnClick *********");
        S105_PossessedItems _thisMethod = NGUITools.FindInParents<S105_PossessedItems>(gameObject);
        if (_thisMethod != null)
        {
            _thisMethod.SendMessage("OnSelectItem", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
