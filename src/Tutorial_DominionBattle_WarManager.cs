/*
 * Runs the scripted tutorial battle from card reveal to the result screen. PlayWar starts
 * CoPlayWar, which yields on each stage in turn: enemy card flips, line-by-line summons, element
 * bonuses, a voiced greeting, choosing the line order, the battle itself, a looping victory pose,
 * a closing message and the win or lose effect. Each line's outcome is fixed in advance by
 * resource.IsWinnerLine and isWinner. Randomness only shapes timing, which units fall and which
 * line ends first. CreateBattleLineOrder must run before CoBattleAll, and CoBattleAll must run
 * before CoGutsPose, because they pass _battleOrder and _deadUnits along.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_DominionBattle_WarManager : MonoBehaviour
{
	[SerializeField] private Tutorial_DominionBattle_Player _player;
	[SerializeField] private GameObject _backGround;
	[SerializeField] private NaviCharacter _naviCharacter;
	[SerializeField] private GameObject _rangeAttack;
	/// <summary>
	/// Line indices (cellY) whose fight is still undecided. A line is removed once one side is
	/// wiped out, and CoBattleAll loops until this list is empty. Its first entry is also read when
	/// deciding wipes.
	/// </summary>
	private List<int> _battleOrder;
	/// <summary>
	/// Recreated at the start of CoBattleAll and filled by DonwUnit. CoGutsPose reads it to leave
	/// fallen units out of the victory pose.
	/// </summary>
	private List<Tutorial_DominionBattle_Unit> _deadUnits;

	/// <summary>
	/// Returns the Coroutine so a caller can yield on it and wait for the whole sequence to finish.
	/// </summary>
	public Coroutine PlayWar()
	{
		return StartCoroutine(this.CoPlayWar());
	}

	/// <summary>
	/// Each yield on StartCoroutine waits for that stage to complete before moving on. The
	/// WaitForSeconds calls between stages set the pacing.
	/// </summary>
	private IEnumerator CoPlayWar()
	{
		_player.effect.HideVSIcon();

		TDGameObjectUtility.PlayAnimation (_player.formation.footer.animation, "Anim_Dominion_Footer_InOut", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
		TweenPosition tweenPos = TweenPosition.Begin (_backGround.gameObject, 1f, new Vector3 (0f, -190f, 450f));
		tweenPos.method = UITweener.Method.EaseInOut;

		_player.stageCamera.animation.Play ();

		yield return new WaitForSeconds( 1f );

		yield return StartCoroutine (this.CoReverseEnemyCards());

		yield return new WaitForSeconds( 1f );

		yield return StartCoroutine (this.CoSummonUnits());

		_player.allyGrid.HideGridView (0f);
		_player.enemyGrid.HideGridView (0f);

		// チュートリアル摘要値発表
		yield return new WaitForSeconds( 0.5f );

		yield return StartCoroutine (this.CoElementBonus());

		yield return new WaitForSeconds (0.2f);

		yield return StartCoroutine (this.CoPlayVoice ());

		yield return new WaitForSeconds( 1f );

		CreateBattleLineOrder ();		// 進行順を決める

		yield return new WaitForSeconds (0.5f);

		_player.allySummoner.winCounter.ShowCounter ();
		_player.enemySummoner.winCounter.ShowCounter ();

		yield return new WaitForSeconds( 1.7f );

		yield return _player.effect.EffectWarStart ();

		yield return new WaitForSeconds( 0.5f );

		yield return StartCoroutine (this.CoBattleAll());

		// Started without a yield because it never ends. It must come after CoBattleAll, which
		// creates the _deadUnits list it reads.
		StartCoroutine (this.CoGutsPose ());		// ガッツポーズを常に取り続ける

		yield return StartCoroutine(this.CoDescription ());

		yield return new WaitForSeconds (0.2f);

		// EffectWin is yielded on. EffectLose is not, so the lose branch waits a fixed 4 seconds
		// instead.
		if (_player.resource.isWinner) {
			TDSoundManager.Instance.PlayBGM (TDSoundManager.BGM_WinAndResult, true, 3f);
			yield return _player.effect.EffectWin ();
		} else {
			TDSoundManager.Instance.PlayBGM (TDSoundManager.BGM_Lose, true, 3f);
			_player.effect.EffectLose ();

			yield return new WaitForSeconds (4f);
		}

		yield return new WaitForSeconds( 1f );

		// フィルターを掛けて「結果発表」ボタン待ちにでもして、タイミング次第で遷移させる。
		_player.effect.ShowFilter();

		yield return new WaitForSeconds( 0.5f );
	}

	/// <summary>
	/// Brings the navi message in, shows message 11910 and moves it out. Each step is yielded, so
	/// the three steps run one after another.
	/// </summary>
	private IEnumerator CoDescription ()
	{
		NaviMessage naviChara = _player.naviMessage;
		naviChara.ClearMessae ();

		yield return naviChara.Move (NaviCharacter.Position.Center, NaviCharacter.Position.Bottom);
		yield return naviChara.TalkMessage (11910);
		yield return naviChara.Move (NaviCharacter.Position.BottomOut, NaviCharacter.Position.None);
	}

	/// <summary>
	/// Picks the winning side, then each frame restarts "Skill" on every living unit of that side
	/// whose Skill animation has stopped. This keeps the pose looping until the coroutine is
	/// stopped.
	/// </summary>
	private IEnumerator CoGutsPose ()
	{
		Tutorial_DominionBattle_Unit[] units = _player.resource.isWinner ? _player.resource.allyUnits : _player.resource.enemyUnits;

		while (true) {
			foreach (var u in units) {
				if (!_deadUnits.Contains (u)) {
					if (!u.unit.IsPlaying ("Skill")) {
						u.unit.CancelAnimation ();
						u.unit.Play ("Skill");
					}
				}
			}
			yield return 0;
		}
	}

	/// <summary>
	/// For each of the 5 lines, first gathers the occupied ally and enemy units across the 3
	/// columns. Then, cell by cell, each unit checks its bonus against the opposing side of the
	/// same line. A seqId above 0 marks an occupied cell, and placement is indexed [column][line].
	/// </summary>
	private IEnumerator CoElementBonus()
	{
		TDAlgorithm.CompareFunction<Tutorial_DominionBattle_Unit> compare = delegate(Tutorial_DominionBattle_Unit a, Tutorial_DominionBattle_Unit b) {
			return a.gridIndex - b.gridIndex;
		};

		yield return 0;

		bool showEffect = false;
		for (int line = 0; line < 5; ++line) {
			List<Tutorial_DominionBattle_Unit> allyUnits = new List<Tutorial_DominionBattle_Unit>();
			List<Tutorial_DominionBattle_Unit> enemyUnits = new List<Tutorial_DominionBattle_Unit>();
			for (int x = 0; x < 3; ++x) {
				int allySeqId = _player.resource.allyFormationPlacement [x] [line];
				int enemySeqId = _player.resource.enemyFormationPlacement [x] [line];
				if (allySeqId > 0) {
					allyUnits.Add (_player.resource.GetAllyUnit (allySeqId));
				}
				if (enemySeqId > 0) {
					enemyUnits.Add (_player.resource.GetEnemyUnit (enemySeqId));
				}
			}
			for (int x = 0; x < 3; ++x) {
				int allySeqId = _player.resource.allyFormationPlacement [x] [line];
				int enemySeqId = _player.resource.enemyFormationPlacement [x] [line];
				if (allySeqId > 0 || enemySeqId > 0) {
					bool isShow = false;
					Tutorial_DominionBattle_Unit unit;
					if (allySeqId > 0) {
						unit = _player.resource.GetAllyUnit (allySeqId);
						if (unit.ShowElementBonus (enemyUnits)) {
							isShow = true;
						}
					}
					if (enemySeqId > 0) {
						unit = _player.resource.GetEnemyUnit (enemySeqId);
						if (unit.ShowElementBonus (allyUnits)) {
							isShow = true;
						}
					}
					if (isShow) {
						showEffect = true;
						// Pauses only on cells that actually showed a bonus, so lines without
						// matchups cost no time.
						yield return new WaitForSeconds (0.3f);
					}
				}
			}
		}

		// If any bonus appeared, all bonuses stay visible for one more second and are then hidden
		// on every unit of both sides.
		if (showEffect) {
			yield return new WaitForSeconds (1f);

			foreach (var u in _player.resource.allyUnits) {
				u.HideElementBonus ();
			}
			foreach (var u in _player.resource.enemyUnits) {
				u.HideElementBonus ();
			}
		}
	}

	/// <summary>
	/// Summons line by line, column by column. The ally and enemy units in the same cell appear
	/// together, followed by a 0.3-second pause. A cell that is empty on both sides is skipped
	/// without waiting, so a full 5x3 grid takes about 4.5 seconds.
	/// </summary>
	private IEnumerator CoSummonUnits()
	{
		TDAlgorithm.CompareFunction<Tutorial_DominionBattle_Unit> compare = delegate(Tutorial_DominionBattle_Unit a, Tutorial_DominionBattle_Unit b) {
			return a.gridIndex - b.gridIndex;
		};

		yield return 0;

		for (int line = 0; line < 5; ++ line) {
			for (int x = 0; x < 3; ++x) {
				int allySeqId = _player.resource.allyFormationPlacement[x][line];
				int enemySeqId = _player.resource.enemyFormationPlacement[x][line];
				if (allySeqId > 0 || enemySeqId > 0) {
					Tutorial_DominionBattle_Unit unit;
					if (allySeqId > 0) {
						unit = _player.resource.GetAllyUnit(allySeqId);
						unit.SummonUnit ();
					}
					if (enemySeqId > 0) {
						unit = _player.resource.GetEnemyUnit(enemySeqId);
						unit.SummonUnit ();
					}
					yield return new WaitForSeconds (0.3f);
				}
			}
		}
	}

	private IEnumerator CoReverseEnemyCards()
	{
		foreach (var unit in _player.resource.enemyUnits) {
			// Each flip lasts 0.2 seconds but the next one starts after 0.1 seconds, so
			// neighbouring flips overlap.
			unit.stageCard.ReverseImage (0.2f);
			yield return new WaitForSeconds (0.1f);
		}
	}

	/// <summary>
	/// Shuffles the line indices (Fisher–Yates), then looks at positions 3 and 4. It requires
	/// countCellY to be at least 5, and CoBattleAll uses the values as indices into five-entry
	/// arrays.
	/// </summary>
	private void CreateBattleLineOrder()
	{
		// BattleOrderは0から始まり5で終了。
		// 各数値は戦闘を行う番号(cellY)を意味する。
		int n = _player.allyGrid.countCellY;

		List<int> order = new List<int> ();
		for (int i = 0; i < n; ++i) {
			order.Add (i);
		}

		// ランダムでスワップ
		for (int i = 0; i < order.Count; ++i) {
			int rnd = UnityEngine.Random.Range(i, order.Count);
			if (i != rnd) {
				int k = order[i];
				order[i] = order[rnd];
				order[rnd] = k;
			}
		}

		// 自陣勝ちのときは負け確率の高い戦列(4,5列目)を後ろに下げる
		int[] indices = new int[2];
		if (_player.resource.isWinner) {
			// Both indices are read from the order before any move. The first move only touches
			// positions 1 to 3, so position 4 is unchanged when the second move runs.
			indices [0] = !_player.resource.IsWinnerLine (order [3]) ? 3 : -1;
			indices [1] = !_player.resource.IsWinnerLine (order [4]) ? 4 : -1;
		} else {
			indices [0] = _player.resource.IsWinnerLine (order [3]) ? 3 : -1;
			indices [1] = _player.resource.IsWinnerLine (order [4]) ? 4 : -1;
		}
		if (indices[0] >= 0) {
			SwapAdvanceOrder (order, indices [0], indices [0] - 2);
		}
		if (indices[1] >= 0) {
			SwapAdvanceOrder (order, indices [1], indices [1] - 2);
		}

		_battleOrder = order;
	}

	/// <summary>
	/// Moves the element at from to position to by adjacent swaps, shifting the elements in between
	/// one step toward from and keeping their relative order. Example: (order [2,0,4,1,3], from 3,
	/// to 1) gives [2,0,1,4,3] and then [2,1,0,4,3]. It works in either direction.
	/// </summary>
	private void SwapAdvanceOrder(List<int> order, int from, int to)
	{
		// fromからtoまでを一個ずつ移動。oo-xを-ooxに、のような感じ。
		if (from == to) {
			return;
		}
		int dir = from < to ? 1 : -1;
		while (from != to) {
			int i = from + dir;
			int k = order [from];
			order [from] = order [i];
			order [i] = k;
			from += dir;
		}
	}

	private IEnumerator CoPlayVoice()
	{
		// 挨拶が始まったらイリス=ウォーから挨拶
		// 立ち絵を表示
		AffiliationInfo info = AffiliationInfo.GetAffiliationInfo((TDAffiliationCode)TDDataManager.instance.userData.affiliation, true);
		// Shows the character of the user's affiliation in a temporary pattern. The pattern is
		// reset to Normal after the character leaves.
		_naviCharacter.characterNo = info.no;
		_naviCharacter.characterPattern = (int)TDCharacterImage.PatternID.Resist_Capture_Netori;
		_naviCharacter.ShowCharacter (NaviCharacter.Position.Center);
		while (_naviCharacter.isMoving) {
			yield return 0;
		}

		float startTime = Time.time;
		_naviCharacter.PlayVoice (10701, null, null);
		while (_naviCharacter.isTalking) {
			yield return 0;
		}

		// Keeps the greeting on screen for at least 3 seconds from the start of the voice. For
		// example, a 1.2-second voice gets a further 1.8-second wait.
		if (Time.time - startTime < 3f) {
			yield return new WaitForSeconds (3f - (Time.time - startTime));
		}

		yield return new WaitForSeconds (0.5f);

		_naviCharacter.HideBalloon (true);

		yield return new WaitForSeconds (0.2f);

		_naviCharacter.HideCharacter (NaviCharacter.Position.LeftOut, true);
		while (_naviCharacter.isMoving) {
			yield return 0;
		}

		// 立ち絵戻す
		_naviCharacter.characterPattern = (int)TDCharacterImage.PatternID.Normal;
	}

	/// <summary>
	/// Builds per-line unit lists, marches both sides forward, then runs rounds. In each round
	/// every remaining line, in random order, trades an attack and a possible counterattack.
	/// </summary>
	private IEnumerator CoBattleAll()
	{
		List<Tutorial_DominionBattle_Unit>[] linesAlly = new List<Tutorial_DominionBattle_Unit>[5];
		List<Tutorial_DominionBattle_Unit>[] linesEnemy = new List<Tutorial_DominionBattle_Unit>[5];
		for (int i = 0; i < 5; ++i) {
			linesAlly [i] = new List<Tutorial_DominionBattle_Unit> ();
			linesEnemy [i] = new List<Tutorial_DominionBattle_Unit> ();
		}

		_deadUnits = new List<Tutorial_DominionBattle_Unit> ();

		// 各攻撃力をソートするために配列に入れていく
		for (int y = 0; y < 5; ++y) {
			// Columns are added from 2 down to 0, so GetIdleUnit checks column 2 first.
			for (int x = 2; x >= 0; --x) {
				int seqId = _player.resource.allyFormationPlacement [x] [y];
				if (seqId > 0) {
					linesAlly [y].Add (_player.resource.GetAllyUnit (seqId));
				}
				seqId = _player.resource.enemyFormationPlacement [x] [y];
				if (seqId > 0) {
					linesEnemy [y].Add (_player.resource.GetEnemyUnit (seqId));
				}
			}
		}
		// A line with an empty side is skipped by the round loop and would never leave
		// _battleOrder, so it is dropped here. The loop iterates a copy because the list is
		// changed inside it.
		foreach (int line in _battleOrder.ToArray()) {
			if (linesAlly [line].Count == 0 || linesEnemy [line].Count == 0) {
				_battleOrder.Remove (line);
			}
		}

		// 開戦アニメーション
		foreach (var u in _player.resource.allyUnits) {
			u.unit.Play ("Walk");
			Vector3 pos = u.gameObject.transform.localPosition;
			// Each ally steps right and each enemy steps left by (column + 1) * 45, and both drop
			// 50. Column 2 moves 135. Tween lengths are random from 0.4 to 0.6 seconds, so the
			// 0.6-second wait covers the slowest one.
			pos.x += (_player.allyGrid.GetCellIndexX(u.gridIndex) + 1) * 45;
			pos.y -= 50;
			TweenPosition.Begin (u.gameObject, UnityEngine.Random.Range(0.4f, 0.6f), pos);
		}
		foreach (var u in _player.resource.enemyUnits) {
			u.unit.Play ("Walk");
			Vector3 pos = u.gameObject.transform.localPosition;
			pos.x -= (_player.enemyGrid.GetCellIndexX(u.gridIndex) + 1) * 45;
			pos.y -= 50;
			TweenPosition.Begin (u.gameObject, UnityEngine.Random.Range(0.4f, 0.6f), pos);
		}
		yield return new WaitForSeconds (0.6f);
		foreach (var u in _player.resource.allyUnits) {
			u.unit.Play ("Idle");
		}
		foreach (var u in _player.resource.enemyUnits) {
			u.unit.Play ("Idle");
		}

		// Reused each line to hold [side striking first, side responding].
		var buffer = new List<Tutorial_DominionBattle_Unit>[2];
		float startTime = Time.time;
		float passedTime = 0f;

		yield return 0;

		while (_battleOrder.Count > 0) {
			// 各列通り終わるたびに時間を更新
			float currentTiem = Time.time;
			// passedTime grows with each round and raises the wipe chance in PlayAttack_Default,
			// which is what drives the battle to an end.
			passedTime = currentTiem - startTime;

			int[] order = new int[]{ 0, 1, 2, 3, 4 };
			for (int i = 0; i < order.Length; ++i) {
				int rnd = UnityEngine.Random.Range(i, order.Length);
				if (i != rnd) {
					int k = order[i];
					order[i] = order[rnd];
					order[rnd] = k;
				}
			}

			for (int i = 0; i < order.Length; ++i) {
				int y = order [i];

				if (linesAlly [y].Count == 0 || linesEnemy [y].Count == 0) {
					// 全滅している戦列はスキップ
					continue;
				}

				bool winnerFlag;
				// A coin flip decides who strikes first. winnerFlag is then converted so it always
				// says whether buffer[0], the side striking first, is the side that wins this
				// line. IsWinnerLine is read from the ally side's point of view.
				if (UnityEngine.Random.Range (0, 2) == 1) {
					winnerFlag = _player.resource.IsWinnerLine (y);
					buffer [0] = linesAlly [y];
					buffer [1] = linesEnemy [y];
				} else {
					winnerFlag = !_player.resource.IsWinnerLine (y);
					buffer [0] = linesEnemy [y];
					buffer [1] = linesAlly [y];
				}

				PlayUnitAttack (buffer [0], buffer [1], winnerFlag, y, passedTime);

				// 攻撃を行うユニットが、攻撃を受ける側の場合もある。
				// 攻撃を受けてからの次の行動として行われる。
				// 攻撃した後に受けることが多い。
				if (buffer [1].Count > 0) {
					PlayUnitAttack (buffer [1], buffer [0], !winnerFlag, y, passedTime);
				}

				// 各戦列決着ごとの間
				yield return new WaitForSeconds (UnityEngine.Random.Range (0.1f, 0.2f));
			}

			// 戦列ごとの間
			yield return new WaitForSeconds (UnityEngine.Random.Range (0.2f, 0.6f));
		}
	}

	private void DownUnit(List<Tutorial_DominionBattle_Unit> units)
	{
		foreach (var u in units) {
			DonwUnit (u);
		}
	}

	/// <summary>
	/// Picks a random attacker and the first idle target. Nothing happens unless the attacker is
	/// idle, so a unit still mid-animation is not sent in again. Healers heal their own side and
	/// then attack with no visual effect.
	/// </summary>
	private void PlayUnitAttack(List<Tutorial_DominionBattle_Unit> attackers, List<Tutorial_DominionBattle_Unit> targets, bool isWinner, int line, float passedTime)
	{
		Tutorial_DominionBattle_Unit attacker = attackers[UnityEngine.Random.Range(0, attackers.Count)];
		Tutorial_DominionBattle_Summoner attackerSum = attacker.summoner;
		Tutorial_DominionBattle_Unit target = GetIdleUnit(targets);

		if (attacker.unit.IsPlaying ("Idle")) {
			AtkTypeDetail atkDetail = TDCardUtility.GetAtkTypeDetail ((AtkType)attacker.cardData.atkType);
			if (atkDetail.isHeal) {
				if (attacker != null) {
					PlayAttak_Heal (attacker, attackers, target, targets, line, passedTime, isWinner);
					if (target != null) {
						PlayAttack_Default (attacker, target, targets, line, passedTime, isWinner, false);
					}
				}
			} else {
				if (attacker != null && target != null) {
					PlayAttack_Default (attacker, target, targets, line, passedTime, isWinner, true);
				}
			}
		}
	}

	/// <summary>
	/// Plays Attack0 and then returns to Idle, and shows the heal effect on every unit in the
	/// attacker's line list.
	/// </summary>
	private void PlayAttak_Heal(Tutorial_DominionBattle_Unit attacker, List<Tutorial_DominionBattle_Unit> attackers, Tutorial_DominionBattle_Unit target, List<Tutorial_DominionBattle_Unit> targets, int line, float passedTime, bool isWinner)
	{
		// アニメーションを再生
		attacker.unit.Play ("Attack" + 0, 1);
		attacker.unit.PlayQueued ("Idle");

		foreach (var a in attackers) {
			a.ShowEffect (EffectId.E00013Heal);
		}
	}

	/// <summary>
	/// Returns the first unit in list order that is playing Idle, or null if every unit is busy.
	/// </summary>
	private Tutorial_DominionBattle_Unit GetIdleUnit (IEnumerable<Tutorial_DominionBattle_Unit> targets)
	{
		Tutorial_DominionBattle_Unit unit = null;
		foreach (var t in targets) {
			if (t.unit.IsPlaying ("Idle")) {
				unit = t;
				break;
			}
		}
		return unit;
	}

	/// <summary>
	/// After one second, keeps restarting the Skill animation on every winner each frame, in the
	/// same way as CoGutsPose.
	/// </summary>
	private IEnumerator CoWinLine (List<Tutorial_DominionBattle_Unit> winners, List<Tutorial_DominionBattle_Unit> loosers)
	{
		yield return new WaitForSeconds (1f);
		while (true) {
			foreach (var u in winners) {
				if (!u.unit.IsPlaying ("Skill")) {
					u.unit.CancelAnimation ();
					u.unit.Play ("Skill");
				}
			}
			yield return 0;
		}
	}

	private void PlayAttack_Default(
		Tutorial_DominionBattle_Unit attacker,
		Tutorial_DominionBattle_Unit target,
		List<Tutorial_DominionBattle_Unit> targets,
		int line,
		float passedTime,
		bool isWinner,
		bool isEffect
	)
	{
		if (target == null) {
			return;
		}

		// キャラクターの攻撃モーションはエフェクトTAPが無いので、エフェクトは通常攻撃と同じ物
		if (isEffect) {
			// Uses the "Attack" + attribute animation when the unit has it and falls back to
			// Attack0 otherwise. Attack and damage effects come from the attribute's dominion
			// skill effect.
			string soundCueName = "Attack" + attacker.attribute;			// PlayAnimationに載せるSE指定
			if (attacker.unit.hasAnimation (soundCueName)) {
				attacker.unit.Play ("Attack" + attacker.attribute, 1);
			} else {
				attacker.unit.Play ("Attack0", 1);
			}
			attacker.unit.PlayQueued ("Idle");
			attacker.ShowEffect(TDCardUtility.GetDominionSkillEffect((Attribute)attacker.attribute).attackEffect);
			target.ShowEffect(TDCardUtility.GetDominionSkillEffect((Attribute)attacker.attribute).damageEffect);
		}

		bool flag = isWinner && (_battleOrder[0] == line || targets.Count > 0);			// 全滅したら戦勝
		if (flag) {
			// A wipe happens only when random(0.05 to 0.3) * passedTime * targets² is above 1.
			// With 3 targets at 2 seconds the product is 0.9 to 5.4, so a wipe is likely. With 1
			// target at 2 seconds it is 0.1 to 0.6, so no wipe happens. The last unit of a line
			// therefore survives longest.
			flag = 1f < (UnityEngine.Random.Range (0.05f, 0.3f) * passedTime * (targets.Count * targets.Count));				// 全滅確率
		}

		if (flag) {
			// Shakes the whole stage panel in both position and rotation for half a second to mark
			// a fallen unit.
			float shakeScale = 2f;
			float shakeDuration = 0.5f;
			// 全滅
			iTween.ShakePosition (
				_player.stageRootPanel.gameObject, iTween.Hash (
					"x", 10f * shakeScale,
					"y", 20f * shakeScale,
					"time", shakeDuration,
					"isLocal", true,
					"name", "shake"
				)
			);
			iTween.ShakeRotation (
				_player.stageRootPanel.gameObject, iTween.Hash (
					"z", 2.5f * shakeScale,
					"time", shakeDuration,
					"isLocal", true,
					"name", "shake"
				)
			);
			// The target is removed from its line list before the count check. When the list
			// empties, the line leaves _battleOrder and the attacker's summoner gains a win at the
			// attacker's screen position.
			targets.Remove (target);
			DonwUnit (target);
			if (targets.Count == 0) {
				_battleOrder.Remove (line);
				attacker.summoner.winCounter.WinCount (_player.stageCamera.WorldToScreenPoint(attacker.transform.position));
			}
		}
		else {
			// A hit that does not wipe only plays Damage, and the target then returns to Idle.
			target.unit.Play ("Damage", 1);
			target.unit.PlayQueued ("Idle");
		}
	}

	/// <summary>
	/// Plays Down, greys the unit out, records it as dead and shows the death effect. It then
	/// knocks the unit 10 to 19 units outward, with allies going left and enemies going right,
	/// using a 0.2-second bounce.
	/// </summary>
	private void DonwUnit(Tutorial_DominionBattle_Unit target)
	{
		target.unit.Play ("Down", 1);
		target.unit.meshColor = new Color (0.4f, 0.4f, 0.4f, 0.8f);
		_deadUnits.Add(target);

		target.ShowEffect (EffectId.E00002DeadUnit);

		Vector3 to = target.transform.localPosition;
		switch (target.summoner.summonerType) {
			case Tutorial_DominionBattle_Summoner.Type.Ally:
				to.x -= 10 + UnityEngine.Random.Range(0, 10);
				break;
			case Tutorial_DominionBattle_Summoner.Type.Enemy:
				to.x += 10 + UnityEngine.Random.Range(0, 10);
				break;
		}
		TweenPosition tween = TweenPosition.Begin (target.gameObject, 0.2f, to);
		tween.method = UITweener.Method.BounceOut;
	}

	private void PlayAttack_Range(GameObject owner, GameObject target, S201_SkillData skill = null)
	{
		GameObject arrow = null;

		// Spawns the _rangeAttack prefab at the owner's position. When the spawned object has an
		// S201_ArrowBehaviour, it is set up with owner, target, a 1-second duration and the
		// optional skill.
		arrow = (GameObject)Instantiate(_rangeAttack, owner.transform.position, _rangeAttack.transform.rotation);

		S201_ArrowBehaviour arrowBehaviour = arrow.GetComponent<S201_ArrowBehaviour>();
		if(arrowBehaviour != null)
		{
			arrowBehaviour.owner = owner;
			arrowBehaviour.target = target;
			arrowBehaviour.transform.position = owner.transform.position;
			arrowBehaviour.duration = 1.0f;
			arrowBehaviour.skill = skill;
		}
	}

	public void OnHitArrow(S201_ArrowBehaviour arrow)
	{
		var owner = arrow.owner;
		var target = arrow.target;

		BaseUnitBehaviour ownerUnit = null;
		BaseUnitBehaviour targetUnit = null;

		// Does nothing unless both objects exist and are active and both carry a BaseUnitBehaviour
		// with unitData.
		if(owner != null && target != null && owner.active == true && target.active == true)
		{
			ownerUnit = owner.GetComponent<BaseUnitBehaviour>();
			targetUnit = target.GetComponent<BaseUnitBehaviour>();
			if(ownerUnit != null && ownerUnit.unitData != null && targetUnit != null && targetUnit.unitData != null)
			{
				float damage = 0f;
				// Without a skill, the target takes the owner's attack as damage, and the damaged
				// effect plays only when the damage is above 0. With a skill, only the skill's
				// effect is shown and no damage is applied.
				if(arrow.skill == null)
				{
					damage = ownerUnit.unitData.GetAtk();
					targetUnit.unitData.Damage(damage);
					if(damage > 0.0f)
					{
						TDEffectManager.instance.setEffect(ownerUnit.damagedEffectId,targetUnit.gameObject.transform.position);
					}
				}
				else
				{
					TDEffectManager.instance.setEffect(arrow.skill.effectId,targetUnit.gameObject.transform.position);
				}
				// Plays Damage only on a target that is still alive after the hit.
				if(targetUnit.IsDead() == false)
				{
					targetUnit.Play("Damage",1);
				}
			}
		}
	}
}
