/*
 * Draws one row of the endless reward table. SetItemContent wraps the RewardInfo in TDRewardData.
 * UpdateObject then shows the icons and "name×amount" for a visible reward, or "???" for a hidden
 * one. It also marks rewards that can be obtained and writes the condition text.
 */
using UnityEngine;

public class S103_EndlessRewardTableItemWidget : TDUITableItemWidget {

	[SerializeField] private RewardIcons _rewardIcon;
	[SerializeField] private ValueIcons _valueIcon;
	[SerializeField] private UILabel _condLabel;
	[SerializeField] private UILabel _valueLabel;
	[SerializeField] private UISprite _getSprite;
	
	ProtocolStruct.RewardInfo _info;
	TDRewardData _data;

	void Start () {
	}

	/// <summary>
	/// Set by UpdateObject, so the next Update asks the value icon table to reposition again one
	/// frame later.
	/// </summary>
	bool reposition = false;

	void Update () {
		if( reposition == true ) {
			reposition = false;
			_valueIcon.repositionNow = true;
		}
	}

	public override void SetItemContent(object content) {
		_info = (ProtocolStruct.RewardInfo)content;
		_data = new TDRewardData(_info);
		UpdateObject();
	}

	public void OnEnable() {
		UpdateObject();
	}

	public void UpdateObject() {
		if( _info != null ) {
			// Only show == 1 reveals the reward; any other value hides it.
			if(_info.show == 1) {
				_rewardIcon.data = _data;
				_valueIcon.data = _data;
				_valueIcon.gameObject.SetActiveRecursively(true);
				_valueLabel.text = _data.GetName() + "×" + _info.value;
				reposition = true;
				_valueIcon.repositionNow = true;
			} else {
				_rewardIcon.data = null;
				_valueIcon.data = null;
				_valueIcon.gameObject.SetActiveRecursively(false);
				_valueLabel.text = "???";
				reposition = true;
			}

			// 取得可能な報酬は選択表示
			if( _info.get == 1 ) {
				_getSprite.gameObject.SetActiveRecursively(true);
			} else {
				_getSprite.gameObject.SetActiveRecursively(false);
			}

			// 達成条件の追加
			switch(_info.cond) {
			case ProtocolStruct.RewardInfo.Type.LEVEL_UP:
				_condLabel.text = "レベル" + _info.progress + "到達";
				break;
			case ProtocolStruct.RewardInfo.Type.RANKING:
				_condLabel.text = "ランキング" + _info.progress + "位以内";
				break;
			case ProtocolStruct.RewardInfo.Type.MONSTER_KILL:
				_condLabel.text = "討伐数" + _info.progress + "匹到達";
				break;
			}
		}
		// Reload runs even when no info has been set.
		_rewardIcon.Reload();
	}
}
