using UnityEngine;

/// <summary>
/// S104_DeckListContentのアイテム用のウィジェットです
/// </summary>
public class S104_TableItemWidget : TDUITableItemWidget
{
    /// <summary>
    /// 選択中かどうか
    /// </summary>
    public UISprite selected;

    /// <summary>
    /// 他の機能に使用中
    /// </summary>
    public UISprite used;

    /// <summary>
    /// カードの見た目を動かす
    /// </summary>
    public UICard card;

    /// <summary>
    /// カードを表示するスケールを変更し、縮小アニメーションを防ぐコンポーネント
    /// </summary>
    public TweenScale scale;
    
    /// <summary>
    /// 表示するカード
    /// </summary>
    public TDCardData cardData;

    /// <summary>
    /// カードを表示する処理
    /// </summary>
    public override void SetItemContent(object content)
    {
        cardData = content as TDCardData;
        // Each newly set card restarts the scale tween toward full size.
        scale.to = Vector3.one;
        scale.Reset();
        scale.Play(true);
    }

    /// <summary>
    /// OnEnable時に呼ばれます
    /// </summary>
    public void OnEnable()
    {
        if (cardData != null) {
            // Marks are re-read from the card each frame in Update, since the card's flags can
            // change while it is shown.
            selected.enabled = cardData.uiSelected;
            used.enabled     = cardData.uiUsing;
            // The texture loads only on enable, so a card set while the widget is already enabled
            // is not loaded here.
            card.LoadTexture(cardData, Card.CardSize.M);
        }
    }

    public void Update()
    {
        if (cardData != null) {
            selected.enabled = cardData.uiSelected;
            used.enabled     = cardData.uiUsing;
        }
    }

    /// <summary>
    /// クリック時のイベントハンドラー
    /// </summary>
    private void OnClick()
    {

    }
}
