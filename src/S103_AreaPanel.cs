/*
 * Fills one area panel from the area's map data and the player's saved reward keys: name, stamina
 * cost, clear-rank badge, up to four reward icons and an S-class bonus marker. Start does this
 * fill once, but only when info and the cost label are both set. SetSBonus runs again on each
 * enable, so the bonus marker follows the clear rank. Update ties the "new" badge to an area not
 * yet cleared. hasSClassBonus is set only inside Start's reward loop, so the bonus marker stays
 * hidden on any enable that comes before Start. Taps are passed on to root through SendMessage.
 */
using UnityEngine;

public class S103_AreaPanel : S103_AreaPanelBase {

	[SerializeField] private UISprite _mainTargetFrame; // mainならmain用のフレームを差し替える
	[SerializeField] private RewardIcons _reward1;       // 報酬アイコン
	[SerializeField] private RewardIcons _reward2;       // 報酬アイコン
	[SerializeField] private RewardIcons _reward3;       // 報酬アイコン
	[SerializeField] private RewardIcons _reward4;       // 報酬アイコン
	[SerializeField] private UILabel _areaCost;          // 行動力コストオブジェクト
	[SerializeField] private UISprite _isNewObject;      // 新規
	[SerializeField] private UISprite _isClearObject;      // クリア

	[SerializeField] private UISprite _sClear;       // Sクリア表示
	[SerializeField] private GameObject _sBonus;       // Sボーナス
	[SerializeField] private RewardIcons _sClassReward;       // Sクラス報酬

	[SerializeField] private UISlicedSprite _dontGetSClassReward; // Sクラスボーナス未取得表示
	/// <summary>
	/// Set in Start when any reward of the area has category ID_SERVANT; nothing resets it to false
	/// afterwards.
	/// </summary>
	private bool hasSClassBonus; // Sクラス報酬を持っているか？

	static private readonly string mainFrameName = "frame_main";  // メインフレーム
	static private readonly string subFrameName = "frame_sub";    // サブフレーム

	/// <summary>
	/// The Vector3 literals are converted to Vector2 here, so when they are written back to
	/// localScale the z component becomes 0.
	/// </summary>
	static private readonly Vector2 mainFrameSize = new Vector3(96.0f, 95.0f);  // メインフレームの表示サイズ
	static private readonly Vector2 subFrameSize = new Vector3(82.0f, 83.0f);  // サブフレームの表示サイズ

	private void Awake() {
		// With root null, OnTapItem drops taps until the creator assigns a root.
		root = null;
	}

	// Use this for initialization
	new private void Start () {
		// Both info and _areaCost must be set, or nothing is filled in, not even the background
		// tint.
		if (info != null && _areaCost != null)
		{
			AreaMap area = AreaMap.GetArea(stageId, info.areaId);
			StageMap stage = StageMap.GetStage(stageId);
			if (area == null)
			{
				_areaCost.text = "區域名稱取得失敗";
			}
			else
			{
				_areaNumber.text = area.areaName;
				_areaCost.text = "消費體力:" + area.actPt.ToString();
				// A clearRank of 0 means not cleared and hides the badge; a higher value is cast
				// to ClearRank, and its name picks the sprite "clear_<rank>".
				if (info.clearRank > 0)
				{
					ClearRank rank = (ClearRank)info.clearRank;
					TDGameObjectUtility.ChangeSpriteName(_isClearObject, "clear_" + rank.ToString());
					_isClearObject.gameObject.SetActiveRecursively(true);
				}
				else
				{
					_isClearObject.gameObject.SetActiveRecursively(false);
				}
				int count = 0;
				System.Collections.Generic.List<RewardIcons> rewardList = new System.Collections.Generic.List<RewardIcons>();
				rewardList.Add(_reward1);
				rewardList.Add(_reward2);
				rewardList.Add(_reward3);
				rewardList.Add(_reward4);
				foreach(Reward r in area.rewards)
				{
					Debug.Log("R:" + r.category + "/" + r.reward + "/" + r.type);
					// Only the first servant reward fills _sClassReward; later ones just keep the
					// flag set. Servant rewards still take up one of the four icon slots below.
					if (r.category == TDRewardType.ID_SERVANT) {
						hasSClassBonus = true;
						if (_sClassReward.data == null) {
							_sClassReward.data = new TDRewardData(r);
						}
					}
					// 報酬アイコンは決められた数(4)しか表示できない
					if (count < 4) {
						// 取得なしのケース
						if (!CheckPlayerPref(r))
						{
							// The first reward in the list picks the frame. If it was obtained,
							// the main frame at 96x95 is used; if not, the sub frame at 82x83. For
							// example, rewards [not obtained, obtained] give the sub frame.
							if (count == 0)
							{
								this._mainTargetFrame.spriteName = subFrameName;
								this._mainTargetFrame.transform.localScale = subFrameSize;
							}
							// A reward not yet obtained leaves its slot empty but still uses the
							// slot, so later rewards shift no further left.
							rewardList[count].data = null;
						}
						else
						{
							if (count == 0)
							{
								this._mainTargetFrame.spriteName = mainFrameName;
								this._mainTargetFrame.transform.localScale = mainFrameSize;
							}
							rewardList[count].data = new TDRewardData(r);
						}
						++count;
					}
				}

				// 表示できなかった報酬にnullを入れておかないと、前のデータが生きたままになってしまう
				if (count < 4)
				{
					// For example, with two rewards, slots 2 and 3 are cleared here.
					for(int i=count; i<4; ++i)
					{
						Debug.Log ("Unset Reward:" + i);
						rewardList[i].data = null;
					}
				}
			}
			// Closed areas are tinted gray; every other status shows white.
			_background.color = info.enabled != AreaMap.Status.Close ? Color.white : Color.gray;
			SetSBonus();
		}
	}

	new private void OnEnable() {
		SetSBonus();
	}

	// Sボーナスの表示設定（常時表示で達成度に応じて未取得表示がかかる）
	private void SetSBonus() {
		// The bonus object is hidden whenever the area has no servant reward.
		_sBonus.SetActiveRecursively(hasSClassBonus);
		if (hasSClassBonus) {
			// The "not obtained" overlay shows unless the area was cleared with rank s; it also
			// shows when there is no info or no clear yet.
			if (info != null && info.clearRank > 0 && _dontGetSClassReward != null) {
				ClearRank rank = (ClearRank)info.clearRank;
				_dontGetSClassReward.gameObject.SetActiveRecursively(!(rank == ClearRank.s));
			} else {
				_dontGetSClassReward.gameObject.SetActiveRecursively(true);
			}
		}
	}

	// プレイヤーズプリファレンスを判定し、報酬を得ている場合はtrue
	private bool CheckPlayerPref(Reward r) {
		// The key combines stage, area, reward type and reward id. Only the key's presence counts
		// as "obtained"; its stored value is never read.
		string key = TDPlayerPrefKey.AreaRewardKey(this.stageId, this.info.areaId, r.type, r.reward);
		if (PlayerPrefs.HasKey(key))
		{
			if (info.areaId == 5)
			{
				Debug.Log("Key Found" + key);
			}
			return true;
		}
		else
		{
			if (info.areaId == 5)
			{
				Debug.Log("Key Not Found" + key);
			}
			return false;
		}
	}

	// Update is called once per frame
	private void Update () {
		if (_isNewObject != null) {
			// Checked every frame, so the badge hides as soon as isNew goes false or the area gets
			// a clear rank.
			_isNewObject.gameObject.SetActiveRecursively(isNew && info != null && info.clearRank == 0);
		}
	}

	public void OnTapItem() {
		if(root != null) {
			// Sends the panel's area info to root's OnTapItem handler.
			root.SendMessage("OnTapItem", info);
		}
	}
}
