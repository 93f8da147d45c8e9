/*
 * Keeps the stamina label, the time-to-next-point label and a scaled bar in step with the user
 * data. A point comes back every 180 seconds until actPt reaches maxActPt, and actRecoveryTime
 * marks when stamina is full. Whenever the system date changes, Update rebuilds actPt from that
 * time; between changes it counts down locally once a second and adds a point at each 180-second
 * boundary. OnUpdateUserInfo is subscribed in OnEnable and removed in OnDisable, and it resyncs
 * the countdown whenever the user data reports a change.
 */
using UnityEngine;
using System;

/// <summary>
/// スタミナのモニタリングスクリプト
/// </summary>
public class MonitoringStamina : MonoBehaviour
{
	/// <summary>
	/// ラベル
	/// </summary>
	[SerializeField] private UILabel _lbl_currentPt;
	
	/// <summary>
	/// 次のスタミナまで
	/// </summary>
	[SerializeField] private UILabel _lbl_nextDelay;
	
	/// <summary>
	/// スライダー
	/// </summary>
	[SerializeField] private UISlicedSprite _slider;
	
	/// <summary>
	/// スライダー
	/// </summary>
	[SerializeField] Vector2 _sliderMaxScale = new Vector2(140,12);
	
	/// <summary>
	/// 回復までの秒数
	/// </summary>
	private int _restRecovertyTime = 0;
	
	/// <summary>
	/// 回復タイマー
	/// </summary>
	private float _recoveryUpdateTimer = 0;
	
	/// <summary>
	/// 前回取得したシステム時間
	/// </summary>
	private DateTime _prevSystemTime;
	
	/// <summary>
	/// 現在のユーザーデータへの参照
	/// </summary>
	private TDUserData _userData;
	
	// Use this for initialization
	void OnEnable ()
	{
		if(TDDataManager.instance != null && TDDataManager.instance.userData != null)
		{
			// Subscribing before the first refresh keeps later updates from being missed.
			// OnDisable must remove the handler, or it keeps running after the component is
			// disabled.
			TDDataManager.instance.userData.onUpdateUserInfo += OnUpdateUserInfo;
			_userData = TDDataManager.instance.userData;
			_lbl_nextDelay.text = "-- : -- : --";
			OnUpdateUserInfo();
		}
	}
	
	void OnDisable ()
	{
		if(TDDataManager.instance != null && TDDataManager.instance.userData != null)
		{
			TDDataManager.instance.userData.onUpdateUserInfo -= OnUpdateUserInfo;	
		}
	}
	
	void OnUpdateUserInfo()
	{
		this._recoveryUpdateTimer = 1.0f;
		
		try
		{
			// File time ticks of 100 ns divided by 10,000,000 give seconds. If this throws, the
			// previous countdown is kept.
			this._restRecovertyTime = (int)((this._userData.actRecoveryTime.ToFileTimeUtc() - TDDataManager.instance.systemData.date.ToFileTimeUtc()) / 10000000L);
		}
		catch
		{
			;
		}
		
		this.ReloadUserInfo();
	}
	
	/// <summary>
	/// 再取得&表示
	/// </summary>
	public void ReloadUserInfo()
	{
		if(this._userData != null)
		{
			// 最大値
			this._lbl_currentPt.text = string.Format("{0} / {1}", this._userData.actPt, this._userData.maxActPt);
			this.SetSliderValue(this._slider, this._userData.actPt, this._userData.maxActPt);
			
			// AP回復間
			if(this._userData.actPt < this._userData.maxActPt)
			{
				// Example: 3725 s shows 01 : 02 : 05.
				this._lbl_nextDelay.text = string.Format("{0:D2} : {1:D2} : {2:D2}", (_restRecovertyTime / 3600), (_restRecovertyTime % 3600) / 60, (_restRecovertyTime % 3600) % 60);
			}
			else
			{
				this._lbl_nextDelay.text = "-- : -- : --";	
			}
		}
		else
		{
				this._lbl_currentPt.text = "-";
		}
	}
	
	void Update ()
	{
		if(_userData != null)
		{
			// システム時刻が更新されたら回復計算やり直し！
			if(this._prevSystemTime != TDDataManager.instance.systemData.date)
			{
				// 現在時刻を保存しておく
				this._prevSystemTime = TDDataManager.instance.systemData.date;
				
				// 回復までの秒数を取得
				this._restRecovertyTime = (int)((this._userData.actRecoveryTime.ToFileTimeUtc() - TDDataManager.instance.systemData.date.ToFileTimeUtc()) / 10000000L);
				// A recovery time that has already passed counts as full stamina.
				if (0 > this._restRecovertyTime)
				{
					this._restRecovertyTime = 0;
				}
				
				// スタミナ回復計算
				int recovertyUpValue = (int)Mathf.Floor(this._restRecovertyTime / 180f);
				if(this._restRecovertyTime % 180 != 0) { recovertyUpValue++; }
				this._userData.actPt = this._userData.maxActPt - recovertyUpValue;
				
				// スタミナ回復更新のタイマー時間
				this._recoveryUpdateTimer = 0f;
				
				// 表示しなおす
				this.ReloadUserInfo();
			}
			// スタミナ回復時間が残ってたらタイマー監視
			else if(this._restRecovertyTime > 0 && this._userData.actPt < this._userData.maxActPt)
			{
				// Frame time builds up here, and once a full second has passed the countdown drops
				// by one.
				this._recoveryUpdateTimer += Time.deltaTime;
				
				if(this._recoveryUpdateTimer >= 1f)
				{
					// 1秒おきに回復完了時間を－していく
					this._restRecovertyTime--;
					
					// 3分に一度回復する
					if(this._restRecovertyTime == 0 || this._restRecovertyTime % 180 == 0)
					{
						this._userData.actPt = Mathf.Min(this._userData.actPt + 1, this._userData.maxActPt);
					}
					
					// 1秒おきに書き換える
					this._recoveryUpdateTimer = 0f;
					
					// 表示しなおす
					this.ReloadUserInfo();
				}
			}
		}			
	}
	
	void SetSliderValue(UISlicedSprite slider, float current, float max)
	{
		// Having more points than the maximum draws a full bar.
		if(max < current) { max = current; }
		
		// スケールを取得
		TweenScale scale =  slider.gameObject.GetComponent<TweenScale>();
		float currentX = slider.transform.localScale.x;
		
		// マックス時のスケール取得
		float maxX = max > 0 ? (this._sliderMaxScale.x * (current / max)) : this._sliderMaxScale.x;
		
		// キャップ
		if(maxX > this._sliderMaxScale.x) { maxX = this._sliderMaxScale.x; }
		else if(maxX < 0) { maxX = 0; }
		
		// ～パラメータから算出～
		float t = 1.5F * ( Mathf.Abs(maxX - currentX) / this._sliderMaxScale.x );
		
		// スライダーの表示/非表示を更新
		if(maxX == 0)
		{
			this._slider.gameObject.SetActiveRecursively(false);
		}
		
		// スケール変更なら
		if(currentX != maxX)
		{
			// スライダーを表示
			this._slider.gameObject.SetActiveRecursively(true);
			
			// The height always comes from _sliderMaxScale, so only the width animates.
			scale.from = new Vector3(currentX, this._sliderMaxScale.y, 1);
			
			scale.to = new Vector3(maxX, scale.from.y, scale.from.z);
			scale.delay = 0.25F;
			scale.duration = t;
			scale.Reset();
			scale.method = UITweener.Method.EaseInOut;
			scale.Play(true);
		}
	}
}
