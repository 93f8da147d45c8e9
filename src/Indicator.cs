using UnityEngine;
using System.Collections;

/// <summary>
/// 通信・読み込みインジケーター
/// TDSceneManager holds one. ShowIndicator activates it and raises onShow; HideIndicator deactivates
/// it and raises onHide (the scene manager blocks input between the two). Callers set progress as
/// they go; the bar follows it at a fixed speed, and WaitForProgressComplete waits until the bar has
/// caught up.
/// </summary>
public class Indicator : MonoBehaviour
{
	public enum Mode
	{
		Loading,	// 読み込み中
		Connecting,	// 通信中
	}

	public delegate void IndicatorEvent(Indicator indicator);
	public event IndicatorEvent onShow;
	public event IndicatorEvent onHide;

	[SerializeField]
	private GameObject	_loading;		// 読み込み中表示
	[SerializeField]
	private GameObject	_connecting;	// 通信中表示
	[SerializeField]
	private UISlider	_progressBar;	// 進捗バー
	[SerializeField]
	private UILabel		_progressLabel;	// 進捗の数値 ("50%" or "3/10")

	/// <summary>
	/// Bar speed in whole bars per second: an empty bar fills in 0.5 s.
	/// </summary>
	private const float	ProgressSpeed	= 2f;

	private bool					_isShow			= false;
	private IndicatorProgressType	_progressType	= IndicatorProgressType.Percentage;
	private float					_progress		= 0f;
	private float					_finishProgress	= 1f;
	private float					_displayRate	= 0f;

	public IndicatorPosition position { get; set; }

	/// <summary>
	/// Percentage: a rate from 0 to 1. Count: the number done, out of finishProgress.
	/// </summary>
	public float progress
	{
		get { return _progress; }
		set
		{
			_progress	= value;
			// A bar never runs backwards: a lower value is shown at once.
			if(rate < _displayRate) { _displayRate = rate; }
			UpdateView();
		}
	}

	/// <summary>
	/// The progress value that completes the bar. ShowIndicator resets it to 1; Count callers set
	/// it to their total after showing.
	/// </summary>
	public float finishProgress
	{
		get { return _finishProgress; }
		set
		{
			_finishProgress	= value;
			if(rate < _displayRate) { _displayRate = rate; }
			UpdateView();
		}
	}

	private float rate
	{
		get { return _finishProgress > 0f ? Mathf.Clamp01(_progress / _finishProgress) : 1f; }
	}

	/// <summary>
	/// isShowProgress shows the bar; isShowProgressValue also shows the value as text. Showing an
	/// indicator that is already shown only changes its settings and raises no second onShow.
	/// The returned coroutine ends once the indicator is on screen.
	/// </summary>
	public Coroutine ShowIndicator(Mode mode, IndicatorPosition position = IndicatorPosition.Center, IndicatorProgressType progressType = IndicatorProgressType.Percentage, bool isShowProgress = false, bool isShowProgressValue = false)
	{
		bool wasShow		= _isShow;
		_isShow				= true;
		this.position		= position;
		_progressType		= progressType;
		_progress			= 0f;
		_finishProgress		= 1f;
		_displayRate		= 0f;

		gameObject.SetActiveRecursively(true);
		if(_loading != null) { _loading.SetActiveRecursively(mode == Mode.Loading); }
		if(_connecting != null) { _connecting.SetActiveRecursively(mode == Mode.Connecting); }
		if(_progressBar != null) { _progressBar.gameObject.SetActiveRecursively(isShowProgress); }
		if(_progressLabel != null) { _progressLabel.gameObject.SetActiveRecursively(isShowProgress && isShowProgressValue); }
		UpdateView();

		if(!wasShow && onShow != null) { onShow(this); }
		return StartCoroutine(CoWaitShown());
	}

	private IEnumerator CoWaitShown()
	{
		yield return 0;
	}

	public void HideIndicator()
	{
		if(!_isShow) { return; }
		_isShow	= false;
		gameObject.SetActiveRecursively(false);
		if(onHide != null) { onHide(this); }
	}

	/// <summary>
	/// Waits until the bar shows the current progress, then waitTime seconds more. Ends at once
	/// when the indicator is hidden.
	/// </summary>
	public Coroutine WaitForProgressComplete(float waitTime = 0f)
	{
		if(!gameObject.active) { return null; }
		return StartCoroutine(CoWaitForProgressComplete(waitTime));
	}

	private IEnumerator CoWaitForProgressComplete(float waitTime)
	{
		while(_isShow && _displayRate < rate)
		{
			yield return 0;
		}
		if(waitTime > 0f)
		{
			yield return new WaitForSeconds(waitTime);
		}
	}

	private void Update()
	{
		if(_displayRate < rate)
		{
			_displayRate	= Mathf.Min(rate, _displayRate + ProgressSpeed * Time.deltaTime);
			UpdateView();
		}
	}

	private void UpdateView()
	{
		if(_progressBar != null)
		{
			_progressBar.sliderValue	= _displayRate;
		}
		if(_progressLabel != null)
		{
			_progressLabel.text	= _progressType == IndicatorProgressType.Count
				? string.Format("{0}/{1}", Mathf.RoundToInt(_displayRate * _finishProgress), Mathf.RoundToInt(_finishProgress))
				: string.Format("{0}%", Mathf.RoundToInt(_displayRate * 100f));
		}
	}
}
