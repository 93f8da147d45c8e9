/*
 * Loads everything a quest needs before play, behind the loading scene and its progress indicator.
 * Update starts the LoadAsset coroutine once the application is initialized. That coroutine walks
 * AssetLoadPhase in order, and NextPhase is the only place the phase advances, each step also
 * raising the indicator's progress. The area script and stage background are requested from the
 * asset bundle loader and finish in OnLoadComplete, which reads the current phase to decide what
 * arrived and then advances. After the last phase the loading scene is faded out and removed, and
 * control passes back to the quest through UpdatePhase.
 */
using UnityEngine;
using System.Collections;

public class P001_LoadAsset : P000_QuestPhaseBase {
	/// <summary>
	/// Set once the coroutine has been started, so Update does not start a second one on later
	/// frames.
	/// </summary>
	private bool _loadAsset;

	private enum AssetLoadPhase
	{
		None,
		CheckDatas,
		LoadAreaScript,
		LoadStageBackground,
		LoadUnit,
		LoadEffect,
		LoadLeaderCard,
		LoadEnemyLeaderSkill,
		End
	}

	/// <summary>
	/// Current loading step, shared by LoadAsset, OnLoadComplete and NextPhase; it stays at None
	/// until Update moves it to CheckDatas.
	/// </summary>
	private P001_LoadAsset.AssetLoadPhase _alPhase;

	[SerializeField] private S201_LeaderSkillEffect leaderEffect;
	[SerializeField] public S201_LeaderSkillEffectEnemy leaderSkillEffectEnemy;
	[SerializeField] private Transform playingPanelRoot;
	[SerializeField] private GameObject leaderSkillNameParentPrefab;
	[SerializeField] private GameObject leaderSkillEffectEnemyPrefab;

	/// <summary>
	/// ローディングログ
	/// </summary>
	public string loadingLog = string.Empty;

	// Use this for initialization
	void Start () {
		_s201_Quest = base.gameObject.GetComponent<S201_Quest>();
	}

	// Update is called once per frame
	void Update () {
		// Written every frame, so the quest's status string shows both the quest phase and the
		// loading step.
		_s201_Quest.loadingStatus = _s201_Quest.phase.ToString() + ":" + _alPhase.ToString();

		if(!_loadAsset && TDApplication.isInitialized) {
			// Pause and speed-up are disabled while loading; nothing in this class turns them back
			// on.
			UIRoot_S201_Quest.instance.pauseButton.isEnabled = false;
			UIRoot_S201_Quest.instance.speedUpButton.isEnabled = false;

			_loadAsset = true;
			_alPhase = AssetLoadPhase.CheckDatas;
			StartCoroutine(this.LoadAsset());
		}
	}

	IEnumerator LoadAsset() {
		// ローディング画面追加読み込み
		yield return TDSceneManager.instance.AddScene(TDSceneId.S011_Loading, new LoadingBootParam(LoadingTarget.Quest, true));
		yield return TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, IndicatorPosition.LeftBottom, IndicatorProgressType.Percentage, true, false);
		TDSceneManager.instance.BlockControl(false);

		AssetBundleLoader abl = AssetBundleLoader.instance;
		TDQuestManager qm = TDQuestManager.instance;
		TDUnitManager um = TDUnitManager.instance;
		TDEffectManager em = TDEffectManager.instance;
		TDUserData userData = TDDataManager.instance.userData;

		// prevPhase and time drive the loading log. On each pass the phase active on the previous
		// pass is appended with the time since time was taken, and time is never reset, so entries
		// are cumulative: phases ending at 0.4s and 1.1s are logged as 0.4 and 1.1, not 0.7 for
		// the second.
		AssetLoadPhase prevPhase = AssetLoadPhase.None;
		float time = Time.time;

		while(_alPhase != AssetLoadPhase.End) {
			if(prevPhase != AssetLoadPhase.None) {
				float end = Time.time;
				this.loadingLog += prevPhase.ToString() + ":" + (end - time).ToString() + "\n";
			}
			prevPhase = _alPhase;

			switch(_alPhase) {
			case AssetLoadPhase.CheckDatas:
				// An empty deck sends the player back to the title scene and ends the coroutine
				// here, skipping the indicator, loading-scene and UpdatePhase steps at the end.
				if(userData.deckData.Count == 0) {
					Debug.Log("デッキにカードが一枚も含まれていません");
					TDSceneManager.instance.ChangeScene(TDSceneId.S100_Title);
					yield break;
				}

				NextPhase();
				break;
			case AssetLoadPhase.LoadAreaScript:
				//エリアスクリプトをロードする
				yield return abl.LoadAsset(qm.scriptName, new AssetBundleLoader.LoadAssetHandler(OnLoadComplete), null);
				break;

			case AssetLoadPhase.LoadStageBackground:
				//ステージに必要な背景をロードする
				string stageBgName = qm.fieldName;
				yield return abl.LoadAsset(stageBgName, new AssetBundleLoader.LoadAssetHandler(OnLoadComplete), null);
				break;
			case AssetLoadPhase.LoadUnit:
				// Unit and effect loading are quest manager coroutines, so this waits for them to
				// finish before advancing.
				yield return StartCoroutine(qm.CoLoadUnit());
				NextPhase();
				break;
			case AssetLoadPhase.LoadEffect:
				yield return StartCoroutine(qm.CoLoadEffect());
				yield return TDQuestManager.instance.LoadRangedAtlas();
				NextPhase();
				break;
			case AssetLoadPhase.LoadLeaderCard:
				Card leaderCard = leaderEffect.leaderCard;
				// LoadTexture is waited on and then isLoadComplete is polled frame by frame, so
				// the card texture is ready before the card's parent is hidden.
				yield return leaderCard.LoadTexture(userData.leaderCard.cardId, Card.CardSize.L, false);

				while(!leaderCard.isLoadComplete) {
					yield return 0;
				}

				leaderCard.transform.parent.gameObject.SetActiveRecursively(false);

				SkillMap leaderSkill = SkillMap.GetSkill(userData.leaderCard.leaderSkillId);
				// Letters of the leader skill name are laid out left to right, 50 apart, starting
				// from -70, so a three-character name sits at -70, -20 and 30.
				float x = -70f;

				if(leaderSkill != null) {
					string sName = leaderSkill.skillName;
					// One object is created per character; an object without a UILabel is still
					// created but is not positioned, hidden or collected.
					for(int i = 0; i < sName.Length; i++) {
						GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(leaderEffect.leaderSkillNamePrefab, leaderEffect.leaderSkillNameParent);
						UILabel label = obj.GetComponent<UILabel>();
						if(label) {
							string str = sName.Substring(i, 1);
							label.text = str;
							
							// One frame passes between setting the text and placing the label.
							yield return 0;
							obj.transform.localPosition = new Vector3(x, 0, 0);
							x += 50;

							TweenScale tw = obj.GetComponent<TweenScale>();
							// Each letter is left inactive, and its TweenScale, when present, is
							// added to leaderSkillNames.
							obj.SetActiveRecursively(false);
							
							if(tw != null) {
								leaderEffect.leaderSkillNames.Add(tw);
							}
						}
					}
				}

				NextPhase();
				break;
			case AssetLoadPhase.LoadEnemyLeaderSkill: 
				GameObject leaderSkillEffectEnemyObj = TDGameObjectUtility.CreateObjectFromPrefab(leaderSkillEffectEnemyPrefab, playingPanelRoot);
				if (leaderSkillEffectEnemyObj == null){
					// effectを出さないスキルのみの場合は、ここでnullで返ってきます
					NextPhase();
					break;
				}
				leaderSkillEffectEnemy = leaderSkillEffectEnemyObj.GetComponent<S201_LeaderSkillEffectEnemy>();
				if (leaderSkillEffectEnemy == null){
					NextPhase();
					break;
				}

				// Each enemy leader unit is created under the effect's unit root at z -10 with a
				// uniform x/y scale. It is inactive, has its slider off and its animation turned
				// 180 degrees about y, is put on the unit root's layer, and is registered by unit
				// ID.
				foreach(TDQuestManager.EnemyLeaderSkillUnitInfo unit_info in qm.enemyLeaderSkillUnitInfos){
					GameObject enemyLeaderObj = TDUnitManager.instance.CreateUnit(unit_info.unitID, leaderSkillEffectEnemy.unitRoot);
					enemyLeaderObj.SetActiveRecursively(false);
					enemyLeaderObj.transform.localPosition = new Vector3(unit_info.pos.x, unit_info.pos.y, -10);
					enemyLeaderObj.transform.localScale = new Vector3(unit_info.scale, unit_info.scale, 1);

					BaseUnit enemyLeaderUnit = enemyLeaderObj.GetComponent<BaseUnit>();
					enemyLeaderUnit.sliderVisible = false;
					enemyLeaderUnit.animationLocalEulerAngles = new Vector3(0,180,0);
					TDGameObjectUtility.SetLayerRecursively(enemyLeaderUnit.animationRoot, leaderSkillEffectEnemy.unitRoot.layer);

					leaderSkillEffectEnemy.AddUnit(unit_info.unitID, enemyLeaderUnit);
				}

				// Skill IDs with no SkillMap entry are skipped. Each remaining skill gets its own
				// name root under the playing panel, with letters starting at 60 and stepping 50,
				// so a two-character name sits at 60 and 110.
				foreach(int skill_id in qm.enemyLeaderSkillIDs){
					SkillMap enemy_leader_skill = SkillMap.GetSkill(skill_id);
					if (enemy_leader_skill == null){
						continue;
					}
					GameObject skillNameRoot = TDGameObjectUtility.CreateObjectFromPrefab(leaderSkillNameParentPrefab, playingPanelRoot);
					x = 60f;
					for(int i = 0; i < enemy_leader_skill.skillName.Length; i++) {
						GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(leaderSkillEffectEnemy.leaderSkillNamePrefab, skillNameRoot.transform);
						UILabel label = obj.GetComponent<UILabel>();
						if(label) {
							string str = enemy_leader_skill.skillName.Substring(i, 1);
							label.text = str;
							
							yield return 0;
							obj.transform.localPosition = new Vector3(x, 0, 0);
							x += 50;

							TweenScale tw = obj.GetComponent<TweenScale>();
							obj.SetActiveRecursively(false);
							
							if(tw != null) {
								leaderSkillEffectEnemy.AddSkillName(skill_id, tw);
							}
						}
					}
				}

				NextPhase();
				break;
			}
		}

		// Logs the final phase, because the loop exits before its next pass would log it.
		if(prevPhase != AssetLoadPhase.None) {
			float end = Time.time;
			this.loadingLog += prevPhase.ToString() + ":" + (end - time).ToString() + "\n";
		}
		
		// Progress is forced to 1 and allowed to finish before the indicator is hidden; the
		// loading scene then waits and fades out before it is removed.
		TDSceneManager.instance.indicator.progress = 1f;
		yield return TDSceneManager.instance.indicator.WaitForProgressComplete(0.1f);
		TDSceneManager.instance.indicator.HideIndicator();

		yield return TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>(TDSceneId.S011_Loading).WaitForVoice(15f, true);
		yield return TDSceneManager.instance.GetSceneComponent<UIRoot_S011_Loading>(TDSceneId.S011_Loading).WaitForFade(true, 0.5f);
		// ローディング画面削除
		TDSceneManager.instance.RemoveScene(TDSceneId.S011_Loading);

		_s201_Quest.UpdatePhase();
	}

	/// <summary>
	/// Completion handler for the two bundle requests. _alPhase at call time decides how the asset
	/// is used, and every path ends in exactly one NextPhase call.
	/// </summary>
	private void OnLoadComplete(Object ab, object data = null) {
		TDQuestManager qm = TDQuestManager.instance;
		Transform wallTransform = null;
		Transform floorTransform = null;
		
		// On a failed load the phase moves on, so the loading loop cannot request the same asset
		// forever.
		if(ab == null) {
			Debug.LogError("アセットのロードに失敗しています");
			NextPhase();
			return;
		}
		
		switch(_alPhase) {
		case AssetLoadPhase.LoadAreaScript:
			TextAsset script = ab as TextAsset;
			// A non-TextAsset result is logged, and null is still passed to LoadAreaScript.
			if(script == null) {
				Debug.Log("script is Null");
			}
			qm.LoadAreaScript(script);
			break;
		case AssetLoadPhase.LoadStageBackground:
			//背景オブジェクトを
			//幅1550,高さ160に設定
			GameObject stagePrefab = ab as GameObject;
			// The background is instantiated under the stage root and is reshaped only when both a
			// Wall and a Floor child exist; otherwise it is left as loaded.
			GameObject stageObj = TDGameObjectUtility.CreateObjectFromPrefab(stagePrefab, _s201_Quest.stageRoot.transform);

			wallTransform = stageObj.transform.FindChild("Wall");
			floorTransform = stageObj.transform.FindChild("Floor");

			if(null != wallTransform && null != floorTransform) {
				stageObj.transform.localPosition = new Vector3(-115.0f, -55f, 22.0f);
				
                Vector3 tempScale = wallTransform.localScale;
                Vector3 tempPos = wallTransform.localPosition;   //原点を中心にの基準にして移動する

                tempScale.x = 1550;
                tempScale.z = 160;

                // With a width of 1550, x becomes -775, half the width negated.
                tempPos.x = tempScale.x / 2 * -1;
				
                wallTransform.localScale = tempScale;
                wallTransform.localPosition = tempPos;
				
                tempScale = floorTransform.localScale;
                tempPos = floorTransform.localPosition;

                tempScale.x = 1550;
                tempPos.x = tempScale.x / 2 * -1;

                // The floor is tilted 20 degrees about the left axis, and its position is
                // corrected for the tilt: y drops by sin 20° times its z scale and z rises by (1 -
                // cos 20°) times it. For a z scale of 160 that is about -54.7 and +9.6.
                floorTransform.Rotate(Vector3.left * 20);

                tempPos.y -= Mathf.Sin(20 * Mathf.Deg2Rad) * tempScale.z;
                tempPos.z += (1 - Mathf.Cos(20 * Mathf.Deg2Rad)) * tempScale.z;

                tempPos.y += 2;   //ゴリ押し
                tempPos.z += 1;

                floorTransform.localScale = tempScale;
                floorTransform.localPosition = tempPos;
			}
			break;
		}

		NextPhase();
	}

	/// <summary>
	/// Advances one step along the fixed order and sets the indicator to that step's progress, from
	/// 0.1 after CheckDatas up to 0.9 after LoadEnemyLeaderSkill; at None or End it changes
	/// nothing.
	/// </summary>
	private void NextPhase() {
		switch (_alPhase) {
		case AssetLoadPhase.CheckDatas:
			TDSceneManager.instance.indicator.progress = 0.1f;
			_alPhase = AssetLoadPhase.LoadAreaScript;
			break;
		case AssetLoadPhase.LoadAreaScript:
			TDSceneManager.instance.indicator.progress = 0.2f;
			_alPhase = AssetLoadPhase.LoadStageBackground;
			break;
		case AssetLoadPhase.LoadStageBackground:
			TDSceneManager.instance.indicator.progress = 0.3f;
			_alPhase = AssetLoadPhase.LoadUnit;
			break;
		case AssetLoadPhase.LoadUnit:
			TDSceneManager.instance.indicator.progress = 0.6f;
			_alPhase = AssetLoadPhase.LoadEffect;
			break;
		case AssetLoadPhase.LoadEffect:
			TDSceneManager.instance.indicator.progress = 0.7f;
			_alPhase = AssetLoadPhase.LoadLeaderCard;
			break;
		case AssetLoadPhase.LoadLeaderCard:
			TDSceneManager.instance.indicator.progress = 0.8f;
			_alPhase = AssetLoadPhase.LoadEnemyLeaderSkill;
			break;
		case AssetLoadPhase.LoadEnemyLeaderSkill:
			TDSceneManager.instance.indicator.progress = 0.9f;
			_alPhase = AssetLoadPhase.End;
			break;
		}
	}
}
