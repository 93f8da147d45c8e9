/*
 * Sends the button's message at most once per interval, then keeps the button disabled with its
 * label counting down until intervalSec has passed. Send and StartCounting both start the
 * interval, but only Send dispatches the message. Update advances the timer and restores the
 * button and its defaultText label when the time runs out.
 */
using System;
using UnityEngine;

/// <summary>
/// Intervalメッセージを送信するボタン.
/// </summary>
public class IntervalButtonMessage : UIButtonMessage
{
    /// <summary>
    /// _intervalSecインターバル中かどうか.
    /// </summary>
    public bool isCounting { get { return isCount; } }

    // インターバル秒.
    [SerializeField] float intervalSec = 60f;

    // インターバルボタンの名称.
    [SerializeField] string defaultText = "更新";

    // ボタンコンポーネント.
    private UIButton _button;

    /// <summary>
    /// カウント中かどうか.
    /// </summary>
    private bool isCount = false;

    /// <summary>
    /// カウント用.
    /// </summary>
    private float time = 0f;

    /// <summary>
    /// カウントの初期化.
    /// </summary>
    public void StartCounting()
    {
        time = 0f;
        isCount = true;
    }

    /// <summary>
    /// メッセージを送る.
    /// </summary>
    protected override void Send()
    {
        // Presses made during the interval are dropped without sending anything.
        if (isCount)
        {
            return;
        }

        time = 0f;
        isCount = true;

        base.Send();
    }

    void Update()
    {
        if (!isCount) return;

        if (_button == null)
        {
            _button = GetComponent<UIButton>();
        }

        time += Time.deltaTime;

        if (time >= intervalSec)
        {
            isCount = false;
            if (_button != null)
            {
                _button.isEnabled = true;
                if (_button.label != null)
                {
                    _button.label.text = defaultText;
                }
            }
        }
        else
        {
            if (_button != null)
            {
                _button.isEnabled = false;
                if (_button.label != null)
                {
                    float restTime = intervalSec - time;
                    // Remaining time is shown as minutes and whole seconds, truncated: 45.7
                    // seconds left shows 00:45, and 90 shows 01:30.
                    int minutes = (int)(restTime / 60f);
                    int seconds = (int)(restTime - minutes * 60);
                    _button.label.text = String.Format("{0:D2}:{1:D2}", minutes, seconds);
                }
            }
        }
    }
}
