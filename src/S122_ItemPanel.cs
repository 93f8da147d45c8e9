/*
 * Shows an item's name and count; assigning itemData redraws only when the itemId differs, so
 * nulls and repeats of the same item are ignored.
 */
using UnityEngine;
using static ProtocolService.GetItemList;

public class S122_ItemPanel : MonoBehaviour {
	[SerializeField]
	private UILabel _labelItemName;			// アイテム名
	[SerializeField]
	private UILabel _labelItemCount;		// アイテムの個数
	
	[SerializeField]
	private TDItemData _itemData;
	
	public TDItemData itemData {
		get { return _itemData; }
		set {
			if (value != null) {
				if (_itemData == null || _itemData.itemId != value.itemId) {
					_itemData = value;
					ReloadView();
				}
			}
		}
	}
	
	private void ReloadView() {
		if (_itemData == null) {
			return;
		}
		
		_labelItemName.text = _itemData.name;
		// For example, itemCnt 3 shows "3個".
		_labelItemCount.text = string.Format("{0}個", _itemData.itemCnt);
	}
	
}
