/*
 * Shows how long the user's card-drop rate-up effect has left and hides the display group when
 * there is none. OnEnable picks the first matching effect from the user data. Each Update then
 * recomputes the remaining seconds against the system date and rebuilds the label. When the time
 * runs out, ReloadTimeLabel removes the effect from the user data and hides the group.
 */
using UnityEngine;

/// <summary>
/// ドロップカードドロップ率アップの残り時間モニタリング
/// </summary>
public class MonitoringRateupDropCard : MonoBehaviour
{
	/// <summary>
	/// ドロップカードドロップ率アップの残り時間ラベル
	/// </summary>
	[SerializeField]
	private UILabel	_labelTimeRemain;
	
	/// <summary>
	/// 表示オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject	_viewGroup;
	
	private float	_updateTimer;
	private int	_remainSecond;
	private TDUserData	_userData;
	private TDUserEffectData	_effectData;
	
	private void OnEnable()
	{
		// Returning here leaves the user and effect data unset, so Update does nothing.
		if(TDDataManager.instance == null)
		{
			return;
		}		
		
		this._userData = TDDataManager.instance.userData;
		this._labelTimeRemain.text = "-- : -- : --";
		
		TDUserEffectData	effect = null;
		foreach(TDUserEffectData eff in this._userData.effects)
		{
			if(eff.effectType == UserEffectType.UprateDropCard)
			{
				effect = eff;
				break;
			}
		}
		if(effect == null)
		{
			this._effectData = null;
			this._viewGroup.gameObject.SetActiveRecursively(false);
		}
		else
		{
			this._effectData = effect;
			
			this._viewGroup.gameObject.SetActiveRecursively(true);
			this._updateTimer = 1.0F;
			
			try
			{
				// File times count 100 ns ticks, so dividing by 10,000,000 gives whole seconds.
				this._remainSecond = (int)((
					this._effectData.endDate.ToFileTimeUtc() -
					TDDataManager.instance.systemData.currentSystemDate.ToFileTimeUtc()) / 10000000L);
			}
			catch
			{
				// Any failure counts as expired, so the label reload below removes the effect.
				this._remainSecond = 0;
			}
			if(this._remainSecond < 0)
			{
				this._remainSecond = 0;
			}
			this.ReloadTimeLabel();
		}
	}
	
	private void ReloadTimeLabel()
	{
		if(0 < this._remainSecond)
		{
			this._viewGroup.gameObject.SetActiveRecursively(true);
			// Example: 3725 s shows 01:02:05. An hour or less also gets the red color markup
			// prefix.
			this._labelTimeRemain.text = string.Format(
				(3600 < this._remainSecond) ? "{0:D2}:{1:D2}:{2:D2}" : "[FF0000]{0:D2}:{1:D2}:{2:D2}",
				(this._remainSecond / 3600),
				(this._remainSecond % 3600) / 60,
				(this._remainSecond % 3600) % 60 );
		}
		else
		{
			// Running out of time also removes the effect from the shared user data, not just from
			// this display.
			this._userData.DeleteUserEffect(UserEffectType.UprateDropCard);
			this._viewGroup.gameObject.SetActiveRecursively(false);
		}
	}
		
	private void Update ()
	{
		if(this._userData == null || this._effectData == null)
		{
			return;
		}
		
		try
		{
			this._remainSecond = (int)((
				this._effectData.endDate.ToFileTimeUtc() -
				TDDataManager.instance.systemData.currentSystemDate.ToFileTimeUtc()) / 10000000L);
		}
		catch
		{
			this._remainSecond = 0;
		}
		if(this._remainSecond < 0)
		{
			this._remainSecond = 0;
		}
		
		this.ReloadTimeLabel();
	}
}
