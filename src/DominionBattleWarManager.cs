/*
 * Plays the scripted war sequence of a dominion battle as one coroutine chain started by PlayWar:
 * enemy cards flip, units are summoned, element bonuses and a navigator voice play, and then every
 * line fights until one side of it is emptied. The outcome is fixed beforehand by the resource
 * object through isWinner and IsWinnerLine. The random attacks only decide how and when that
 * outcome is shown. CreateBattleLineOrder must run before CoBattleAll, and CoBattleAll creates
 * _deadUnits, which DonwUnit and the later pose loop rely on. The skip button sets a flag that
 * ends the fight loop after its current round and drops the closing win or lose effects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

public class DominionBattleWarManager : MonoBehaviour {
	[SerializeField] private DominionBattlePlayer _player = null;
	[SerializeField] private GameObject _backGround = null;
	[SerializeField] private NaviCharacter _naviCharacter = null;
	[SerializeField] private GameObject _rangeAttack = null;
	[SerializeField] private UIButton _skipButton = null;

	/// <summary>
	/// Line indices in the order their fights are meant to resolve. CoBattleAll removes a line once
	/// either side in it is empty, and its loop ends when this list is empty.
	/// </summary>
	private List<int> _battleOrder = null;	// 各行の進軍順序
	/// <summary>
	/// Units knocked down during the fight. The list is created anew in CoBattleAll, so DonwUnit
	/// and CoGutsPose need that to have run first.
	/// </summary>
	private List<DominionBattleUnit> _deadUnits = null;	// 戦闘不能表示
	/// <summary>
	/// Set by OnTapButtonSkip. CoBattleAll reads it after each round, and CoPlayWar reads it before
	/// the closing effects.
	/// </summary>
	private bool _isSkipAnimation = false;	// アニメーションスキップ

	/// <summary>
	/// Returns the Coroutine so a caller can yield on it and resume once the whole sequence, filter
	/// included, has finished.
	/// </summary>
	public Coroutine PlayWar(){
		return StartCoroutine (CoPlayWar());
	}

	private IEnumerator CoPlayWar(){
		// VSアイコン非表示
		_player.effect.HideVSIcon();
		
		// フォーメーションフッター、背景の移動
		TDGameObjectUtility.PlayAnimation(_player.formation.footer.animation, "Anim_Dominion_Footer_InOut", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
		var tweenPos = TweenPosition.Begin(_backGround.gameObject, 1.0f, new Vector3(0,-190,450));
		tweenPos.method = UITweener.Method.EaseInOut;
		
		// カメラのアニメーション再生
		_player.stageCamera.animation.Play();
		// Gives the camera animation and the one second background tween time to run before the
		// cards flip.
		yield return new WaitForSeconds(1f);

		// 敵のカードを裏返す
		yield return StartCoroutine(CoReverseEnemyCards());

		// 少し待機
		yield return new WaitForSeconds(1f);

		// ユニットの召喚
		yield return StartCoroutine(CoSummonUnits());

		// グリッドを黒くする
		_player.allyGrid.HideGridView(0f);
		_player.enemyGrid.HideGridView(0f);

		// 待機
		yield return new WaitForSeconds(0.5f);
		
		// 属性補正
		yield return StartCoroutine(CoElementBonus());
		yield return new WaitForSeconds(0.2f);

		// 音声再生
		yield return StartCoroutine(CoPlayVoice());
		yield return new WaitForSeconds(1f);

		// 進軍行決め
		CreateBattleLineOrder();

		// 待機
		yield return new WaitForSeconds(0.5f);

		// 勢力図の表示
		_player.allySummoner.winCounter.ShowCounter();
		_player.enemySummoner.winCounter.ShowCounter();

		// 待機
		yield return new WaitForSeconds(1.7f);

		// エフェクト再生
		yield return _player.effect.EffectWarStart();

		// 少し待機
		yield return new WaitForSeconds(0.5f);

		// スキップボタンを表示する
		yield return StartCoroutine(CoShowSkipButton());

		// 戦闘
		yield return StartCoroutine(CoBattleAll());

		// スキップボタンを隠す
		HideSkipButton();

		// 戦争BGM or 戦争終結BGM
		try {
			// The BGM follows the precomputed result, not what the fight animation showed. Errors
			// from the sound manager are logged, and in debug builds also shown in a dialog,
			// instead of stopping the sequence.
			if(_player.resource.isWinner){
				TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_WinAndResult, true, 3f);
			}else{
				TDSoundManager.Instance.PlayBGM(TDSoundManager.BGM_Lose, true, 3f);
			}
			
		} catch (Exception e) {
			Debug.LogError(e.Message);
			if(Debug.isDebugBuild == true)
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "[デバッグビルド時メッセージ]\n" + "予期せぬエラー" + "\n" + e.Message, "錯誤", false);
		}
		
		// 戦闘終了演出
		if(_isSkipAnimation == false){
			// Started without yielding, so it runs alongside the effects and keeps going after
			// this coroutine ends.
			StartCoroutine(CoGutsPose());
			if(_player.resource.isWinner){
				yield return _player.effect.EffectWin();
			}else{
				_player.effect.EffectLose();
				// EffectLose is not yielded on, so a fixed four second wait stands in for its
				// length.
				yield return new WaitForSeconds(4f);
			}
			yield return new WaitForSeconds(1f);
		}
		
		// フィルタ表示
		_player.effect.ShowFilter();
		yield return new WaitForSeconds(0.5f);
	}
	
	// ガッツポーズ
	private IEnumerator CoGutsPose() {
		// Only the side the resource names as winner poses. Units in _deadUnits are left in their
		// down animation.
		var units = _player.resource.isWinner ? _player.resource.allyUnits : _player.resource.enemyUnits;
		// Never exits by itself. Each frame it restarts Skill on any living unit whose Skill has
		// stopped, for as long as this MonoBehaviour keeps running its coroutines.
		while(true){
			foreach (var unit in units) {
				if(_deadUnits.Contains(unit) == false){
					if(unit.unit.IsPlaying("Skill") == false){
						unit.unit.CancelAnimation();
						unit.unit.Play("Skill", 0);
					}
				}
			}
			yield return 0;
		}
	}
	
	/// <summary>
	/// 属性補正を再生する
	/// </summary>
	private IEnumerator CoElementBonus() {
		// ソートに使用する関数
		var compare = new TDAlgorithm.CompareFunction<DominionBattleUnit>(
			(a, b) => {return a.gridIndex - b.gridIndex;}
		);
		
		// プレイヤーカードとめくった時間差を作成
		yield return 0;
		
		// 演出表示フラグ
		bool showEffect = false;
		
		// 各行に対して属性補正をかける
		for(int line = 0; line < 5; line++){
			// The first pass gathers every unit of this line for both sides, so the second pass
			// can test each unit against the whole opposing line.
			var allyUnits = new List<DominionBattleUnit>();
			var enemyUnits = new List<DominionBattleUnit>();
			for(int x = 0; x < 3; x++){
				var allySeqId = _player.resource.allyFormationPlacement[x][line];
				var enemySeqId = _player.resource.enemyFormationPlacement[x][line];
				if(allySeqId > 0){
					allyUnits.Add(_player.resource.GetAllyUnit(allySeqId));
				}
				if(enemySeqId > 0){
					enemyUnits.Add(_player.resource.GetEnemyUnit(enemySeqId));
				}
			}
			for(int x = 0; x < 3; x++){
				var allySeqId = _player.resource.allyFormationPlacement[x][line];
				var enemySeqId = _player.resource.enemyFormationPlacement[x][line];
				if(allySeqId > 0 || enemySeqId > 0){
					var isShow = false;
					DominionBattleUnit unit;
					if(allySeqId > 0){
						unit = _player.resource.GetAllyUnit(allySeqId);
						if(unit.ShowElementBonus(enemyUnits)){
							isShow = true;
						}
					}
					if(enemySeqId > 0){
						unit = _player.resource.GetEnemyUnit(enemySeqId);
						if(unit.ShowElementBonus(allyUnits)){
							isShow = true;
						}
					}
					// The 0.3 second pause only follows a cell where at least one side showed a
					// bonus, so a line with no bonus costs no time.
					if(isShow == true){
						showEffect = true;
						yield return new WaitForSeconds(0.3f);
					}
					
				}
			}
		}
		
		// All labels stay up together for one second. Then every unit on both sides is cleared,
		// including those that showed nothing.
		if(showEffect == true){
			// 待機
			yield return new WaitForSeconds(1f);
			foreach (var u in _player.resource.allyUnits) {
				u.HideElementBonus();
			}
			foreach(var u in _player.resource.enemyUnits){
				u.HideElementBonus();
			}
		}
	}

	/// <summary>
	/// 帝国、連合ユニットを召喚する
	/// </summary>
	private IEnumerator CoSummonUnits(){
		var compare = new TDAlgorithm.CompareFunction<DominionBattleUnit>(
			(a, b) => {return a.gridIndex - b.gridIndex;}
		);		// 召喚の演出に使用する関数

		// プレイヤーカードとめくった時間差を作成
		yield return 0;

		// 各行に対して召喚エフェクト
		for(int line = 0; line < 5; line++){
			for(int x = 0; x < 3; x++){
				var allySeqId = _player.resource.allyFormationPlacement[x][line];
				var enemySeqId = _player.resource.enemyFormationPlacement[x][line];

				// Ally and enemy units in the same cell position are summoned in the same step,
				// followed by 0.3 seconds. A full 3 by 5 board takes 15 steps, or 4.5 seconds.
				if(allySeqId > 0 || enemySeqId > 0){
					DominionBattleUnit unit;
					if(allySeqId > 0){
						unit = _player.resource.GetAllyUnit(allySeqId);
						unit.SummonUnit();
					}
					if(enemySeqId > 0){
						unit = _player.resource.GetEnemyUnit(enemySeqId);
						unit.SummonUnit();
					}
					yield return new WaitForSeconds(0.3f);
				}
			}
		}
	}
	
	/// <summary>
	/// 敵陣を裏返し表示にする
	/// </summary>
	private IEnumerator CoReverseEnemyCards(){
		// Each enemy card turns over 0.2 seconds, and a new one starts every 0.1 seconds, so
		// neighbouring flips overlap.
		foreach (var unit in _player.resource.enemyUnits) {
			unit.stageCard.ReverseImage(0.2f);
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Shuffles the line indices, then pulls slots three and four forward when the line in them
	/// does not match the final result. This way the last fights to resolve tend to agree with who
	/// wins overall.
	/// </summary>
	private void CreateBattleLineOrder(){
		var countY = _player.allyGrid.countCellY;
		var lines = new List<int>();
		for(var i = 0; i < countY; ++i){
			lines.Add(i);
		}
		// Fisher–Yates shuffle. Random.Range with int arguments excludes the upper bound, so rnd
		// falls in i..Count-1.
		for(var i = 0;i < lines.Count;++i){
			var rnd = UnityEngine.Random.Range(i, lines.Count);
			if(i != rnd){
				var d = lines[i];
				lines[i] = lines[rnd];
				lines[rnd] = d;
			}
		}
		// Needs at least five lines, since slots three and four are read directly. Both checks are
		// made before either move, so each refers to the line that sat in that slot after the
		// shuffle.
		var checkValues = new int[]{-1,-1};
		if(_player.resource.isWinner){
			checkValues[0] = _player.resource.IsWinnerLine(lines[3]) == false ? 3 : -1;
			checkValues[1] = _player.resource.IsWinnerLine(lines[4]) == false ? 4 : -1;
		}else{
			checkValues[0] = _player.resource.IsWinnerLine(lines[3]) == true ? 3 : -1;
			checkValues[1] = _player.resource.IsWinnerLine(lines[4]) == true ? 4 : -1;
		}

		if(checkValues[0] >= 0){
			SwapAdvanceOrder(lines, checkValues[0], checkValues[0] - 2);
		}
		if(checkValues[1] >= 0){
			SwapAdvanceOrder(lines, checkValues[1], checkValues[1] - 2);
		}
		_battleOrder = lines;
	}
	
	/// <summary>
	/// Moves the entry at from to index to by swapping it with its neighbour one step at a time.
	/// The entries in between shift one place toward from and keep their order.
	/// </summary>
	private void SwapAdvanceOrder(List<int> order, int from, int to){
		if(from == to){
			return;
		}
		var d = from < to ? 1 : -1;
		while(from != to){
			var fromD = from + d;
			var tmp = order[from];
			order[from] = order[fromD];
			order[fromD] = tmp;
			from += d;
		}
	}

	/// <summary>
	/// コミュレーターに応じて音声を鳴らす
	/// </summary>
	private IEnumerator CoPlayVoice(){
		// The user's grade class picks a block of five voice numbers. Int Random.Range excludes
		// its upper bound, so A and S draw from 10701..10705, B from 10706..10710, and so on.
		var soundNo = 0;
		switch(TDGrade.GetClassId(TDDataManager.instance.userData.gradeId)){
			case TDGrade.ClassId.A: case TDGrade.ClassId.S:
				soundNo = UnityEngine.Random.Range(10701, 10706);
				break;
			case TDGrade.ClassId.B:
				soundNo = UnityEngine.Random.Range(10706, 10711);
				break;
			case TDGrade.ClassId.C:
				soundNo = UnityEngine.Random.Range(10711, 10716);
				break;
			default:
				soundNo = UnityEngine.Random.Range(10716, 10721);
				break;
		}
		if(soundNo > 0){
			var affiliationInfo = AffiliationInfo.GetAffiliationInfo((TDAffiliationCode)TDDataManager.instance.userData.affiliation, true);
			_naviCharacter.characterNo = affiliationInfo.no;
			_naviCharacter.characterPattern = 4;
			_naviCharacter.ShowCharacter(NaviCharacter.Position.Center);
			// Waits for the navigator to finish moving in before it talks, and waits again after
			// hiding so the pattern reset happens once it has left.
			while(_naviCharacter.isMoving){
				yield return 0;
			}
			var startTime = Time.time;
			_naviCharacter.PlayVoice(soundNo, null, null);
			while(_naviCharacter.isTalking){
				yield return 0;
			}
			// Keeps the navigator up for at least three seconds from the start of the voice. A
			// voice that ends after 1.2 seconds adds a 1.8 second wait.
			if(Time.time - startTime < 3f){
				yield return new WaitForSeconds(3f - (Time.time - startTime));
			}
			yield return new WaitForSeconds(0.5f);
			_naviCharacter.HideBalloon(true);
			yield return new WaitForSeconds(0.2f);
			_naviCharacter.HideCharacter(NaviCharacter.Position.LeftOut, true);
			while(_naviCharacter.isMoving){
				yield return 0;
			}
			// Pattern 4 is set only for this appearance, and setting 1 here restores the pattern
			// afterwards.
			_naviCharacter.characterPattern = 1;
		}
	}

	/// <summary>
	/// 戦闘開始
	/// </summary>
	private IEnumerator CoBattleAll(){
		// Per-line unit lists for each side, filled from column 2 down to column 0. GetIdleUnit
		// and the kill removal work in that order.
		var linesAlly = new List<DominionBattleUnit>[5];
		var linesEnemy = new List<DominionBattleUnit>[5];
		for(var i = 0; i < 5; i++){
			linesAlly[i] = new List<DominionBattleUnit>();
			linesEnemy[i] = new List<DominionBattleUnit>();
		}
		_deadUnits = new List<DominionBattleUnit>();
		for(var y = 0; y < 5; y++){
			for(var x = 2; x >= 0; x--){
				var seqId = _player.resource.allyFormationPlacement[x][y];
				if(seqId > 0){
					linesAlly[y].Add(_player.resource.GetAllyUnit(seqId));
				}
				seqId = _player.resource.enemyFormationPlacement[x][y];
				if(seqId > 0){
					linesEnemy[y].Add(_player.resource.GetEnemyUnit(seqId));
				}
			}
		}
		// Iterates a copy because lines with an empty side are removed from _battleOrder during
		// the loop. Such a line never fights.
		foreach (var line in _battleOrder.ToArray()) {
			if(linesAlly[line].Count == 0 || linesEnemy[line].Count == 0){
				_battleOrder.Remove(line);
			}
		}
		// Each unit walks forward 45 per column index plus one, allies to the right and enemies to
		// the left, so a unit in column 2 moves 135. The tweens last 0.4 to 0.6 seconds, which
		// matches the 0.6 second wait before all units switch to Idle.
		foreach(var unit in _player.resource.allyUnits){
			unit.unit.Play("Walk", 0);
			var pos = unit.gameObject.transform.localPosition;
			pos.x += (_player.allyGrid.GetCellIndexX(unit.gridIndex) + 1) * 45;
			pos.y -= 50;
			TweenPosition.Begin(unit.gameObject, UnityEngine.Random.Range(0.4f, 0.6f), pos);
		}
		foreach(var unit in _player.resource.enemyUnits){
			unit.unit.Play("Walk", 0);
			var pos = unit.gameObject.transform.localPosition;
			pos.x -= (_player.enemyGrid.GetCellIndexX(unit.gridIndex) + 1) * 45;
			pos.y -= 50;
			TweenPosition.Begin(unit.gameObject, UnityEngine.Random.Range(0.4f, 0.6f), pos);
		}
		yield return	new WaitForSeconds(0.6f);
		foreach(var unit in _player.resource.allyUnits){
			unit.unit.Play("Idle", 0);
		}
		foreach(var unit in _player.resource.enemyUnits){
			unit.unit.Play("Idle", 0);
		}

		var buffer = new List<DominionBattleUnit>[2];
		// startTime is taken after the walk. passedTime, the seconds since then measured at the
		// start of each round, drives the kill chance in PlayAttack_Default.
		var startTime = Time.time;
		float passedTime = 0f;

		yield return 0;
		while(_battleOrder.Count > 0){
			var currentTiem = Time.time;
			passedTime = currentTiem - startTime;

			// 順番をランダムにする。
			var order = new int[]{0,1,2,3,4};
			for(var i=0;i<order.Length;i++){
				var rnd=UnityEngine.Random.Range(i, order.Length);
				if(i != rnd){
					var d = order[i];
					order[i] = order[rnd];
					order[rnd] = d;
				}
			}

			for(var i = 0; i < 5; i++){
				var y = order[i];

				if(linesAlly[y].Count == 0 || linesEnemy[y].Count == 0){
					continue;
				}
				bool winnerFlag;
				// A coin flip picks which side strikes first. winnerFlag is true for the attacker
				// only when that attacker's side wins this line, so only the winning side of a
				// line can knock units down.
				if(UnityEngine.Random.Range(0, 2) == 1){
					winnerFlag = _player.resource.IsWinnerLine(y);
					buffer[0] = linesAlly[y];
					buffer[1] = linesEnemy[y];
				}else{
					winnerFlag = !_player.resource.IsWinnerLine(y);
					buffer[0] = linesEnemy[y];
					buffer[1] = linesAlly[y];
				}

				PlayUnitAttack(buffer[0], buffer[1], winnerFlag, y, passedTime);
				// The reply is skipped if the first attack emptied the other side.
				if(buffer[1].Count > 0){
					PlayUnitAttack(buffer[1], buffer[0], !winnerFlag, y, passedTime);
				}
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
			}
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.6f));
			// Skip is checked only once per round, so a tap ends the fight after the current round
			// and the remaining lines are left as they are.
			if(_isSkipAnimation == true){
				yield break;
			}
		}
	}
	
	
	/// <summary>
	/// Knocks down every unit in the list through DonwUnit. It does not remove them from any line
	/// list.
	/// </summary>
	private void DownUnit(List<DominionBattleUnit> units){
		foreach (var u in units) {
			DonwUnit(u);
		}
	}
	
	/// <summary>
	/// ユニットによる攻撃を行う
	/// </summary>
	/// <param name="attackers">攻撃ユニット</param>
	/// <param name="targets">ターゲット群</param>
	/// <param name="isWinner">勝敗</param>
	/// <param name="line">行</param>
	/// <param name="passedTime">戦闘開始からの経過時間</param>
	private void PlayUnitAttack(List<DominionBattleUnit> attackers, List<DominionBattleUnit> targets, bool isWinner, int line, float passedTime){
		// 攻撃ユニットをランダムに選ぶ
		var attacker = attackers[UnityEngine.Random.Range(0, attackers.Count)];
		var owner = attacker.summoner;
		
		var target = GetIdleUnit(targets);

		// ユニットがidleでない(攻撃中などなら攻撃をキャンセルしてその場を終える)
		if(attacker.unit.IsPlaying("Idle")){
			var atkTypeDetail = TDCardUtility.GetAtkTypeDetail((AtkType)attacker.cardData.atkType);
			// Heal types play the heal effect on every unit of their own side. They still hit the
			// target, but without the attack animation or effects.
			if(atkTypeDetail.isHeal){
				if(attacker != null){
					PlayAttak_Heal(attacker, attackers, target, targets, line, passedTime, isWinner);
					if(target != null){
						PlayAttack_Default(attacker, target, targets, line, passedTime, isWinner, false);
					}
				}
			}else if(attacker != null && target != null){
				PlayAttack_Default(attacker, target, targets, line, passedTime, isWinner, true);
			}
			
		}
	}
	
	private void PlayAttak_Heal(DominionBattleUnit attacker, List<DominionBattleUnit> attackers, DominionBattleUnit target, List<DominionBattleUnit> targets, int line, float passedTime, bool isWinner){
		// Plays the heal motion on the attacker, queues a return to Idle, and shows the heal
		// effect on the whole attacking list.
		attacker.unit.Play("Attack0", 1);
		attacker.unit.PlayQueued("Idle", 0);
		foreach (var unit in attackers) {
			unit.ShowEffect(EffectId.E00013Heal);
		}
	}


	/// <summary>
	/// Returns the first unit in list order that is playing Idle, or null if none is.
	/// </summary>
	private DominionBattleUnit GetIdleUnit(IEnumerable<DominionBattleUnit> targets){
		DominionBattleUnit result = null;
		foreach (var target in targets) {
			if (target.unit.IsPlaying ("Idle")) {
				result = target;
				break;
			}
		}
		return result;
	}

	private IEnumerator CoWinLine(List<DominionBattleUnit> winners, List<DominionBattleUnit> loosers){
		yield return new WaitForSeconds(1f);
		while(true){
			foreach (var winner in winners) {
				if(false == winner.unit.IsPlaying("Skill")){
					winner.unit.CancelAnimation();
					winner.unit.Play("Skill", 0);
				}
			}
			yield return 0;
		}
	}
	
	//通常攻撃
	private void PlayAttack_Default(DominionBattleUnit attacker, DominionBattleUnit target, List<DominionBattleUnit> targets, int line, float passedTime, bool isWinner, bool isEffect){
		// targetが指定されていない場合は実行を終了
		if(target == null){
			return;
		}
		if(isEffect){
			var animationActKey = "Attack" + attacker.attribute;
			if(attacker.unit.hasAnimation(animationActKey)){
				attacker.unit.Play("Attack" + attacker.attribute, 1);
			}else{
				attacker.unit.Play("Attack0", 1);
			}
			attacker.unit.PlayQueued("Idle", 0);
			var effectInfo = TDCardUtility.GetDominionSkillEffect ((Attribute)attacker.attribute);
			attacker.ShowEffect (effectInfo.attackEffect);
			target.ShowEffect (effectInfo.damageEffect);
		}
			
		// target comes from targets, so targets.Count is at least one here and only isWinner
		// decides whether a kill is possible. The chance then grows with time and with the square
		// of the remaining targets. With 2 targets at 4 seconds the product is 0.8 to 4.8, and a
		// kill happens once the random factor passes 0.0625. With 1 target it needs more than 3.33
		// seconds.
		var isKill = isWinner && (_battleOrder[0] == line || targets.Count > 0);
		if(isKill == true){
			isKill = UnityEngine.Random.Range(0.05f, 0.3f) * passedTime * (targets.Count * targets.Count) > 1f;
		}
		if(isKill){
			const float scale = 2.0f;
			var t = 0.5f;
			// Shakes the stage panel for half a second on every kill.
			iTween.ShakePosition(_player.stageRootPanel.gameObject,iTween.Hash("x", 10f * scale, "y", 20f * scale, "time", t, "isLocal", true, "name","shake"));
			iTween.ShakeRotation(_player.stageRootPanel.gameObject,iTween.Hash("z", 2.5f * scale, "time", t, "isLocal", true, "name","shake"));
			
			// Removing the target from its line list takes it out of future target picks. When the
			// list empties, the line leaves _battleOrder, which is what ends CoBattleAll's loop,
			// and the attacker's summoner counts the win at the attacker's screen position.
			targets.Remove(target);
			DonwUnit(target);
			if(targets.Count == 0){
				_battleOrder.Remove(line);
				attacker.summoner.winCounter.WinCount((Vector2)_player.stageCamera.WorldToScreenPoint(attacker.transform.position));
			}
		}else{
			// A hit that does not kill plays Damage and then returns to Idle.
			target.unit.Play("Damage", 1);
			target.unit.PlayQueued("Idle", 0);
		}
	}

	/// <summary>
	/// Cancels the current animation, plays Down, greys the mesh and records the unit in _deadUnits
	/// so CoGutsPose skips it. The unit is then pushed 10 to 19 units outward with a bounce, allies
	/// to the left and enemies to the right.
	/// </summary>
	private void DonwUnit(DominionBattleUnit target){
		target.unit.CancelAnimation();
		target.unit.Play("Down", 1);
		target.unit.meshColor = new Color(0.4f, 0.4f, 0.4f, 0.8f);
		_deadUnits.Add(target);
		
		// エフェクト表示
		target.ShowEffect(EffectId.E00002DeadUnit);

		var pos = target.transform.localPosition;
		switch (target.summoner.summonerType) {
			case DominionBattleSummoner.Type.Ally:
				pos.x -= 10 + UnityEngine.Random.Range(0, 10);
				break;
			case DominionBattleSummoner.Type.Enemy:
				pos.x += 10 + UnityEngine.Random.Range(0, 10);
				break;
		}
		var tws = TweenPosition.Begin (target.gameObject, 0.2f, pos);
		tws.method = UITweener.Method.BounceOut;
	}

	//遠距離攻撃
	private void PlayAttack_Range(GameObject owner, GameObject target, S201_SkillData skill = null){
		GameObject arrow = null;
		// Spawns the _rangeAttack prefab at the owner. If it has an arrow component, the arrow is
		// aimed at target with a one second duration, and OnHitArrow reads the same owner, target
		// and skill fields back.
		arrow = (GameObject)GameObject.Instantiate (_rangeAttack, owner.transform.position,  _rangeAttack.transform.rotation);
		var arrowBehaviour = arrow.GetComponent<S201_ArrowBehaviour> ();
		if (arrowBehaviour != null) {
			arrowBehaviour.owner = owner;
			arrowBehaviour.target = target;
			arrowBehaviour.transform.position = owner.transform.position;
			arrowBehaviour.duration = 1.0f;
			arrowBehaviour.skill = skill;
		}
	}


	
	public void OnHitArrow(S201_ArrowBehaviour arrow) {
		var owner = arrow.owner;
		var target = arrow.target;
		BaseUnitBehaviour ownerUnit = null;
		BaseUnitBehaviour targetUnit = null;
		// Does nothing unless both ends still exist, are active and carry unit data. A plain arrow
		// deals the owner's attack times arrow.rate and shows the owner's damage effect if that is
		// above zero. A skill arrow only shows the skill effect and deals no damage here. A target
		// still alive then plays Damage.
		if (owner != null && target != null && owner.active && target.active) {
			ownerUnit = owner.GetComponent<BaseUnitBehaviour>();
			targetUnit = target.GetComponent<BaseUnitBehaviour> ();
			if(ownerUnit != null
			   && ownerUnit.unitData != null
			   && targetUnit != null
			   && targetUnit.unitData != null
			   ){
				var rate = 0.0f;
				
				//通常攻撃
				if(arrow.skill == null){
					rate = ownerUnit.unitData.GetAtk ();
					rate *= arrow.rate;
					targetUnit.unitData.Damage(rate);
					if(rate > 0){
						TDEffectManager.instance.setEffect(ownerUnit.damagedEffectId ,targetUnit.gameObject.transform.position);
					}
					
				}
				//スキル攻撃
				else{
					TDEffectManager.instance.setEffect(arrow.skill.effectId ,targetUnit.gameObject.transform.position);
				}
				
				if (targetUnit.IsDead() == false) {
					targetUnit.Play("Damage", 1);
				}
			}
		}
	}

	public void OnTapButtonSkip(){
		// Hides the button at once, but the fight itself stops only at the end of its current
		// round.
		_isSkipAnimation = true;
		HideSkipButton();
	}

	///	スキップボタンの表示
	public IEnumerator CoShowSkipButton(){
		// Waits one frame before showing the button.
		yield return 0;
		_skipButton.gameObject.SetActiveRecursively(true);
	}

	///	スキップボタンの非表示
	public void HideSkipButton(){
		_skipButton.gameObject.SetActiveRecursively(false);
	}


}
