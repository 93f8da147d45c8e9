/*
 * Animates a UIPanel's clip range toward a target, moving each of its four components by a fixed
 * step per frame in LateUpdate. OpenTo and OpenFromTo set the step, the direction of each
 * component and the end callback; LateUpdate clamps each component on arrival, hides the vertical
 * scroll bar while moving, and on the frame the whole range matches restores the scroll bars and
 * fires the callback. Stop ends the animation early.
 */
using System;

using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class OpenAnimationPanel : MonoBehaviour
{
	private enum _Direction
	{
		NONE,
		TO_LARGER,		// left, bottom
		TO_SMALLER,		// right, top
	}

	public delegate void OnEndAnimation();

	private UIPanel _panel = null;
	private UIDraggablePanel _dragPanel = null;

	private bool _isAnimating = false;
	private OnEndAnimation _onEndAnimation;

	private Vector4 _delta = Vector4.zero;
	private Vector4 _targetRange = Vector4.zero;
	/// <summary>
	/// One entry per clip range component, x, y, z, w in order; tells LateUpdate which side of the
	/// target counts as arrived.
	/// </summary>
	private _Direction[] _directions = new _Direction[4];

	/// <summary>
	/// 現在のパネルの窓サイズを返す.
	/// xは左, yは下, zは右, wは上 の座標を持つ.
	/// </summary>
	/// <returns>窓サイズ</returns>
	public Vector4 currentClipRange
	{
		get
		{
			return _panel.clipRange;
		}
	}

	public bool isAnimating
	{
		get
		{
			return _isAnimating;
		}
	}

	/// <summary>初期化処理</summary>
	void Awake()
	{
		_panel = GetComponent<UIPanel>();
		_dragPanel = GetComponent<UIDraggablePanel>();
	}
	
	/// <summary>後処理</summary>
	void LateUpdate()
	{
		if (_isAnimating == false)
		{
			return;
		}

		Vector4 newClipRange = _panel.clipRange;
		Vector4 clipRange = _targetRange;
		newClipRange += _delta;
		// A component that passes its target is set to it; one with zero step counts as TO_SMALLER
		// and is pinned on the first frame.
		if (_directions[0] == _Direction.TO_SMALLER ? newClipRange.x <= clipRange.x : clipRange.x <= newClipRange.x)
		{
			newClipRange.x = clipRange.x;
		}
		if (_directions[1] == _Direction.TO_SMALLER ? newClipRange.y <= clipRange.y : clipRange.y <= newClipRange.y)
		{
			newClipRange.y = clipRange.y;
		}
		if (_directions[2] == _Direction.TO_SMALLER ? newClipRange.z <= clipRange.z : clipRange.z <= newClipRange.z)
		{
			newClipRange.z = clipRange.z;
		}
		if (_directions[3] == _Direction.TO_SMALLER ? newClipRange.w <= clipRange.w : clipRange.w <= newClipRange.w)
		{
			newClipRange.w = clipRange.w;
		}

		_panel.clipRange = newClipRange;

		// スクロールバーを消す
		if (_dragPanel != null && _dragPanel.verticalScrollBar != null)
		{
			_dragPanel.verticalScrollBar.alpha = 0f;
		}

		// 一致で開きを終了
		if (clipRange.Equals(newClipRange) == true)
		{
			_isAnimating = false;
			if (_dragPanel != null)
			{
				_dragPanel.UpdateScrollbars(false);
			}
			if (_onEndAnimation != null)
			{
				_onEndAnimation();
			}

			// Cleared after the call so the callback fires only once.
			_onEndAnimation = null;
		}
	}


	/// <summary>
	/// panelの窓を開く.
	/// xは左, yは下, zは右, wは上 の座標を持つ.
	/// 引数のfromが未指定の時, 現在の窓位置から開く.
	/// </summary>
	/// <param name="from">開始時の窓位置</param>
	/// <param name="to">終了時の窓位置</param>
	/// <param name="duration">開く時間</param>
	public void OpenFromTo(Vector4 from, Vector4 to, float duration = 1f, OnEndAnimation callback = null)
	{
		// When from equals to, the callback runs at once and the clip range is left as it is, even
		// if it differs from from.
		if(from.Equals(to))
		{
			if(callback != null)
			{
				callback.Invoke();
			}
			return;
		}

		_panel.clipRange = from;
		OpenTo(to, duration, callback);
	}

	/// <summary>
	/// panelの窓を開く。
	/// </summary>
	/// <param name="range">終了時の窓位置</param>
	/// <param name="duration">開く時間</param>
	public void OpenTo(Vector4 range, float duration = 1f, OnEndAnimation callback = null)
	{
		// With clipping off, or the range already at the target, nothing animates and the callback
		// runs immediately.
		if(_panel.clipping == UIPanel.ClippingStyle.None || range.Equals(_panel.clipRange))
		{
			if(callback != null)
			{
				callback.Invoke();
			}
			return;
		}

		if(duration > 0f)
		{
			// ドラッグスクロール位置をリセットしとく
			if(_dragPanel != null)
			{
				_dragPanel.SetDragAmount(0f, 0f, true);
			}

			_targetRange = range;
			// The step assumes one frame per 1/targetFrameRate seconds: moving x by 100 over 1
			// second at 30 fps adds about 3.33 per frame, about 30 frames.
			_delta = (_targetRange - _panel.clipRange) / duration / Application.targetFrameRate;

			_directions[0] = _delta.x <= 0f ? _Direction.TO_SMALLER : _Direction.TO_LARGER;
			_directions[1] = _delta.y <= 0f ? _Direction.TO_SMALLER : _Direction.TO_LARGER;
			_directions[2] = _delta.z <= 0f ? _Direction.TO_SMALLER : _Direction.TO_LARGER;
			_directions[3] = _delta.w <= 0f ? _Direction.TO_SMALLER : _Direction.TO_LARGER;

			_onEndAnimation = callback;
			_isAnimating = true;
		}
		else
		{// 長さ0は無視
			_panel.clipRange = range;

			if(callback != null)
			{
				callback();
			}
		}
	}

	/// <summary>
	/// 開く動作を止める
	/// </summary>
	/// <param name="fixedRange">true:完成画面の大きさに変更</param>
	public void Stop(bool fixedRange)
	{
		if(_isAnimating == false)
		{
			return;
		}

		_isAnimating = false;
		// Snapping drops the callback without calling it; with false the range stays where it
		// stopped and the callback is not called either.
		if(fixedRange == true)
		{
			_panel.clipRange = _targetRange;
			_onEndAnimation = null;
		}
	}
}
