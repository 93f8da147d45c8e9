/// @file S122_TableItemWidget.cs
/// @brief Implements TableItemWidget function.
/// 

using UnityEngine;
using static ProtocolService.GetItemList;

/// @brief TableItemWidget class.
///
public class S122_TableItemWidget : TDUITableItemWidget
{
    public UILabel itemname;
	public UILabel num;
	public UISprite icon;

	public TDItemData itemData;

	/// <summary>
	/// Fills the row from a TDItemData; other content types leave the labels unchanged. The icon
	/// name pads the skill's iconId to three digits, so iconId 7 gives "skillitem_007".
	/// </summary>
	public override void SetItemContent(object content) {
		itemData = content as TDItemData;
		if(itemData != null)
        {
			itemname.text = itemData.name;
			num.text = itemData.itemCnt.ToString();
			SkillMap skillMap = SkillMap.GetSkill(itemData.value);
			string spriteName = string.Format("skillitem_{0:D3}", skillMap.iconId);
			this.icon.spriteName = spriteName;
		}
    }
}
