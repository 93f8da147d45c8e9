/*
 * Renders one owned skill item as a list row. Setting itemData, usually through SetItemContent,
 * marks the row dirty. The next Update then fills the name, count and icon and rebuilds the
 * description as one label per wrapped line. A tap forwards the item as OnSelect to a preset owner
 * or to the nearest S104_ItemSelector parent.
 */
using UnityEngine;
using System;

public class S104_ItemSkillListContent : TDUITableItemWidget
{
    /// <summary>
    /// 表示するラベル。
    /// </summary>
    public UILabel label;

    /// <summary>
    /// 表示する個数ラベル。
    /// </summary>
    public UILabel count;
	
    public SkillDetailIcon skillIcon;

	/// <summary>
	/// 表示する説明文
	/// </summary>
	public UITable detailLabels;

    bool _isDirty;
    TDItemData _itemData;
	
	protected char[] _separators = new char[]{'\n'};

    /// <summary>
    /// オーナーとなるイベントを持つゲームオブジェクト。
    /// </summary>
    public GameObject owner;

	public int detailLabelWidth = 360;
	public Vector2 detailLabelScale = new Vector2(32,32);

    /// <summary>
    /// 表示するアイテム情報
    /// </summary>
    public TDItemData itemData {
        get {
            return _itemData;
        }
        set {
            // Only a different reference marks the row dirty.
            if(_itemData != value)
                _isDirty = true;
            _itemData = value;
        }
    }

    /// <summary>
    /// Update処理
    /// </summary>
    void Update()
    {
        // 更新すべき情報がなければ何もしない
        if (!_isDirty)
            return;

        // 更新フラグを下げる
        _isDirty = false;

        // 更新すべきアイテム情報が合った場合にラベルを更新する
        if (_itemData != null) {
            SkillMap skillMap = _itemData.getSkillMap();
            // The icon takes _itemData.value as its skill id.
            skillIcon.skillId = _itemData.value;
        
            label.text = _itemData.name;
            count.text = string.Format("×{0}", itemData.itemCnt);
			
			if(detailLabels != null) {
				// 子要素を消去
				foreach(Transform child in detailLabels.children) {
			        // Old line labels are destroyed before new ones are made. Unity defers Destroy
			        // to the end of the frame, so the old labels still exist while the new ones
			        // are added.
			        if (child.gameObject != null)
			            UnityEngine.Object.Destroy(child.gameObject);
				}
				
                // ラベルの生成に使用する擬似プレハブを利用して説明文を挿入する
                GameObject pseudoObj = new GameObject();
                // This object is a template: it is cloned once per line and destroyed after the
                // loop.
                UILabel wrapLabel = pseudoObj.AddComponent<UILabel>();
                wrapLabel.transform.localScale = detailLabelScale;             // 揃えたいフォントサイズからUIの縮尺を調整
                wrapLabel.maxLineCount = 1;
                wrapLabel.color = new Color(1.0f, 1.0f, 1.0f);
                wrapLabel.font = label.font;
                wrapLabel.pivot = UIWidget.Pivot.Left;
                wrapLabel.effectStyle = UILabel.Effect.Outline;
                // Wraps the skill text to detailLabelWidth divided by the scale x (360 / 32 =
                // 11.25 with the defaults) and at most 3 lines, then splits on newlines.
                string[] strList = wrapLabel.font.WrapText(skillMap.text, detailLabelWidth / detailLabelScale.x, 3).Split(_separators);
                int labelCount = 0;
			
				foreach (string wrapStr in strList) {
					UILabel wlabel = TDGameObjectUtility.CreateObjectFromPrefab(pseudoObj, detailLabels.transform).GetComponent<UILabel>();
				    wlabel.gameObject.layer = detailLabels.gameObject.layer;
				    wlabel.text = wrapStr;
				    wlabel.name = labelCount.ToString() + "_lbl";

					labelCount++;
				}
				
				Vector3 pos = detailLabels.transform.localPosition;
		        // Moves the table to suit the line count: 3 lines give y = 13, 2 give 3, and 1
		        // gives -7.
		        pos.y = 13.0f - 10.0f * (3 - labelCount) ;
		        detailLabels.transform.localPosition = pos;
		
		        detailLabels.repositionNow = true;
                UnityEngine.Object.Destroy(pseudoObj);
			}
        }
    }

    /// <summary>
    /// Awake処理。
    /// </summary>
    void Awake()
    {

    }
    
    /// <summary>
    /// Start処理。
    /// </summary>
    void Start()
    {
   
    }

    /// <summary>
    /// タップすると呼ばれるメソッド。
    /// </summary>
    void OnTap()
    {
        // オーナーが見つからなければ検索する。
        if (owner == null) {
            // The owner found here is cached for later taps.
            S104_ItemSelector findOwner = NGUITools.FindInParents<S104_ItemSelector>(this.gameObject);

            if (findOwner != null)
                owner = findOwner.gameObject;
        }

        // 正常にオーナーが見つかった場合
        if (owner != null) {
            owner.SendMessage("OnSelect", itemData);
        }
    }
	
    /// <summary>
    /// スキルアイテムデータをセットする。
    /// </summary>
    public override void SetItemContent(object content)
    {
        // null clears the row. Any other type is ignored and the previous item stays.
        if(content == null || content is TDItemData) {
            itemData = content != null ? (TDItemData)content : null;
        }
    }
}
