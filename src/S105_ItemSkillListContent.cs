/*
 * Displays one possessed-item row built from a TDItemData. Assigning a different item marks the
 * row dirty, and the next Update redraws it once: skill icon, name, count and up to three wrapped
 * lines of the skill map's text. A tap finds the enclosing S105_ItemSelector and sends it
 * OnSkillItemTap with the item.
 */
using TDUIComponent;
using UnityEngine;


public class S105_ItemSkillListContent : TDUITableItemWidget
{
	public UILabel label;
	public UILabel count;
	
	public SkillDetailIcon skillIcon;
	
	public UITable detailLabels;

	public GameObject owner;

	private bool _isDirty = false;
	
	private TDItemData _itemData = null;

	protected char[] _separators =new char[]{'\n'};

	public int detailLabelWidth = 360;
	public Vector2 detailLabelScale = new Vector2(32f,32f);


	public TDItemData itemData {
		get {
			return _itemData;
		}
		set {
			// Reassigning the same reference does not mark the row dirty, so an item changed in
			// place is not redrawn.
			if(_itemData != value)
			{
				_isDirty = true;
			}
			_itemData = value;
		}
	}
	
	void Update()
	{
		if(!_isDirty)
		{
			return;
		}
		_isDirty = false;
	
		if(_itemData != null)
		{
			SkillMap map = _itemData.getSkillMap();
			
			skillIcon.skillId = _itemData.value;
			label.text = _itemData.name;
			count.text = string.Format("×{0}", itemData.itemCnt);
			if(detailLabels != null)
			{
				foreach (Transform chTran in detailLabels.children)
				{
					if(chTran.gameObject != null)
					{
						GameObject.Destroy(chTran.gameObject);
					}
				}

				GameObject lblDetailPrefab = new GameObject();
				UILabel lblDetailWork = lblDetailPrefab.AddComponent<UILabel>();
				lblDetailWork.transform.localScale = detailLabelScale;
				lblDetailWork.maxLineCount	= 1;
				lblDetailWork.color			= new Color(1,1,1,1);
				lblDetailWork.font			= label.font;
				lblDetailWork.pivot			= UIWidget.Pivot.Left;
				lblDetailWork.effectStyle	= UILabel.Effect.Outline;

				// A width of 360 / 32 = 11.25 scaled units wraps as 360 pixels at this label
				// scale, with at most three lines. The table's y then moves from 13 for three
				// lines to -7 for one.
				string[] linedDescText		= lblDetailWork.font.WrapText( map.text, detailLabelWidth/detailLabelScale.x, maxLineCount:3 ).Split(_separators);
				int labelCount = 0;
				foreach( string item in linedDescText ) 
				{
					UILabel tmpLabel = TDGameObjectUtility.CreateObjectFromPrefab(lblDetailPrefab, detailLabels.transform).GetComponent<UILabel>();
					tmpLabel.gameObject.layer	= detailLabels.gameObject.layer;
					tmpLabel.text				= item;
					tmpLabel.name				= labelCount.ToString()+"_lbl";
					
					labelCount ++;
				}
				Vector3 tmpDetailLabelPosition	= detailLabels.transform.localPosition;
				tmpDetailLabelPosition.y		= 13f - 10f*(3-labelCount);
				detailLabels.transform.localPosition	= tmpDetailLabelPosition;
				detailLabels.repositionNow				= true;
				
				Destroy(lblDetailPrefab);
			}


		}
	}
	
	void Awake()
	{
	
	}
	
	void Start()
	{
	}
	
	void OnTap()
	{
		// The owner is looked up on the first tap and cached for later ones.
		if(owner == null)
		{
			S105_ItemSelector ownrer = NGUITools.FindInParents<S105_ItemSelector>(gameObject);
			if(ownrer != null)
			{
				owner = ownrer.gameObject;
			}
		}
		if(owner != null)
		{
			owner.SendMessage("OnSkillItemTap",itemData);
		}
	}
	
	public override void SetItemContent(object content)
	{
		// Content of any other type is ignored and leaves the current item in place. Null clears
		// it.
		if(content == null || content is TDItemData)
		{
			itemData = ((content == null)? null : (TDItemData)content);
		}
	}
}
