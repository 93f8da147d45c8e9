/*
 * A cell in the card library table that shows one card's thumbnail, or an unknown mark for empty
 * or unseen slots. The table passes content through SetItemContent. The cardData setter then
 * decides whether the cell really changed and frees the old texture, and Update loads the new
 * thumbnail once per change. Tapping the cell forwards its data to the enclosing
 * UIRoot_S123_CardLibrary as OnTapCard. LibraryData also carries the card's derived attack and HP,
 * which the detail panel uses.
 */
using UnityEngine;

public class S123_LibraryListItemWidget : TDUITableItemWidget
{
    public class LibraryData
    {
        public CardMap map;

        private int _calcAtk;
        private int _calcHp;

        public CardLibraryType type;
        public string createTime;
        
        /// <summary>
        /// Stats start from the base card and rise 10% per evolution step, truncated at each step,
        /// until this card is reached or the chain ends at evolutionId 0. For example, a base atk
        /// of 1000 two steps below this card gives 1000, then 1100, then 1210; an hp of 95 one step
        /// below gives 104.
        /// </summary>
        public LibraryData(int cardId, CardLibraryType type, string createTime)
        {
            map = CardMap.GetCard( cardId );
            var baseMap = CardMap.GetCard( map.baseCardId );
            _calcAtk = baseMap.atk;
            _calcHp = baseMap.hp;
            while( baseMap.cardId != map.cardId && baseMap.evolutionId != 0 )
            {
                baseMap = CardMap.GetCard( baseMap.evolutionId );
                _calcAtk = (int)( _calcAtk * 1.1 );
                _calcHp = (int)( _calcHp * 1.1 );
            }
            this.type = type;
            this.createTime = createTime;
        }

        public int calcAtk
        {
            get { return _calcAtk; }
        }

        public int calcHp
        {
            get { return _calcHp; }
        }
    }

    public UITextureCard card;
    public UISprite unknownMark;
    public UISprite maskSprite;
    public UISprite background;

    private LibraryData _cardData;

    private bool _isDirty;

    public LibraryData cardData
    {
        get { return this._cardData; }
        set
        {
            if( this._cardData != value )
            {
                // A different instance with the same card id and type is ignored, so the old
                // instance and its createTime are kept and no reload happens.
                if( this._cardData == null || value == null
                    || this._cardData.map.cardId != value.map.cardId
                    || this._cardData.type != value.type )
                {
                    this._cardData = value;
                    this._isDirty = true;
                    card.UnloadTexture();
                }
            }
            (card as Component).gameObject.SetActiveRecursively( _cardData != null );
        }
    }

    private void Awake()
    {
        this.gameObject.SetActiveRecursively( false );
    }

    private void Update ()
    {
        if( !_isDirty ) return;
        _isDirty = false;

        // Type None is drawn like an empty slot, with the unknown mark and background instead of a
        // thumbnail.
        if( this._cardData != null && _cardData.type != CardLibraryType.None )
        {
            card.LoadTexture( _cardData.map.cardId, new Vector2( 129, 161 ), Card.CardSize.M, true );
            maskSprite.gameObject.SetActiveRecursively( _cardData.type == CardLibraryType.Encounted );
            unknownMark.gameObject.SetActiveRecursively( false );
            background.gameObject.SetActiveRecursively( false );
        }
        else
        {
            maskSprite.gameObject.SetActiveRecursively( false );
            unknownMark.gameObject.SetActiveRecursively( true );
            background.gameObject.SetActiveRecursively( true );
        }
	}

    public override void SetItemContent( object content )
    {
        // Any other content type is ignored and leaves the cell unchanged.
        if( content is LibraryData || content == null )
        {
            this.cardData = content != null ? content as LibraryData : null;
        }
    }

#region callback
    private void OnClick()
    {
        var view = NGUITools.FindInParents<UIRoot_S123_CardLibrary>( this.gameObject );
        Debug.Log( view );
        if( view != null )
        {
            // DontRequireReceiver means a root without an OnTapCard handler does not raise an
            // error.
            view.SendMessage( "OnTapCard", cardData, SendMessageOptions.DontRequireReceiver );
        }
    }
#endregion
}
