/*
 * Holds the row of cards shown in a hand. AttachCard appends a card, gives it a slot position and
 * fills in a cost and type detail overlay. DetachCard removes a card and moves each card after it
 * one slot to the left. Slot positions run along x from headPositon in steps of offset and are
 * written to each card's oldPos. A touchable flag is kept so that cards attached later match the
 * state last set by SetCardTouchEnable or SetCardActive. The list is created only in Start, so
 * cards can be attached only after Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardContainer : MonoBehaviour 
{
	public delegate void OnAddedCard( Card card );

	// ============================================================================ //
	static readonly Color DisabledColor = new Color(0.5f, 0.5f, 0.5f, 1);

	// ============================================================================ //
	[SerializeField]
	private GameObject					_cardDetail;

	// ============================================================================ //
	static readonly Vector3 headPositon = new Vector3(-217.5f,0,0);
	static readonly Vector3			offset = new Vector3(109, 0, 0);

	// ============================================================================ //
	private List<Card>				_cardList;

	// ============================================================================ //
	public OnAddedCard				onAddedCard;

	/// <summary>
	/// Includes reserveCount, so it can exceed the number of cards in cardList.
	/// </summary>
	public int Count
	{
		get { return _cardList.Count + _reserveCount; }
	}

	// ============================================================================ //
	private int						_reserveCount = 0;
	private bool					_touchableCard = true;
	/// <summary>
	/// Stored and returned only; nothing in this class compares Count with it.
	/// </summary>
	private int						_maxCount = 5;

	// ============================================================================ //
	public int maxCount
	{
		get { return _maxCount; }
		set { _maxCount = value; }
	}
	
	public int reserveCount // 確保枚数、表示はされないが、表示はCount/Max枚になるので注意が必要
	{
		get { return _reserveCount; }
		set { _reserveCount = value; }
	}

	// Use this for initialization
	void Start () 
	{
		_cardList = new List<Card>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void AttachCard( Card card )
	{
		// The slot index is the count before adding, so the third card (index 2) gets x = 109 * 2
		// - 217.5 = 0.5.
		card.oldPos = offset * _cardList.Count + headPositon;
		// Reuses an overlay already under the card; otherwise it instantiates the serialized
		// prefab, parents it to the card and copies the prefab's local position and scale, so it
		// sits the same on every card.
		var detail = card.gameObject.GetComponentInChildren<S201_CardDetail>();
		if(detail==null){
			var prefabObj = (GameObject)GameObject.Instantiate( _cardDetail, _cardDetail.transform.position, _cardDetail.transform.rotation);
			detail = prefabObj.GetComponent<S201_CardDetail>();
			prefabObj.transform.parent = card.gameObject.transform;
			prefabObj.transform.localPosition = _cardDetail.transform.localPosition;
			prefabObj.transform.localScale = _cardDetail.transform.localScale;
		}

		if(detail!=null && card.unitData!=null)
		{
			// A favorable unit gets two spaces before the cost and a star after it, e.g. cost 3
			// shows as "  3★".
			string favorableStringL = card.unitData.isFavorable ? "  " : string.Empty;
			string favorableStringR = card.unitData.isFavorable ? "★" : string.Empty;
			string costStr = card.unitData.summonCost.ToString();
			costStr = favorableStringL + costStr + favorableStringR;
			detail.SetCost(costStr);
			detail.SetAtkType(card.unitData.atkType);
			// Both flags are cleared first so a reused overlay loses the marks of its previous
			// unit; a guest then shows only the guest mark, never the leader one.
			detail.IsLeader(false);
			detail.IsGuest(false);

			if(card.unitData.IsGuest){
				detail.IsGuest( card.unitData.IsGuest );
			}else{
				detail.IsLeader( card.unitData.IsLeader );
			}
		}
		card.touchEnabled = _touchableCard;
		// Listeners run before the card joins _cardList, so the list they see does not hold it
		// yet.
		if( onAddedCard != null ) onAddedCard( card );
		_cardList.Add( card );
	}
	
	public void DetachCard( Card card )
	{
		try{
            // Matches by reference, not by value.
            int i = _cardList.FindIndex(0, _cardList.Count, (Card c) => { return c == card; });
            if (i >= 0 && _cardList.Count > i)
            {
                // Each card after the removed one takes the slot to its left, e.g. index 3 moves
                // to x = 109 * 2 - 217.5 = 0.5.
                for (int j = i + 1; j < _cardList.Count; ++j)
                {
                    _cardList[j].oldPos = offset * (j - 1) + headPositon;
                }
            }
            // The detached card keeps its current on-screen local position as oldPos.
            card.oldPos = card.transform.localPosition;
            _cardList.RemoveAt(i);
			
		}catch(System.Exception e){
			// Errors are logged, and in debug builds they are also shown in an alert dialog.
			Debug.LogError(e.Message);
			if(Debug.isDebugBuild)TDSceneManager.instance.ShowAlertDialog( 
			                                                              DialogStyle.AlertDialog, 
			                                                              null, 
			                                                              null, 
			                                                              "[デバッグビルド時メッセージ]\n予期せぬエラー\n" + e.Message,
			                                                              "錯誤",
			                                                              false);
		}
	}

	public void SetDraggable()
	{
		// Only enables dragging, and only for cards already in the list; cards attached later are
		// not changed.
		foreach( Card card in _cardList )
		{
			card.dragable = true;
		}
	}

	public void SetCardTouchEnable( bool value )
	{
		foreach( Card card in _cardList )
		{
			card.touchEnabled = value;
		}
		// Remembered so AttachCard gives later cards the same touch state.
		_touchableCard = value;
	}
	
	public void SetCardActive( bool value )
	{
		foreach( Card card in _cardList )
		{
			card.touchEnabled = value;
			// Besides touch, this tints each card's texture white when active or the half-gray
			// DisabledColor when not; cards without a textureSprite only have their touch state
			// changed.
			if(card.textureSprite!=null){
				if(value)card.textureSprite.renderer.material.color = Color.white;
				else card.textureSprite.renderer.material.color = DisabledColor;
			}
		}
		_touchableCard = value;
	}

	/// <summary>
	/// Returns the live list, so callers that change it skip the slot bookkeeping above.
	/// </summary>
	public List<Card> cardList {
		get { return _cardList; }
	}
}
