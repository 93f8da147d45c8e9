/*
 * Shows one card's 3D image on the battle stage, facing the player's stage camera, and animates it
 * as the card enters or leaves the formation. InitializeResouce has to run first, because it
 * stores the player and card data that every later method reads. On the ally side the card listens
 * to the formation's register and unregister events and reacts only to its own seqId. On register
 * it fades in and flies from the matching UI card's screen spot to its stage spot while shrinking
 * from double size. On unregister it fades out, and the _registed flag keeps each animation from
 * repeating.
 */
using UnityEngine;
using SmoothMoves;

public class Tutorial_DominionBattle_StageCard : MonoBehaviour
{
    #region inspector serialize
    /// <summary>
    /// Child object that holds the billboard, look-at and tween components; the methods below fetch
    /// them from here.
    /// </summary>
    [SerializeField] private GameObject _imageLayer;
    [SerializeField] private UITexture _texture_Front;
    [SerializeField] private UITexture _texture_Back;
    #endregion

    #region private members
    /// <summary>
    /// Cached in Awake, so InitializeEnemyEditFormation and the register handler need Awake to have
    /// run first.
    /// </summary>
    private ReversibleBillboard _reversibleBillboard;
    private Tutorial_DominionBattle_Player _player;
    #endregion

    #region properties
    public TDCardData cardData { get; private set; }
    #endregion


    #region private members
    /// <summary>
    /// True from a matching register event until the matching unregister; it stops the fly-in from
    /// replaying if register fires again for this card.
    /// </summary>
    private bool _registed;
    #endregion

    private void Awake()
    {
        _reversibleBillboard = _imageLayer.GetComponent<ReversibleBillboard>();
    }

    /// <summary>
    /// Both textures stay hidden until FadeIn or a register event turns them on.
    /// </summary>
    public void InitializeResouce(Tutorial_DominionBattle_Player player, TDCardData cardData)
    {
        this.cardData = cardData;
        _player = player;
        // Only the front texture is loaded, by cardId at size M; the back keeps whatever texture
        // it already has.
        _texture_Front.mainTexture = player.resource.loader.GetAsset<Texture2D>(TDAssetName.GetCardTexture(cardData.cardId, Card.CardSize.M));
        _texture_Front.enabled = false;
        _texture_Back.enabled = false;

        _imageLayer.GetComponent<ReversibleBillboard>().viewCamera = _player.stageCamera;
        _imageLayer.GetComponent<LookAtCamera>().target = _player.stageCamera;
    }

    /// <summary>
    /// All stage cards can subscribe to the same formation events, because the handlers ignore any
    /// seqId but their own.
    /// </summary>
    public void InitializeAllyEditFormation()
    {
        _imageLayer.GetComponent<ReversibleBillboard>().viewCamera = _player.stageCamera;
        _player.formation.onRegistedFormationEvent += OnRegistedAllyFormation;
        _player.formation.onUnregistedFormationEvent += OnUnregistedAllyFormation;
    }

    public void InitializeEnemyEditFormation()
    {
        _reversibleBillboard.viewCamera = _player.stageCamera;
        int[] placement = Tutorial_DominionBattle_Resource.GetPlacement(cardData.seqId, _player.resource.enemyFormationSepMap);

        int cellIndex = _player.enemyGrid.GetCellIndexY(placement[2]);
        // Enemy cards use a fixed back-facing direction for LookAtCamera.
        _imageLayer.GetComponent<LookAtCamera>().direction = Vector3.back;
    }

    public void FadeIn(float duration)
    {
        _texture_Front.enabled = true;
        _texture_Back.enabled = true;
        TweenAlphaChildren tweenAlpha = _imageLayer.GetComponent<TweenAlphaChildren>();
        tweenAlpha.from = 0f;
        tweenAlpha.to = 1f;
        tweenAlpha.delay = 0;
        // The span from 0 to 1 is 1, so the fade lasts exactly duration seconds.
        tweenAlpha.duration = duration * (tweenAlpha.to - tweenAlpha.from);
        tweenAlpha.method = UITweener.Method.EaseIn;
        // Reset rewinds the tween so Play starts again from the from value instead of resuming a
        // previous fade.
        tweenAlpha.Reset();
        tweenAlpha.Play(true);
    }

    public void FadeOut(float duration)
    {
        TweenAlphaChildren tweenAlpha = _imageLayer.GetComponent<TweenAlphaChildren>();
        tweenAlpha.from = 1f;
        tweenAlpha.to = 0f;
        tweenAlpha.delay = 0;
        tweenAlpha.duration = duration * (tweenAlpha.from - tweenAlpha.to);
        tweenAlpha.method = UITweener.Method.EaseOut;
        tweenAlpha.Reset();
        tweenAlpha.Play(true);
    }

    public void ReverseImage(float duration)
    {
        // LookAtCamera is switched off so that only the rotation tween turns the layer; it is not
        // switched back on here.
        _imageLayer.GetComponent<LookAtCamera>().enabled = false;
        Vector3 rot = _imageLayer.transform.localRotation.eulerAngles;
        // Example: local Euler (30, 0, 0) becomes (-150, -180, 0), which turns the image over to
        // its other face.
        rot.x -= 180f;
        rot.y -= 180f;
        TweenRotation.Begin(_imageLayer, duration, Quaternion.Euler(rot));
    }

    private void OnRegistedAllyFormation(TDCardData cardData)
    {
        if (this.cardData.seqId != cardData.seqId)
            return;

        Tutorial_DominionBattle_Unit unit = Tutorial_DominionBattle_Resource.GetUnit(cardData.seqId, _player.resource.allyUnits);
        int cellIndex = _player.allyGrid.GetCellIndexY(_player.formation.GetRegistedIndex(cardData.seqId));

        // These steps run on every matching register event, including repeats; only the block
        // below is one-shot.
        _imageLayer.SetActiveRecursively(true);

        _reversibleBillboard.ReloadReversible(true);
        transform.localScale = Vector3.one;

        if (!_registed)
        {
            _registed = true;
            _texture_Front.enabled = true;
            _texture_Back.enabled = true;

            TweenAlphaChildren tweenAlpha = _imageLayer.GetComponent<TweenAlphaChildren>();
            FadeIn(0.2f);

            Tutorial_DominionBattle_UICard uiCard = Tutorial_DominionBattle_Resource.GetUICard(cardData.seqId, _player.resource.allyUICards);

            TweenPosition tweenPosition = _imageLayer.GetComponent<TweenPosition>();

            // The UI card's position goes to the screen through the main camera, then back into
            // stage space. The depth used is the vertical gap between the layer and the stage
            // camera: camera y 10 and layer y 0 give depth 10. The stage card therefore starts
            // right under the UI card on screen.
            Vector3 screenPoint = Camera.mainCamera.WorldToScreenPoint(uiCard.transform.position);
            Vector3 world = _player.stageCamera.ScreenToWorldPoint(
                new Vector3(screenPoint.x, screenPoint.y, Mathf.Abs(_imageLayer.transform.position.y - _player.stageCamera.transform.position.y)));
            
            tweenPosition.from = _imageLayer.transform.InverseTransformPoint(world);
            // The start point is in the layer's own space with y flattened, so the card slides in
            // its plane to local zero.
            tweenPosition.from.y = 0;
            tweenPosition.to = Vector3.zero;
            tweenPosition.delay = 0f;
            tweenPosition.duration = 0.5f;
            tweenPosition.method = UITweener.Method.EaseIn;
            tweenPosition.Reset();
            tweenPosition.Play(true);

            TweenScale tweenScale = _imageLayer.GetComponent<TweenScale>();
            // Scale goes from twice size to normal in the same 0.5 s as the move, so the card
            // shrinks as it lands.
            tweenScale.from = new Vector3(2f, 2f, 1f);
            tweenScale.to = Vector3.one;
            tweenScale.delay = 0f;
            tweenScale.duration = 0.5f;
            tweenScale.method = UITweener.Method.EaseIn;
            tweenScale.Reset();
            tweenScale.Play(true);
        }
    }

    private void OnUnregistedAllyFormation(TDCardData cardData)
    {
        if (this.cardData.seqId != cardData.seqId)
            return;

        // Only a registered card fades out, so a second unregister for the same card does nothing.
        if (_registed)
        {
            _registed = false;
            _texture_Front.enabled = false;
            _texture_Back.enabled = false;

            TweenAlphaChildren tweenAlpha = _imageLayer.GetComponent<TweenAlphaChildren>();
            tweenAlpha.from = tweenAlpha.alpha;
            tweenAlpha.to = 0f;
            tweenAlpha.duration = 0.5f * (tweenAlpha.to - tweenAlpha.from);
            tweenAlpha.Reset();
            tweenAlpha.Play(true);
        }
    }
}
