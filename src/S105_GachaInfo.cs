/*
 * Holds the gacha list built from one price response in a static list that every reader of infos
 * shares. SetReceiveData empties the list, then adds step-up entries first and regular entries
 * after them. The menu iterates this list to build its buttons, so step-up gachas appear first.
 * Each entry keeps its own List of sample card IDs, which callers may reorder or shrink.
 */
using UnityEngine;
using System.Collections;	// for: IEnumerator

public class S105_GachaInfo
{
	//---------------------------------------------------------------------------------------
	// const, static
	//---------------------------------------------------------------------------------------
	private static System.Collections.Generic.List<S105_GachaInfo> _infos = new System.Collections.Generic.List<S105_GachaInfo>();
	
	/// <summary>
	/// Read-only access to the list reference only. The list itself stays mutable, and
	/// SetReceiveData replaces its contents rather than the list object.
	/// </summary>
	public static System.Collections.Generic.List<S105_GachaInfo> infos { get { return _infos; } }
	
	//---------------------------------------------------------------------------------------
	// member
	//---------------------------------------------------------------------------------------
	public int gachaId;
	public GachaType type;
	public BuyType buyType;
	public int price;
	public string title;
	public string comment;
	public System.Collections.Generic.List<int> sampleCardIDs;
	public int stepupGachaId;
	public int stepupStepId;
	public int stepCount;
	public int cardCount;
	public int innerGachaId;
	public System.Collections.Generic.List<int> samples;
	
	/// <summary>
	/// Step-up overload, picked when the first argument is a GachaType. It does not assign gachaId;
	/// step-up buttons use innerGachaId to find their images.
	/// </summary>
	public S105_GachaInfo( 
		GachaType type=GachaType.NONE, 
		BuyType buyType=BuyType.NONE, 
		int price=-1, 
		string title="", 
		string comment="", 
		int[] sampleCardIDs=null,
		int stepupGachaId  = -1,
		int stepupStepId   = -1,
		int stepCount      = -1,
		int cardCount      = -1,
		int innerGachaId   = -1
		)
	{
		this.type = type;
		this.buyType = buyType;
		this.price = price;
		this.title = title;
		this.comment = comment;
		this.stepupGachaId = stepupGachaId;
		this.stepupStepId  = stepupStepId;
		this.stepCount     = stepCount;
		this.cardCount     = cardCount;
		this.innerGachaId  = innerGachaId;
		// Copying into a new List keeps later rotation or removal of sample IDs away from the
		// response's array. A null argument becomes an empty list, so Count checks need no null
		// test.
		this.sampleCardIDs = sampleCardIDs == null?
			new System.Collections.Generic.List<int>() :
			new System.Collections.Generic.List<int>( sampleCardIDs );
	}
	
	/// <summary>
	/// Regular overload, picked when the first argument is an int gacha ID. The step-up fields are
	/// not assigned here and keep their field default of 0.
	/// </summary>
	public S105_GachaInfo(
	    int gachaId = -1,
	    GachaType type=GachaType.NONE, 
		BuyType buyType=BuyType.NONE, 
		int price=-1, 
		string title="", 
		string comment="", 
		int[] sampleCardIDs=null
		)
	{
		this.gachaId = gachaId;
		this.type = type;
		this.buyType = buyType;
		this.price = price;
		this.title = title;
		this.comment = comment;
		this.sampleCardIDs = sampleCardIDs == null?
			new System.Collections.Generic.List<int>() :
			new System.Collections.Generic.List<int>( sampleCardIDs );
	}
	
	
	/// <summary>
	/// ガチャ情報を設定します
	/// </summary>
	/// <param name="service"></param>
	public static void SetReceiveData(ProtocolService.GetGacyaPrice service)
	{
		// Clearing first means a null or incomplete response leaves an empty list rather than
		// stale entries. Step-up entries are only read when priceInfo is also present.
		_infos.Clear();
		if (service != null && service.response != null && service.response.priceInfo != null)
		{
			if(service.response.stepupPriceInfo != null){
				foreach (var v in service.response.stepupPriceInfo)
				{
					_infos.Add( new S105_GachaInfo((GachaType)v.gachaType, (BuyType)v.buyType, v.price, v.title, v.comment, v.samples, v.stepupGachaId, v.stepupStepId, v.stepCount, v.cardCount, v.innerGachaId) );
				}
			}
			foreach (var v in service.response.priceInfo)
			{
				_infos.Add( new S105_GachaInfo(v.gachaId, (GachaType)v.gachaType, (BuyType)v.buyType, v.price, v.title, v.comment, v.samples) );
			}
		}
	}
}
