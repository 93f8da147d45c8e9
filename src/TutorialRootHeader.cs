/*
 * Fills the tutorial header with the user's level, experience, card, orb, friend and VM figures,
 * and animates the experience gauge. OnStart registers the header with the scene manager, loads
 * the figures and subscribes to user-info updates. OnShowStart reloads the figures each time the
 * header is shown, so every refresh goes through ReloadUserInfo. The card count is not read from
 * the user's storage but derived from the current tutorial step. The gauge width is scaled against
 * _sliderMaxScale and tweened, with a duration proportional to how far it moves.
 */
using UnityEngine;

/// <summary>
/// ヘッダー
/// </summary>
public class TutorialRootHeader : S101_FooterHeaderBasis
{
	// EXPのHP風ゲージ
	[SerializeField]
	private UISlicedSprite _slider_Level;

	// Actのゲージ
	[SerializeField]
	private UISlicedSprite _slider_Act;

	// 現在の達成レベル
	[SerializeField]
	private UILabel _labelCurrentLevel;

	// 次のレベルまでの必要経験値
	[SerializeField]
	private UILabel _labelNextLevel;

	/// <summary>
	/// カード：全所持数／最大スロット
	/// </summary>
	[SerializeField]
	private UILabel _labelCard;

	// オーブの所持数
	[SerializeField]
	private UILabel _labelOrb;

	// フレンド数
	[SerializeField]
	private UILabel _labelFriend;

	// VMの所持数
	[SerializeField]
	private UILabel _labelVM;

	// レイドポイントの計算
	[SerializeField]
	private MonitoringRaidpoint _monitoringRaidPoint;

	// ゲージの表示長さのスケール値（Spriteで設定しているscale値の値の大きい方の数値を入れます）
	// ※EXPとACTの画像のサイズは同じもの利用
	[SerializeField]
	private float _sliderMaxScale = 140.0f;

	/// <summary>
	/// 開始処理
	/// </summary>
	protected override void OnStart()
	{
		// Registers this instance before the first reload, so the scene manager can reach the
		// header from then on.
		TDSceneManager.instance.rootHeader = this;
		ReloadUserInfo();

		// ユーザー情報更新
		TDDataManager.instance.userData.onUpdateUserInfo += OnUpdateUserInfo;
	}
	// ユーザー情報が更新
	private void OnUpdateUserInfo() {
		ReloadUserInfo();
	}

	/// <summary>
	/// ダイアログ表示前の処理
	/// </summary>
	protected override void OnShowStart()
	{
		ReloadUserInfo();
	}

	/// <summary>
	/// UserInfoの再ロード
	/// </summary>
	private void ReloadUserInfo()
	{
		TDUserData userData = TDDataManager.instance.userData;

		// Without user data every label shows dashes, and the gauge keeps its current scale.
		if (userData != null) {
			// The card count starts at 10 and rises with the tutorial step. For example,
			// T04_QuestBattle_03 shows 12, Finished shows a fixed 15, and any step not listed here
			// keeps 10.
			int cardCount = 10;
			switch (TDDataManager.instance.userData.tutorialStep) {
			case TDTutorialStep.T01_Gacya:
			case TDTutorialStep.T02_QuestBattle_01:
				break;
			case TDTutorialStep.T03_QuestBattle_02:
			case TDTutorialStep.T08_DominionBattle:
			case TDTutorialStep.T09_DominionBattleResult:
				cardCount += 1;
				break;
			case TDTutorialStep.T04_QuestBattle_03:
				cardCount += 2;
				break;
			case TDTutorialStep.T05_QuestBattle_04:
				cardCount += 3;
				break;
			case TDTutorialStep.T06_CardSynthesis:
				cardCount += 4;
				break;
			case TDTutorialStep.Finished:
				cardCount = 15;
				break;
			}
			_labelCurrentLevel.text						= userData.level.ToString();
			// Shows the experience still needed for the next level, e.g. exp 150 with nextExp 300
			// shows 150.
			_labelNextLevel.text						= (userData.nextExp - userData.exp).ToString();
			// Displays the step-derived count over the storage slot count, e.g. "12 / 30".
			_labelCard.text								= string.Format("{0} / {1}", cardCount, userData.storageCnt);
			_labelOrb.text								= userData.orbCnt.ToString();
			_labelFriend.text							= string.Format("{0} / {1}", userData.friends, userData.maxFriends);
			_labelVM.text								= userData.vm.ToString();
			// Only these three labels are rescaled to fit their text; the others keep their scale.
			AdjustLabelSize(_labelCard);
			AdjustLabelSize(_labelVM);
			AdjustLabelSize(_labelFriend);
			// Experience at the start of the current level is the previous level's nextExp, or 0
			// at level 1, so the gauge measures progress within the level. Example: level 2 with a
			// previous nextExp of 100, exp 150 and nextExp 300 passes 50 of 200.
			int currentLevelExp							= userData.level > 1 ? UserLevelMap.GetUserLevel(userData.level - 1).nextExp : 0;
			SetSliderValue (
				_slider_Level,
				userData.exp - currentLevelExp,
				userData.nextExp - currentLevelExp
			);
		} else {
			_labelCurrentLevel.text						= ("-");
			_labelNextLevel.text						= ("-");
			_labelCard.text								= "- / -";
			_labelOrb.text								= "-";
			_labelFriend.text							= "- / -";
			_labelVM.text								= "-";
		}
	}

	/// <summary>
	/// ラベルの大きさ調整
	/// </summary>
	/// <param name="label"></param>
	private void AdjustLabelSize(UILabel label)
	{
		// Text shorter than seven characters uses scale 23, and each extra character shrinks it by
		// one. So "123 / 150" (9 characters) gets 21.
		if (label.text.Length < 7) {
			label.transform.localScale = new Vector3(23, 23, 1);
			return;
		}
		int sub = label.text.Length - 7;
		label.transform.localScale = new Vector3(23 - sub, 23 - sub, 1);
	}

	/// <summary>
	/// ゲージの更新
	/// </summary>
	private void SetSliderValue(UISlicedSprite slider, float current, float max) {
		// 最大値を現在の値より下回る場合は補正
		if (max < current) max = current;
		// A TweenScale component must already be on the slider object; it is reused for every
		// update.
		TweenScale tween = slider.gameObject.GetComponent<TweenScale>();
		float currentScale = slider.transform.localScale.x;
		// The fill ratio times _sliderMaxScale, clamped to the range 0 to _sliderMaxScale. A max
		// of 0 or less shows a full gauge. With 50 of 200 and the default 140, this gives 35.
		float nextScale = max > 0 ? _sliderMaxScale * (current / max) : _sliderMaxScale;
		if (nextScale > _sliderMaxScale) {
			nextScale = _sliderMaxScale;
		} else if (nextScale < 0) {
			nextScale = 0;
		}
		// A full-width move takes 1.5 seconds, so going from 0 to 35 of 140 takes 0.375 seconds.
		float duration = 1.5f * (Mathf.Abs(nextScale - currentScale) / _sliderMaxScale);
		if (nextScale == 0) {
			// At zero the sprite is hidden outright, since the scale may not reach exactly 0
			// visually; it is re-enabled when the value rises.
			slider.gameObject.SetActiveRecursively(false);
		} else {
			slider.gameObject.SetActiveRecursively(true);
		}
		// Activation is settled first, so an unchanged value still shows or hides the sprite but
		// starts no tween.
		if (currentScale == nextScale) return;
		tween.from = slider.transform.localScale;
		tween.to = new Vector3(nextScale, tween.from.y, tween.from.z);
		tween.delay = 0.25f;
		tween.duration = duration;
		// Reset is called after the new from, to, delay and duration are set and before Play, so
		// the tween restarts from its beginning with these values.
		tween.Reset();
		tween.method = UITweener.Method.EaseInOut;
		tween.Play(true);
	}
}
