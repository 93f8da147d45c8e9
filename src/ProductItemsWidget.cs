/*
 * Fills one shop product row from a ProtocolStruct.ProductItems record. SetItemContent stores the
 * record and copies it into a flat widgetData, with the icon type already turned into a sprite
 * name. UpdateObject, run from OnEnable, then pushes the stored record into the labels and sprites
 * and rebuilds the wrapped description lines under a table. A click walks up to the enclosing
 * S105_ShopMenu and hands it this widget through SendMessage.
 */
using UnityEngine;
using TDUIComponent;

public class ProductItemsWidget : TDUITableItemWidget
{
	[SerializeField]
	private UISprite _background;			/// 背景パネル
	[SerializeField]
	private UILabel _itemNameLabel;			/// アイテム名
	[SerializeField]
	private UITable _itemDetailLabels;		/// アイテム説明文
	[SerializeField]
	private UISprite _purchaseTypeIcon;		/// 商品画像
	[SerializeField]
	private UISprite _itemIcon;				/// アイテム画像
	[SerializeField]
	private UILabel _value;					/// 価値

	[SerializeField]
	private UILabel _itemCountLabel;		/// アイテム所持数

	public int itemId;
	public int category;
	public int isSetItem;
	public int isRecommend;

	public int buyType;
	public int buyPrice;
	
	public ProtocolStruct.WidgetItems widgetData = null;
	
	private ProtocolStruct.ProductItems _info;
	protected char[] _separators =new char[]{'\n'};
	
	private int detailLabelWidth = 360;
	private Vector2 detailLabelScale = new Vector2(30f,30f);
	
	public ProductItemsWidget () {}

	/// <summary>
	/// アイテムの内容を指定する.
	/// </summary>
	public override void SetItemContent (object content) 
	{
		// The cast throws if content is any other type. The display is not refreshed here, only by
		// UpdateObject.
		_info = (ProtocolStruct.ProductItems)content;
		
		widgetData = new ProtocolStruct.WidgetItems();
		widgetData.itemId		= _info.itemId;
		widgetData.isSetItem	= _info.isSetItem;
		widgetData.category		= _info.category;
		widgetData.buyType		= _info.buyType;
		widgetData.buyPrice		= _info.buyPrice;
		
		widgetData.iconName		= GetItemIconName(_info.iconType);
		widgetData.itemName		= _info.itemName;
		widgetData.desc			= _info.desc;
		widgetData.detailDesc	= _info.detailDesc;
		widgetData.possessNum	= _info.possessNum;
	}
	
	/// <summary>
	/// OnEnableコール.
	/// </summary>
	public void OnEnable()
	{
		// UpdateObject draws nothing while _info is null, so a row enabled before SetItemContent
		// stays blank until UpdateObject runs again.
		UpdateObject();
	}

	/// <summary>
	/// 商品アイテムウィジェットの表示物を更新する.
	/// </summary>
	public void UpdateObject()
	{
		if (_info != null)
		{
			_itemNameLabel.text		= _info.itemName;
			_value.text				= _info.buyPrice.ToString();
			
			string buyTypeIcon = GetBuyTypeIcon(_info.buyType);		//購入方法からアセットのスプライト名を取得
			UIAtlas icon_atlas = _purchaseTypeIcon.atlas;
			float icon_h = icon_atlas.GetSprite(buyTypeIcon).outer.height;
			float icon_w = icon_atlas.GetSprite(buyTypeIcon).outer.width;
			
			// Scale comes from the sprite's outer rect, so the purchase icon is shown at the
			// sprite's own pixel size.
			_purchaseTypeIcon.transform.localScale = new Vector3(icon_w, icon_h, 1f);
			_purchaseTypeIcon.spriteName		= buyTypeIcon;
			
			CommonDebug.Log(string.Format("アイコンタイプ:{0}_{1}", _info.iconType, GetItemIconName(_info.iconType)));
			string itemIcon			= GetItemIconName(_info.iconType);		//アイコンタイプからアセットのスプライト名を取得
			_itemIcon.spriteName	= itemIcon;
			
			if (_info.possessNum > 0)
			{
				// The [000000] prefix is NGUI color markup that makes the count black. A count of
				// zero or less clears the label instead.
				_itemCountLabel.text	= string.Format("[000000]所持×{0}", _info.possessNum.ToString());
			}
			else
			{
				_itemCountLabel.text	= string.Empty;
			}

			//説明文
			if( _itemDetailLabels != null )
			{
				foreach (Transform chTran in _itemDetailLabels.children)
				{
					if(chTran.gameObject != null)
					{
						// Destroy is deferred to the end of the frame, so the old lines still
						// exist while the new ones are added.
						GameObject.Destroy(chTran.gameObject);
					}
				}
				 
				// アイテムの詳細文ラベル
				GameObject lblDetailPrefab = new GameObject();
				UILabel lblDetailWork = lblDetailPrefab.AddComponent<UILabel>();
				lblDetailWork.transform.localScale = detailLabelScale;
				lblDetailWork.maxLineCount		= 1;
				lblDetailWork.color				= new Color(1,1,1,1);
				lblDetailWork.font				= _itemNameLabel.font;
				lblDetailWork.pivot				= UIWidget.Pivot.Left;
				lblDetailWork.effectStyle		= UILabel.Effect.Outline;

				// The wrap width is 360 / 30 = 12 in the label's scaled units, so text wraps as it
				// would at 360 pixels. At most three lines are produced, and each becomes its own
				// single-line label.
				string[] linedDescText			= lblDetailWork.font.WrapText( _info.desc, detailLabelWidth/detailLabelScale.x, maxLineCount:3 ).Split(_separators);
				int labelCount = 0;
				foreach (var item in linedDescText) 
				{
					UILabel tmpLabel = TDGameObjectUtility.CreateObjectFromPrefab(lblDetailPrefab, _itemDetailLabels.transform).GetComponent<UILabel>();
					tmpLabel.gameObject.layer = _itemDetailLabels.gameObject.layer;
					tmpLabel.text = item;
					tmpLabel.name	= labelCount.ToString()+"_lbl";
					
					labelCount ++;
				}
				Vector3 tmpDetailLabelPosition = _itemDetailLabels.transform.localPosition;
				// Shifts the table so the block stays centred on the row: three lines give y = 13,
				// two give 3 and one gives -7.
				tmpDetailLabelPosition.y = 13f - 10f*(3-labelCount);
				_itemDetailLabels.transform.localPosition = tmpDetailLabelPosition;
				_itemDetailLabels.repositionNow = true;
				
				// The template is only needed to stamp out the lines, so it is removed after the
				// loop.
				Destroy(lblDetailPrefab);
			}
		}
	}
	
	/// <summary>
	/// アイテムタイプの番号に応じてアイコンの文字列を返す
	/// </summary>
	private string GetItemIconName(int iconNum)
	{
		// Any number not listed, including 0, falls back to "heal".
		string iconName="heal";
		switch(iconNum)
		{
		case 1:
		case 2:
		case	3:     iconName="heal";break;
		case 4:
		case 5:
		case	6:     iconName="raid_001";break;		//符印
		case 7:
		case 8:
		case 	9:     iconName="time_001";break;		//符印
		case 10:
		case 11:
		case	12:     iconName="ruru_shizuku_sp";break;	//スペシャル
		case	13:     iconName="item";break;			//アイテム
		case	14:     iconName="book";break;			//聖典
		case	15:     iconName="gacha";break;			//ガチャ
		}
		return iconName;
	}
	
	
	/// <summary>
	/// 購入方法の番号に応じてアイコンの文字列を返す
	/// </summary>
	private string GetBuyTypeIcon(int buyTypeNum)
	{
		// Numbers 4 and 5 and any unlisted value keep the default orb icon.
		string itemIcon = "icon_orb_s";
		switch (buyTypeNum)
		{
			case 1:	itemIcon	= "icon_sol_s";		break;
			case 2:	itemIcon	= "icon_orb_s";		break;
			case 3:	itemIcon	= "icon_friend_s";	break;
			case 4:												break;
			case 5:												break;
			case 6:	itemIcon	= "icon_ruru";		break;
		}
		
		return itemIcon;
	}

	/// <summary>
	/// OnClickメソッド.
	/// </summary>
	private void OnClick()
	{
		CommonDebug.Log("********* ProductItemsWidget OnClick *********");

		// The message goes to the nearest S105_ShopMenu above this object. With
		// DontRequireReceiver, nothing fails if that menu has no OnSelectItem handler.
		S105_ShopMenu shop_window = NGUITools.FindInParents<S105_ShopMenu>(gameObject);
		if(shop_window != null)
			shop_window.SendMessage("OnSelectItem", this, SendMessageOptions.DontRequireReceiver );
	}
}
