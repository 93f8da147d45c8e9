/*
 * Shows the raid point count, a fill slider and the time left until full recovery, refreshed every
 * frame once StartMonitoring has been called or while the serialized tutorial flag is on. Live
 * values come from the raid data on TDDataManager.instance, while the tutorial branch shows a
 * fixed full bar instead.
 */
using UnityEngine;

/// <summary>
/// 挑戦権をUIに反映させるためのスクリプト
/// </summary>
public class MonitoringRaidpoint : MonoBehaviour
{
	/// <summary>
	/// スライダー
	/// </summary>
	[SerializeField] private UISlider _raidpointSlider;
		
	/// <summary>
	/// ラベル
	/// </summary>
	[SerializeField] private UILabel _raidpointLabel;

	/// <summary>
	/// 時間ラベル
	/// </summary>
	[SerializeField] private UILabel _raidpointTime;
	
	/// <summary>
	/// モニタリングしているか
	/// </summary>
	[SerializeField] private bool isMonitoring = false;
	
	/// <summary>
	/// チュートリアル再生中か？
	/// </summary>
	[SerializeField] private bool isTutorial = false;
	
	/// <summary>
	/// 設定用スライダー値
	/// </summary>
	private float targetSliderValue = 0f;
	
	/// <summary>
	/// モニタリングを開始させます
	/// </summary>
	public void StartMonitoring()
	{
		this.isMonitoring = true;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Starting from zero lets the first frames animate the bar up to the current ratio.
		_raidpointSlider.sliderValue = 0f;	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(this.isMonitoring)
		{			
			TDDataManager dataManager = TDDataManager.instance;
			TDRaidData raidData = dataManager.raidData;
						
			int rp = raidData.GetRaidPoint();
			int maxRaidPoint = raidData.maxRaidPoint;
			
			this._raidpointLabel.text = rp.ToString()+"/"+maxRaidPoint.ToString();
			
			// Example: 3 of 5 points gives a target of 0.6.
			targetSliderValue = (float)rp/(float)maxRaidPoint;
			
			// 徐々にスライダー値を増やす
			if(_raidpointSlider.sliderValue < targetSliderValue) 
			{
				// The bar rises at one unit per second, so going from empty to 0.6 takes about 0.6
				// s, and the clamp below stops it from overshooting. A lower target is taken at
				// once by the else branch.
				this._raidpointSlider.sliderValue += Time.deltaTime;
				
				if(_raidpointSlider.sliderValue > targetSliderValue) 
				{
					_raidpointSlider.sliderValue = targetSliderValue;
				}
			}
			else
			{
				_raidpointSlider.sliderValue = targetSliderValue;
			}
			
			// 余っている時間を取得
			System.TimeSpan restTime = raidData.recoverTime - System.DateTime.Now;
			
			// Any span under one second, including a recovery time that has already passed, shows
			// dashes instead of zeros.
			if(restTime.TotalSeconds < 1d)
			{
				this._raidpointTime.text = "全回復尚需 "+string.Format("--:--:--");
			}
			else
			{
				this._raidpointTime.text = "全回復尚需 "+string.Format("{0:D2}:{1:D2}:{2:D2}", restTime.Hours, restTime.Minutes, restTime.Seconds);
			}
		}
		
		// If both flags are set, both branches run in the same frame and this one writes last.
		if(this.isTutorial)
		{
			int rp = 100;
			int maxRaidPoint = 100;
			
			this._raidpointLabel.text = rp.ToString()+"/"+maxRaidPoint.ToString();
			
			targetSliderValue = (float)rp/(float)maxRaidPoint;
			
			// 徐々にスライダー値を増やす
			if(_raidpointSlider.sliderValue < targetSliderValue) 
			{
				this._raidpointSlider.sliderValue += Time.deltaTime;
				
				if(_raidpointSlider.sliderValue > targetSliderValue) 
				{
					_raidpointSlider.sliderValue = targetSliderValue;
				}
			}
			else
			{
				_raidpointSlider.sliderValue = targetSliderValue;
			}
							
			this._raidpointTime.text = "全回復尚需 "+string.Format("--:--:--");
		}
	}
}
