/*
 * A table row for a purchasable item. SetItemContent only stores the ItemMap and marks the row
 * dirty; the next Update fills in the price, the name and the skill icon and rebuilds the detail
 * block. The detail text comes from the skill looked up by the item's value. It is wrapped to at
 * most three lines at the label width and laid out as one outlined UILabel per line. Clicking
 * sends OnSelect with this row to the enclosing S105_ItemPurchaseMenu.
 */
using UnityEngine;

public class S105_TableItemWidget : TDUITableItemWidget {
    public UILabel		itemname;
	public UILabel		value;

	public UITable		detailLabels;
	protected char[]	_separators = new char[] { '\n' };

	public  int         detailLabelWidth = 360;
	public  Vector2     detailLabelScale = new Vector2(32, 32);

	public SkillDetailIcon skillIcon;
	
	private bool		_isDirty;
    public  ItemMap     itemMap;

	public override void SetItemContent(object content) {
	
		// Compares references, so passing the same object again does not rebuild the row. Content
		// that is not an ItemMap sets itemMap to null, and Update then only clears the flag.
		if (itemMap != content) {
			_isDirty	= true;
			itemMap		= content as ItemMap;
            
		}
			
	}
	
	void Update() {
		if (_isDirty == false) {
			return;
		}
		
		// Cleared before the rebuild, so each content change is drawn once.
		_isDirty = false;
		
		if (itemMap != null) {
                // The item's value serves as both the skill lookup key and the icon's skill id.
                SkillMap	sm = SkillMap.GetSkill(itemMap.value);
                skillIcon.skillId   = itemMap.value;

				value.text	 = itemMap.buyPrice.ToString();
                itemname.text      = itemMap.name;

            // 詳細欄
            if (detailLabels != null)
            {
                // 詳細をつくる
                foreach (Transform child in detailLabels.children)
                {
                    if (child.gameObject != null)
                    {
                        Destroy(child.gameObject);
                    }
                }

                GameObject prefab = new GameObject();
                UILabel newLabel = prefab.AddComponent<UILabel>();
                newLabel.transform.localScale = detailLabelScale;
                newLabel.maxLineCount = 1;
                newLabel.color        = new Color(1f, 1f, 1f, 1);
                newLabel.font         = itemname.font;
                newLabel.pivot        = UIWidget.Pivot.Left;
                newLabel.effectStyle  = UILabel.Effect.Outline;

                // The wrap width is in units of the label scale: 360 / 32 = 11.25 per line, with
                // at most 3 lines.
                string result = newLabel.font.WrapText(sm.text, detailLabelWidth / detailLabelScale.x, 3);

                string[] result2 = result.Split(_separators);
                int cnt = 0;
                foreach (string line in result2)
                {
                    UILabel l = TDGameObjectUtility.CreateObjectFromPrefab(prefab, detailLabels.transform).GetComponent<UILabel>();
                    l.text = line;
                    l.name = cnt.ToString() + "_lbl";
                    ++cnt;
                }
                Vector3 c = detailLabels.transform.localPosition;
                // Shifts the block by 10 per missing line: 1 line gives y = -7, 2 give 3, and 3
                // give 13.
                c.y = 13 - 10 * (3 - cnt);
                detailLabels.transform.localPosition = c;

                detailLabels.repositionNow = true;

                // Only the root-level template is destroyed; the clones stay under detailLabels.
                Destroy(prefab);
            }
        }
   }

	//=========================================================
   	// クリックされた
	//---------------------------------------------------------
	void OnClick () {
        S105_ItemPurchaseMenu   self = NGUITools.FindInParents<S105_ItemPurchaseMenu>(gameObject);
   		if (self != null) {
   			self.SendMessage("OnSelect", this, SendMessageOptions.DontRequireReceiver);
   		}
	}
}
