/*
 * A header bar showing the user's level, experience left to the next level, card, orb and friend
 * counts, and vm, all taken from TDDataManager.userData. On start it registers itself with the
 * scene manager, fills the labels, subscribes to onUpdateUserInfo and starts raid-point
 * monitoring. It refreshes again each time it is shown. The level slider is a sprite whose x scale
 * is tweened toward the share of experience gained within the current level.
 */
using UnityEngine;
using System;

public class TDRootHeader : S101_FooterHeaderBasis
{
	#region serialized members

	// ===================================================== //
	// TDRootHeader
	// ===================================================== //

	[SerializeField] UISlicedSprite	_slider_Level;
	[SerializeField] UISlicedSprite	_slider_Act;
	[SerializeField] UILabel		_labelCurrentLevel;
	[SerializeField] UILabel		_labelNextLevel;
	[SerializeField] UILabel		_labelCard;
	[SerializeField] UILabel		_labelOrb;
	[SerializeField] UIButton		_btnOrb;
	[SerializeField] UILabel		_labelFriend;
	[SerializeField] UILabel		_labelVM;
	/// <summary>
	/// The slider's size when full; its x scale is always kept between 0 and this x.
	/// </summary>
	[SerializeField] Vector2		_sliderMaxScale = new Vector2( 140.0f, 12.0f );
	[SerializeField] MonitoringRaidpoint _monitoringRaidPoint;
	#endregion
	
	
	protected override void OnStart()
	{
		TDSceneManager.instance.rootHeader = this;
		ReloadUserInfo();
		TDDataManager.instance.userData.onUpdateUserInfo += OnUpdateUserInfo;
		_monitoringRaidPoint.StartMonitoring();
	}
	
	void OnUpdateUserInfo()
	{
		ReloadUserInfo();
	}
	
	protected override void OnShowStart()
	{
		ReloadUserInfo();
	}

	
	protected override void OnOrbBtnCollider()
	{
		_btnOrb.collider.enabled = true;
	}
	
	protected override void OffOrbBtnCollider()
	{
		_btnOrb.collider.enabled = false;
	}

	void ReloadUserInfo()
	{
		var ud = TDDataManager.instance.userData;
		if( ud != null )
		{
			// Level 100 or above counts as maximum: the next-level label shows --- and the slider
			// target becomes 0.
			bool	isMax			= ud.level >= 100;
			
			_labelCurrentLevel.text = ud.level.ToString();
			_labelNextLevel.text	= ( isMax ) ? "---" : ( ud.nextExp - ud.exp ).ToString();

			_labelCard.text		= string.Format("{0} / {1}", ud.cardData.Count, ud.storageCnt );
			_labelOrb.text		= ud.orbCnt.ToString();
			_labelFriend.text	= string.Format("{0} / {1}",	ud.friends,	ud.maxFriends );
			_labelVM.text		= ud.vm.ToString();

			AdjustLabelSize( _labelCard );
			AdjustLabelSize( _labelVM );
			AdjustLabelSize( _labelFriend );
			
			// Experience at the start of this level is the previous level's nextExp, or 0 at level
			// 1. With 300 there, exp 350 and nextExp 500, the slider shows 50 of 200.
			int	levelExp = ( ud.level > 1 ) ? UserLevelMap.GetUserLevel( ud.level - 1 ).nextExp : 0;
			SetSliderValue( _slider_Level, (isMax) ? 0 : ud.exp - levelExp, ud.nextExp - levelExp );
		}
		else
		{ // 無い時はダミー
			_labelCurrentLevel.text	= "-";
			_labelNextLevel.text	= "-";
			_labelCard.text			= "- / -";
			_labelOrb.text			= "-";
			_labelFriend.text		= "- / -";
			_labelVM.text			= "-";
			_slider_Level.gameObject.SetActiveRecursively( false );
		}
	}

	/// <summary>
	/// Text of up to 7 characters gets scale 23, and each further character lowers it by one; "1200
	/// / 1500" has 11 characters and gets 19.
	/// </summary>
	void AdjustLabelSize( UILabel label )
	{
		if( label.text.Length < 7 )
		{
			label.transform.localScale = new Vector3( 23, 23, 1 );
		}
		else
		{
			var	overLen	= label.text.Length - 7;
			label.transform.localScale = new Vector3( 23 - overLen, 23 - overLen, 1 );
		}
	}

	/// <summary>
	/// Clamps current to max and sets the target width to that fraction of _sliderMaxScale.x, or
	/// the full width when max is 0 or less. An unchanged width returns without a tween. Growing
	/// tweens start from the present width; shrinking tweens start from 0 unless enableTweenReverse
	/// is set. A tween starts after 0.25 s and lasts 1.5 s per full width, so 50 of 200 targets 35
	/// of 140 and takes 0.375 s from empty.
	/// </summary>
	void SetSliderValue( UISlicedSprite slider, float current, float max, bool enableTweenReverse = false )
	{
		if ( max < current ) {
			max = current;
		}
		
		TweenScale tw = slider.gameObject.GetComponent<TweenScale>();
		float		beforeScaleX = slider.transform.localScale.x;
		float		afterScaleX = ( max > 0 ) ? _sliderMaxScale.x * ( current / max ) : _sliderMaxScale.x;
		if ( afterScaleX > _sliderMaxScale.x ) {
			afterScaleX = _sliderMaxScale.x;
		} else if ( afterScaleX < 0.0f ) {
			afterScaleX = 0.0f;
		}

		float useTime = 1.5f * (( Mathf.Abs( afterScaleX - beforeScaleX ) / _sliderMaxScale.x ));

		if ( afterScaleX == 0.0f ) {			
			slider.gameObject.SetActiveRecursively( false );
		}

		if ( beforeScaleX == afterScaleX ) {			
			return;
		}

		if ( enableTweenReverse || afterScaleX > beforeScaleX ) {
			slider.gameObject.SetActiveRecursively( true );
			tw.from	= new Vector3( beforeScaleX, _sliderMaxScale.y, 1 );
			tw.to	= new Vector3( afterScaleX, tw.from.y, tw.from.z );
			tw.delay = 0.25f;
			tw.duration = useTime;
			tw.Reset();
			tw.method = UITweener.Method.EaseInOut;
			tw.Play(true);
		}
		else {
			slider.gameObject.SetActiveRecursively( true );
			tw.from	= new Vector3( 0.0f, _sliderMaxScale.y, 1 );
			tw.to	= new Vector3( afterScaleX, tw.from.y, tw.from.z );
			tw.delay = 0.25f;
			tw.duration = useTime;
			tw.Reset();
			tw.method = UITweener.Method.EaseInOut;
			tw.Play(true);
		}
	}

}
