/*
 * Shows and hides a speech balloon built from an arrow sprite, a background sprite, a body sprite
 * and a label. ShowBalloon sets the text, sizes the parts from the measured label and chains two
 * NGUI scale tweens: the arrow grows first, then the background unfolds, and the background
 * tween's finish callback reveals the body and label. HideBalloon either tweens the background and
 * then the arrow down before a finish callback deactivates the object, or does all of that at
 * once. _isShowBalloon lets HideBalloon act only after a show.
 */
using UnityEngine;

/// <summary>
/// ナビキャラフキダシ処理
/// </summary>
public class NaviCharacterBalloon : MonoBehaviour
{
	[SerializeField]
	private UISprite _sprite_Balloon_Arrow = null;

	[SerializeField]
	private UISprite _sprite_Balloon_Body = null;

	[SerializeField]
	private UISprite _sprite_Balloon_Bg = null;

	[SerializeField]
	private UILabel _label_Balloon = null;

	/// <summary>
	/// Set by ShowBalloon and cleared by HideBalloon; while it is false, HideBalloon returns at
	/// once.
	/// </summary>
	private bool _isShowBalloon = false;

	/// <summary>
	/// フキダシ表示処理
	/// </summary>
	public void ShowBalloon( string text, int dir = 1 )
	{
		// Repeating the text already on the label, or passing null or empty text, changes nothing;
		// HideBalloon clears the label text, so the same text can be shown again after a hide.
		if( _label_Balloon.text == text || string.IsNullOrEmpty( text ) )
		{
			return;
		}

		gameObject.SetActiveRecursively( true );
		_label_Balloon.enabled = true;

		_label_Balloon.text = text;

		// Label size in its parent's units; balloonSizeX keeps this unpadded width for placing the
		// label at the end.
		Vector3 balloonSize = Vector3.Scale( _label_Balloon.relativeSize, _label_Balloon.cachedTransform.localScale );
		Vector3 localPos;
		float balloonSizeX = balloonSize.x;

		//吹き出し矢印のアニメーション
		TweenScale arrow_scale_tween = _sprite_Balloon_Arrow.GetComponent<TweenScale>();
		arrow_scale_tween.from = new Vector3( 1, 1, 1 );
		// A negative dir mirrors the arrow horizontally and dir 0 falls back to 28, so dir -1
		// targets a scale of (-28, 22, 1).
		arrow_scale_tween.to = new Vector3( ( dir != 0 ) ? ( dir * 28 ) : 28, 22, 1 );
		arrow_scale_tween.delay = 0;
		arrow_scale_tween.duration = 0.2f;
		arrow_scale_tween.Reset();
		arrow_scale_tween.onFinished = null;
		arrow_scale_tween.Play( true );

		//矢印のポジション設定
		balloonSize.x += 60;
		balloonSize.y += 80;

		localPos = _sprite_Balloon_Arrow.gameObject.transform.localPosition;
		// The arrow sits opposite the side dir points to: dir 1 gives x -28.
		localPos.x = -dir * 28;
		_sprite_Balloon_Arrow.gameObject.transform.localPosition = localPos;

		//吹き出し背景を移動
		float posX = 0;
		// Widths beyond 400 push the background further to the side: a 380-wide label pads to 440,
		// posX becomes 40, and with dir 1 the background sits at x -60.
		if( balloonSize.x > 400.0f )
		{
			posX = ( balloonSize.x - 400.0f );
		}
		localPos = _sprite_Balloon_Bg.gameObject.transform.localPosition;
		localPos.x = -dir * ( 20 + posX );
		_sprite_Balloon_Bg.gameObject.transform.localPosition = localPos;

		TweenScale bg_scale_tween = _sprite_Balloon_Bg.GetComponent<TweenScale>();
		bg_scale_tween.from = new Vector3( balloonSize.x, 0, 1 );
		bg_scale_tween.to = balloonSize;
		// The 0.2 s delay matches the arrow tween's duration, so the background grows from zero
		// height to the padded size only after the arrow has finished.
		bg_scale_tween.delay = 0.2f;
		bg_scale_tween.duration = 0.1f;
		bg_scale_tween.Reset();
		bg_scale_tween.onFinished = new UITweener.OnFinished( OnShowBalloonFinished );
		bg_scale_tween.Play( true );

		//念のため、もう一度スケール設定
		_sprite_Balloon_Bg.gameObject.transform.localScale = Vector3.zero;
		_sprite_Balloon_Body.gameObject.transform.localScale = balloonSize;
		_sprite_Balloon_Body.gameObject.transform.localPosition = _sprite_Balloon_Bg.gameObject.transform.localPosition;

		//スプライトを表示して、テキストを非表示
		_sprite_Balloon_Arrow.enabled = true;
		_sprite_Balloon_Bg.enabled = true;
		_sprite_Balloon_Body.enabled = false;
		_label_Balloon.enabled = false;

		_isShowBalloon = true;

		//ボディに合わせてテキストをレイアウト
		localPos = _label_Balloon.transform.localPosition;
		// Places the label half the unpadded text width to the left of the body's x position.
		localPos.x = _sprite_Balloon_Body.gameObject.transform.localPosition.x - balloonSizeX / 2.0f;
		_label_Balloon.gameObject.transform.localPosition = localPos;
	}

	/// <summary>
	/// フキダシ非表示
	/// </summary>
	public void HideBalloon( bool isAnimation )
	{
		if( !_isShowBalloon )
		{
			return;
		}

		_label_Balloon.text = string.Empty;

		_isShowBalloon = false;

		_sprite_Balloon_Body.enabled = false;

		// Animated hide: the background shrinks to zero over 0.25 s, then the arrow's height
		// collapses over 0.1 s, and OnHideBalloonFinished deactivates the object.
		if( isAnimation == true )
		{
			_sprite_Balloon_Bg.enabled = true;
			_label_Balloon.enabled = false;

			TweenScale scale_tween = _sprite_Balloon_Bg.GetComponent<TweenScale>();
			scale_tween.from = _sprite_Balloon_Bg.gameObject.transform.localScale;
			scale_tween.to = Vector3.zero;
			scale_tween.delay = 0;
			scale_tween.duration = 0.25f;
			scale_tween.onFinished = null;
			scale_tween.Reset();
			scale_tween.Play( true );

			scale_tween = _sprite_Balloon_Arrow.GetComponent<TweenScale>();
			scale_tween.from = _sprite_Balloon_Arrow.gameObject.transform.localScale;
			scale_tween.to = new Vector3( _sprite_Balloon_Arrow.gameObject.transform.localScale.x, 0, 1 );
			scale_tween.delay = 0.25f;
			scale_tween.duration = 0.1f;
			scale_tween.onFinished = new UITweener.OnFinished( OnHideBalloonFinished );
			scale_tween.Reset();
			scale_tween.Play( true );
		}
		else
		{
			_label_Balloon.text = string.Empty;

			// Disabling both tweens stops a show or hide tween that is still running, so it cannot
			// finish and fire its callback after this immediate hide.
			_sprite_Balloon_Bg.GetComponent<TweenScale>().enabled = false;
			_sprite_Balloon_Arrow.GetComponent<TweenScale>().enabled = false;

			_sprite_Balloon_Bg.gameObject.transform.localScale = Vector3.zero;
			_sprite_Balloon_Arrow.gameObject.transform.localScale = new Vector3( _sprite_Balloon_Arrow.gameObject.transform.localScale.x, 0, 1 );

			_sprite_Balloon_Bg.enabled = false;
			_sprite_Balloon_Arrow.enabled = false;

			gameObject.SetActiveRecursively( false );
		}
	}

	/// <summary>
	/// 吹き出し出現終わり
	/// </summary>
	private void OnShowBalloonFinished( UITweener tweener )
	{
		// Runs only when the background show tween completes.
		_sprite_Balloon_Body.enabled = true;
		_label_Balloon.enabled = true;
	}

	/// <summary>
	/// 吹き出し消失終わり
	/// </summary>
	private void OnHideBalloonFinished( UITweener tweener )
	{
		_sprite_Balloon_Bg.enabled = false;
		_sprite_Balloon_Arrow.enabled = false;

		gameObject.SetActiveRecursively( false );
	}
}
