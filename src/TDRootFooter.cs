/*
 * Footer bar built on the shared header and footer base that also scrolls a news ticker. Each time
 * the ticker tween finishes, OnFeedTweenPositionFinished rebuilds the label from feed and event
 * titles sorted by date and restarts a TweenPositionX that carries the label until it is fully
 * past the opposite side at a fixed speed. The ticker is hidden while the footer slides in and
 * started when the slide ends; it pauses when the application loses focus. Input is blocked for
 * the whole hide slide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フッタ
/// </summary>
public class TDRootFooter : S101_FooterHeaderBasis
{		
	// ========================================================================= //
	// データメンバ
	// ========================================================================= //
	private bool prevFocus = false;
	[SerializeField]
	private UILabel _label_Feed = null;
	[SerializeField]
	private TweenPositionX _feedTweener = null;
	[SerializeField]
	private float _feedPixelPerSec = 5.0f;

	private List<FeedInfo> _feeds = new List<FeedInfo>();

	private class FeedInfo{
		public int priority{get; private set; }
		public int loop{get; private set; }
		public string text{get; private set; }
	}

	private class TDNotice
	{
		public string text;
		public DateTime date;
		public TDNotice( string text, DateTime date )
		{
			this.text = text;
			this.date = date;
		}
	}

	/// <summary>
	/// メインループ前の初期化（一度だけ行うもの）
	/// </summary>
	protected override void OnStart()
	{
		TDSceneManager.instance.rootFooter = this;
	}
	
	public void OnApplicationFocus( bool focus )
	{
		// Acts only on a change of focus: gaining focus restarts the scroll with the current text
		// without rebuilding it, and losing focus pauses the tween.
		if( focus == true && prevFocus == false )
		{
			TweenPositionX tw = _feedTweener;
			float labelW = _label_Feed.relativeSize.x * _label_Feed.transform.localScale.x;
			tw.to = -tw.from - labelW;
			tw.delay = 1.0f;
			tw.duration = ( (tw.from*2) +labelW ) / (_feedPixelPerSec * _label_Feed.transform.localScale.x);
			tw.Reset();
			tw.onFinished = OnFeedTweenPositionFinished;
			tw.Play( true );
			_feedTweener.enabled = true;
		}else if( focus == false && prevFocus == true ){
			_feedTweener.enabled = false;
		}
		
		prevFocus = focus;
	}

	protected override void OnShowStart()
	{
		_label_Feed.gameObject.SetActive(false);
	}

	protected override void OnShowFinished()
	{
		_label_Feed.gameObject.SetActive(true);
		// Calling the finish handler directly builds the text and starts the first scroll cycle.
		OnFeedTweenPositionFinished(_label_Feed.GetComponent<TweenPositionX>());
	}

	protected override void OnHideStart()
	{
		// Released in OnHideFinished once the hide slide has ended.
		TDSceneManager.instance.BlockControl(true);
		base.OnHideStart();
	}

	protected override void OnHideFinished()
	{
		base.OnHideFinished();
		TDSceneManager.instance.BlockControl(false);
	}

	public override void SetEnableFooterButton(bool enable)
	{
		foreach(UIButton button in footerButtons)
		{
			button.enabled = enable;
		}
	}

	[SerializeField]
	private List<UIButton> footerButtons= new List<UIButton>();

	// ========================================================================= //
    // イベントハンドラ
    // ========================================================================= //
	private void OnFeedTweenPositionFinished(UITweener tweener)
	{
		TweenPositionX tween = (TweenPositionX)tweener;
		
		List<TDFeedData> feeds = TDDataManager.instance.feedData;
		List<TDEventData> events = TDDataManager.instance.eventData;
		
		List<TDNotice> notices = new List<TDNotice>();

		foreach( var feed in feeds )
		{
			notices.Add( new TDNotice( feed.title, feed.date ) );
		}

		foreach( var event_item in events )
		{
			notices.Add( new TDNotice( event_item.title, event_item.startDate ) );
		}

		// Oldest first; feeds are ordered by their date and events by their start date.
		notices.Sort( (TDNotice a, TDNotice b) =>
						{
							return a.date.CompareTo( b.date );
						}
					);

		_label_Feed.text = string.Empty;
		for( int i = 0; i < notices.Count; i++ )
		{
			// Titles are joined with ten spaces, including after the last one; with no feeds or
			// events the label stays empty.
			_label_Feed.text += notices[i].text + "          ";
		}
		
		float labelW = _label_Feed.relativeSize.x * _label_Feed.transform.localScale.x;
		// With from 300, a label 600 wide, _feedPixelPerSec 5 and scale 1, the label travels from
		// 300 to -900, so the duration is (600 + 600) / 5 = 240 s.
		tween.to = -tween.from - labelW;
		tween.delay = 1.0f;
		tween.duration = ( (tween.from*2) +labelW ) / (_feedPixelPerSec * _label_Feed.transform.localScale.x);
		tween.Reset();
		// Re-registering this handler makes the ticker loop, refreshing its text on every pass.
		tween.onFinished = OnFeedTweenPositionFinished;
		tween.Play( true );

	}
}
