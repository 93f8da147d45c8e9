/*
 * When enabled, this sets the button caption from its PurchaseType and rebuilds the detail table,
 * with one single-line, outlined UILabel per newline-separated line of the type's detail text.
 * Each line label is cloned from a temporary template, and the template is destroyed afterwards.
 * On click it sends OnSelect, with itself as the argument, to the target object, or to the nearest
 * S105_ShopMenu parent when no target is assigned.
 */
using UnityEngine;

public class S105_ShopMenuButton : MonoBehaviour {
   	// ラベル
 	public	UILabel			label;

   	// 詳細
 	public	UITable			detailLabel;
	private	int				detailLabelWidth	= 360;
	private	Vector2			detailLabelScale	= new Vector2(30, 30);
	protected char[]		_separators = new char[] { '\n' };

   	// ターゲット
 	public	GameObject		target;

    // ショップアイテムタイプ
    public  PurchaseType	type;

	//=========================================================
   	// 有効化された時にボタン表示をつくる
	//---------------------------------------------------------
	void OnEnable() {
		// ボタンの文言をつくる
		label.text		= type.buttonTitle();

        // 詳細欄
        if (detailLabel != null) {
            // ボタンの説明文をつくる
            string s = type.buttonDetail();

            // 文を分割して表示する
            // まず全部消す
            foreach(Transform child in detailLabel.children){
                if (child.gameObject != null){
                    // Destroy only takes effect at the end of the frame, so the old lines are
                    // still children while the new ones are added.
                    Destroy(child.gameObject);
                }
            }

            // Built at the scene root as a template only, so destroying it at the end leaves the
            // clones under detailLabel untouched.
            GameObject	prefab			= new GameObject();
            UILabel	newLabel		    = prefab.AddComponent<UILabel>();
            newLabel.transform.localScale = detailLabelScale;
            newLabel.maxLineCount   = 1;
            newLabel.color			= new Color(1f,1f,1f,1);
            newLabel.font			= label.font;
            newLabel.pivot			= UIWidget.Pivot.Left;
			newLabel.effectStyle	= UILabel.Effect.Outline;

            // Splits on '\n' only. Empty detail text still yields one empty label, and a trailing
            // newline adds an empty last label that also counts in cnt.
            string[]    result      = s.Split(_separators);
            int         cnt         = 0;
            foreach(string line in result){
                UILabel             l = TDGameObjectUtility.CreateObjectFromPrefab(prefab,detailLabel.transform).GetComponent<UILabel>();
                l.gameObject.layer = detailLabel.gameObject.layer;
                l.text  = line;
                l.name  = cnt.ToString() + "_lbl";
                ++cnt;
            }
            Vector3 c = detailLabel.transform.localPosition;
            // Lowers the block by 10 for each line fewer than three. For example, 1 line gives y =
            // -7, 2 lines give 3, 3 lines give 13, and 4 lines give 23.
            c.y = 13 - 10 * (3-cnt);
            detailLabel.transform.localPosition = c;

            detailLabel.repositionNow = true;

            Destroy(prefab);
        }
	}

	//=========================================================
   	// クリックされた
	//---------------------------------------------------------
	void OnClick () {
		if (target == null) {
			// With no explicit target, the selection goes to the enclosing shop menu instead.
			S105_ShopMenu   self = NGUITools.FindInParents<S105_ShopMenu>(gameObject);
    		if (self != null) {
    			self.SendMessage("OnSelect", this, SendMessageOptions.DontRequireReceiver);
    		}
		}
		else {
			target.SendMessage("OnSelect", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
