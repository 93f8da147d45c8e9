/*
 * A large library card that zooms in and back out when toggled. Awake stores the from/to values
 * authored on the scale, position and rotation tweeners, because tweenZoom and tweenReset
 * overwrite those fields on each run to play forward or in reverse. Each run blocks scene input
 * and sets a busy flag, and both are cleared only when the rotation tween finishes. Calls made
 * mid-animation, or while zoom is disabled, are therefore ignored. Texture loading also shows the
 * card's reverse side until the image has loaded.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class S123_LibraryDetailCard : UICard
{
    [SerializeField]
    private TweenRotation _tweenRotation;
    [SerializeField]
    private TweenPosition _tweenPosition;
    [SerializeField]
    private UISprite _cardReverseSprite;

    private Vector3 _tweenRotationFrom;
    private Vector3 _tweenRotationTo;
    private Vector3 _tweenScaleFrom;
    private Vector3 _tweenScaleTo;
    private Vector3 _tweenPositionFrom;
    private Vector3 _tweenPositionTo;

    private bool _isTweening;
    private bool _isZooming;

    /// <summary>
    /// Set by S123_CardDetail from the card's library type; when false, both tween methods return
    /// immediately.
    /// </summary>
    private bool _isEnabledZoom = true;

    public bool isEnabledZoom
    {
        get { return _isEnabledZoom; }
        set { _isEnabledZoom = value; }
    }

    private void Awake()
    {
        this.size = Card.CardSize.X;

        // These values must be captured before any tween method runs, since after a run the
        // tweeners' from/to may hold swapped values.
        _tweenRotationFrom = _tweenRotation.from;
        _tweenRotationTo = _tweenRotation.to;

        _tweenScaleFrom = this.tweenScale.from;
        _tweenScaleTo = this.tweenScale.to;

        _tweenPositionFrom = this._tweenPosition.from;
        _tweenPositionTo = this._tweenPosition.to;
    }


    public void switchZoom()
    {
        // _isZooming flips as soon as a tween starts, so a second toggle during the animation
        // calls the opposite method, which the busy check then drops.
        if( _isZooming )
        {
            this.tweenReset();
        }
        else
        {
            this.tweenZoom();
        }
    }

    private void OnEnabled()
    {
        this.transform.localScale = this._tweenScaleFrom;
        this.transform.localRotation = new Quaternion( _tweenRotationFrom.x, _tweenRotationFrom.y, _tweenRotationFrom.z, this.transform.localRotation.w );
        this.transform.localPosition = this._tweenPositionFrom;
    }

    public override void tweenReset()
    {
        if( !_isEnabledZoom || _isTweening ) return;
        _isTweening = true;
        _isZooming = false;

        // Input stays blocked until OnFinishedTween runs. That callback is hooked to the rotation
        // tween alone, so the rotation's duration sets how long the block lasts.
        TDSceneManager.instance.BlockControl( true );
        this.tweenScale.from = _tweenScaleTo;
        this.tweenScale.to = _tweenScaleFrom;
        this.tweenScale.Reset();
        this.tweenScale.Play( true );

        _tweenPosition.from = this._tweenPositionTo;
        _tweenPosition.to = this._tweenPositionFrom;
        _tweenPosition.Reset();
        _tweenPosition.Play( true );

        _tweenRotation.from = _tweenRotationTo;
        _tweenRotation.to = _tweenRotationFrom;
        _tweenRotation.Reset();
        _tweenRotation.Play( true );

        _tweenRotation.onFinished = OnFinishedTween;
    }

    public override void tweenZoom()
    {
        if( !_isEnabledZoom || _isTweening ) return;
        _isTweening = true;
        _isZooming = true;

        TDSceneManager.instance.BlockControl( true );
        this.tweenScale.from = _tweenScaleFrom;
        this.tweenScale.to = _tweenScaleTo;
        this.tweenScale.Reset();
        this.tweenScale.Play( true );

        _tweenPosition.from = _tweenPositionFrom;
        _tweenPosition.to = _tweenPositionTo;
        _tweenPosition.Reset();
        _tweenPosition.Play( true );

        _tweenRotation.from = this._tweenRotationFrom;
        _tweenRotation.to = this._tweenRotationTo;
        _tweenRotation.Reset();
        _tweenRotation.Play( true );

        _tweenRotation.onFinished = OnFinishedTween;
    }

    void OnFinishedTween( UITweener tween )
    {
        _isTweening = false;
        TDSceneManager.instance.BlockControl( false );
    }

    public override Coroutine LoadTexture( int id, Card.CardSize size = Card.CardSize.M, bool detachPrevImage = false )
    {
        // Shows the reverse side while the image loads.
        reverse.gameObject.SetActiveRecursively( true );
        return base.LoadTexture( id, size, detachPrevImage );
    }

    protected override void OnLoadTexture( Object assetBundle, object data = null )
    {
        base.OnLoadTexture( assetBundle, data );
        // The reverse side is hidden only once the base class reports the load complete; otherwise
        // it stays visible.
        reverse.gameObject.SetActiveRecursively( isLoadComplete == false );
    }
}
