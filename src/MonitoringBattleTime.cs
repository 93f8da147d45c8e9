/*
 * Shows a countdown to the user's next battle time as hours, minutes and seconds, and swaps
 * between two views depending on whether time remains. OnEnable caches the user data and computes
 * the remaining seconds from the server's current date. Update depends on this, since it does
 * nothing until _userData is set. Update then recomputes the value every frame and refreshes the
 * label once per elapsed second.
 */
using UnityEngine;

/// <summary>
/// MonitoringBattleTime.
/// </summary>
public class MonitoringBattleTime : MonoBehaviour
{
    /// <summary>
    /// 残り時間表示ラベル.
    /// </summary>
    [SerializeField] UILabel    _label_RestBattleTime;
    [SerializeField] GameObject _enableView;
    [SerializeField] GameObject _disableView;
    
    private float       _updateTimer;
    private int         _restBattleTime;
    private TDUserData  _userData;

    public int restBattleTime
    {
        get
        {
            return _restBattleTime;
        }
    }

    /// <summary>
    /// 更新.
    /// </summary>
    void Update()
    {
        if (_userData == null)
        {
            return;
        }
        
        try
        {
            // File times count 100-nanosecond ticks, so dividing the difference by 10,000,000
            // gives seconds; a 90-minute gap becomes 5400. Any exception counts as no time left.
            _restBattleTime = (int)((_userData.nextBtTime.ToFileTimeUtc() - TDDataManager.instance.systemData.currentSystemDate.ToFileTimeUtc()) / 10000000L);
        }
        catch
        {
            _restBattleTime = 0;
        }

        if (_restBattleTime < 0)
        {
            _restBattleTime = 0;
            // This refresh hides the label and switches the views once the deadline has passed.
            if (_label_RestBattleTime.enabled)
            {
                ReloadBattleRestTime();
            }
        }

        if (_restBattleTime > 0)
        {
            _updateTimer += Time.deltaTime;
            
            if (_updateTimer >= 1f)
            {
                _restBattleTime--;
                _updateTimer = 0;
                ReloadBattleRestTime();
            }
        }
    }

	void OnEnable()
	{
		_userData = TDDataManager.instance.userData;
        _label_RestBattleTime.text = "-- : -- : --";
        // Starting the timer at 1 makes the first Update with time remaining refresh the label
        // immediately.
        _updateTimer = 1;

        try
        {
            _restBattleTime = (int)((_userData.nextBtTime.ToFileTimeUtc() - TDDataManager.instance.systemData.currentSystemDate.ToFileTimeUtc()) / 10000000L);
        }
        catch
        {
            _restBattleTime = 0;
        }

        if (_restBattleTime < 0)
        {
            _restBattleTime = 0;
        }

        ReloadBattleRestTime();
	}
    
    /// <summary>
    /// バトル残り時間の再取得と表示.
    /// </summary>
    private void ReloadBattleRestTime()
    {
        if (_restBattleTime > 0)
        {
            _label_RestBattleTime.enabled = true;
            // For example, 3725 seconds shows as 01:02:05.
            _label_RestBattleTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", _restBattleTime / 3600, 
                                                                              (_restBattleTime % 3600) / 60, 
                                                                              (_restBattleTime % 3600) % 60);
        }
        else
        {
            _label_RestBattleTime.enabled = false;
        }

        if (_enableView != null)
        {
            // _enableView is shown only when no time remains, and _disableView only while time
            // remains.
            _enableView.SetActiveRecursively(_restBattleTime <= 0);
        }
        if (_disableView != null)
        {
            _disableView.SetActiveRecursively(_restBattleTime > 0);
        }
    }
}
