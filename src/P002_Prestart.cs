/*
 * Runs the pre-battle sequence of a quest as a phase loop in the prestart coroutine, started once
 * from Update after the application is initialized. The first phase builds the starting state:
 * deck, life and mana, enemy and boss counts, drop items and hand size, then waits on the BGM
 * request answered through OnLoadedBGM. Later phases show the menus, fade in and slide the camera,
 * show the conditions window, wait on CoWaitForKey and fade it out, fill the status sliders and
 * deal the opening hand. NextPhase advances after every pass, and at End the quest's UpdatePhase
 * is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class P002_Prestart : P000_QuestPhaseBase {
	/// <summary>
	/// Guards Update so the coroutine is started only once.
	/// </summary>
	private bool _prestart;

	//ゲーム開始前の処理でやること
	//・ゲームに必要な状態値の初期化
	//・画面の真っ黒状態からのフェード
	//・演出表示
	//・ACT,ATC,DEF,WPスライダーの開始
	//・カードの配置

	private enum PrestartPhase
	{
		None			= 0,
		InitializeData	= 1,
		ShowMenu		= 2,
		FadeCamera		= 3,
		MoveCamera		= 4,
		ShowCondition	= 5,
		UpdateStatus	= 6,
		DealCard		= 7,
		WaitStart		= 8,
		End
	}

	private P002_Prestart.PrestartPhase _psPhase;

	/// <summary>
	/// Set by OnLoadedBGM so the InitializeData phase knows the BGM request has answered, whether
	/// or not it succeeded.
	/// </summary>
	private bool _bgmLoadFinished;

	[SerializeField] private S201_ConditionWindow _conditionWindow;

	[SerializeField] private S201_BattleCondition _battleCond;
	
	[SerializeField] private UISprite _colorPanel;

	/// <summary>
	/// Filled in by CoFadeCamera and read by CoMoveCamera, so FadeCamera has to run first.
	/// </summary>
	private Vector3 cameraDefaultPosition;
	private Vector3 cameraMovedPosition;
	/// <summary>
	/// The camera starts this many units left of its default position and slides back in
	/// CoMoveCamera.
	/// </summary>
	private static float cameraLeftShift = 200;

	// Use this for initialization
	void Start () {
		_s201_Quest = base.gameObject.GetComponent<S201_Quest>();
	}

	// Update is called once per frame
	void Update () {
		_s201_Quest.loadingStatus = _s201_Quest.phase.ToString() + ":" + _psPhase.ToString();

		if(!_prestart  && TDApplication.isInitialized) {
			_prestart = true;
			_psPhase = PrestartPhase.InitializeData;
			StartCoroutine(this.prestart());
		}
	}
	
	IEnumerator prestart() {
		TDQuestManager qm = TDQuestManager.instance;		

		while(_psPhase != PrestartPhase.End) {
			switch(_psPhase) {
			case PrestartPhase.InitializeData:
				// Activated here and faded out later in CoFadeCamera.
				_colorPanel.gameObject.SetActiveRecursively(true);

				S201_QuestUserData data = qm.userData;
				data.InitializeDeck(TDDataManager.instance.userData, TDQuestManager.instance.guestInfo);
				data.life = data.lifeMax;
				// Mana starts at the quest manager's rate of the maximum; a max of 100 and a rate
				// of 0.5 gives 50.
				data.mana = data.manaMax * qm.startupManaRate;

				Dictionary<int, List<S201_AreaEvenDetail_DropItemBase>> groups = new Dictionary<int, List<S201_AreaEvenDetail_DropItemBase>>();

				//ドロップアイテムを設定
				foreach(S201_AreaEventData e in TDQuestManager.instance.eventList) {
					// Bosses count toward both totalBossCount and totalEnemyCount. The drop detail
					// of each monster or boss event is grouped by its group number, while minions
					// are only counted.
					switch(e.type) {
					case AreaEventType.PopMonster:
					case AreaEventType.PopBoss:
						if(e.type == AreaEventType.PopBoss) {
							qm.totalBossCount++;
						}

						qm.totalEnemyCount++;

						S201_AreaEvenDetail_DropItemBase ed = (S201_AreaEvenDetail_DropItemBase)e.detail;
						if(!groups.ContainsKey(ed.group)) {
							groups.Add(ed.group, new List<S201_AreaEvenDetail_DropItemBase>());
						}

						groups[ed.group].Add(ed);
						break;
					case AreaEventType.Minion:
						qm.minionCount++;
						break;
					}
				}

				Debug.Log("GroupsCount:" + groups.Count);
				
				//groupの中の順番をシャッフル
				foreach(List<S201_AreaEvenDetail_DropItemBase> list in groups.Values) {
					for(int i = 0; i < list.Count; i++) {
						int index = Random.Range(0, list.Count);
						S201_AreaEvenDetail_DropItemBase ed = list[index];
						list.RemoveAt(index);
						list.Add(ed);
					}
				}
				
				ProtocolStruct.QuestGetItemInfo[] items = TDQuestManager.instance.items;
				if(items != null) {
					foreach(ProtocolStruct.QuestGetItemInfo item in items) {
						// Each received item goes to the first entry in its shuffled group that
						// has no drop yet, so which enemy carries it is random. Items whose group
						// is missing or already full are not placed.
						if(groups.ContainsKey(item.groupId)) {
							List<S201_AreaEvenDetail_DropItemBase> list = groups[item.groupId];
							S201_AreaEvenDetail_DropItemBase ed = null;
							
							for(int i = 0; i < list.Count; i++) {
								if(list[i].dropItem == null) {
									ed = list[i];
									break;
								}
							}
							
							if(ed != null) {
								ed.dropItem = new S201_DropItemData(item);
							}
						}
					}
				}

				//残りのドロップアイテムを設定する
				float vm = (float)qm.clearVm / (float)qm.totalEnemyCount;
				foreach(S201_AreaEventData e in TDQuestManager.instance.eventList) {
					switch(e.type) {
					case AreaEventType.PopMonster:
					case AreaEventType.PopBoss:
						S201_AreaEvenDetail_DropItemBase ed = (S201_AreaEvenDetail_DropItemBase)e.detail;
						if(ed.dropItem == null) {
							ed.dropItem = new S201_DropItemData();
						}
						ed.dropItem.vm = (int)(vm * Random.Range(0.8f, 1.0f));
						break;
					}
				}

				CardContainer container = UIRoot_S201_Quest.instance.cardContainer;
				// The hand limit also sets how many cards CoDealCard deals.
				container.maxCount = qm.drawCardLimit;

				//次のUnitIndexを0にリセットする
				BaseUnitBehaviour.unitIndex = 0;
						
				//音楽を先読みする
				TDSoundManager sound = TDSoundManager.Instance;
				string BGMName = TDSoundManager.GetBGMFileName(qm.bgmName);
				AssetBundleLoader abl = AssetBundleLoader.instance;
				_bgmLoadFinished = false;
				abl.LoadAsset(BGMName, new AssetBundleLoader.LoadAssetHandler(OnLoadedBGM), null, null, BGMName);
				
				// Waits until OnLoadedBGM has been called. If the load fails, the quest starts
				// without BGM.
				while(!_bgmLoadFinished && !sound.ExistBGM(BGMName)) {
					yield return 0;
				}
				
				// PlayBGM runs even when the load failed.
				sound.PlayBGM(BGMName, true, 3.0f);
				break;
			case PrestartPhase.ShowMenu:
				_s201_Quest.topMenu.SetActiveRecursively(true);
				UIRoot_S201_Quest.instance._winTarget.SetActiveRecursively(false);
				UIRoot_S201_Quest.instance.SetAreaLimit(qm.IsAreaLimit);
				_s201_Quest.bottomMenu.SetActiveRecursively(true);

				TweenPosition t = _s201_Quest.topMenu.GetComponent<TweenPosition>();
				TweenPosition b = _s201_Quest.bottomMenu.GetComponent<TweenPosition>();
				
				// Both menus tween for 1 second, and the phase waits the same second before moving
				// on.
				EnableTween(t, 1);
				EnableTween(b, 1);

				yield return new WaitForSeconds(1.0f);
				break;
			case PrestartPhase.FadeCamera:
				// Win conditions are refreshed and shown before the screen fades in.
				_battleCond.UpdateWinCond();
				_battleCond.gameObject.SetActiveRecursively(true);
				yield return StartCoroutine(this.CoFadeCamera(1));
				break;
			case PrestartPhase.MoveCamera:
				yield return StartCoroutine(this.CoMoveCamera(0.5f));
				break;
			case PrestartPhase.ShowCondition:
				yield return StartCoroutine(this.CoShowCondition(0.5f));
				yield return StartCoroutine(this.CoWaitForKey());
				yield return StartCoroutine(_conditionWindow.CoFadeout(0.2f));
				break;
			case PrestartPhase.UpdateStatus:
				yield return StartCoroutine(this.CoUpdateStatus(0.5f));
				break;
			case PrestartPhase.DealCard:
				yield return StartCoroutine(CoDealCard(0.5f));
				break;
			}
			// Runs after every case, including WaitStart, which has no case of its own in the
			// switch and so moves straight to End.
			NextPhase();
		}

		_s201_Quest.UpdatePhase();
	}

	public void OnLoadedBGM(Object asset, object data = null) {
		// The flag is set first, so the wait in InitializeData ends even when the asset is null or
		// not an AudioClip. data carries the BGM name passed to LoadAsset.
		_bgmLoadFinished = true;
		if(asset != null) {
			TDSoundManager sound = TDSoundManager.Instance;
			AudioClip clip = asset as AudioClip;
			string BGMName = data as string;
			
			if(clip != null) {
				sound.SetBGM(BGMName, clip);
			}
		}
	}
	
	/// <summary>
	/// Reconfigures a tween to ease in and out over duration, then resets it and plays it forward.
	/// </summary>
	public void EnableTween(UITweener tween, float duration) {
		tween.enabled = true;
		tween.duration = duration;
		tween.method = UITweener.Method.EaseInOut;
		tween.Reset();
		tween.Play(true);
	}

	/// <summary>
	/// Records the default camera position, moves the camera cameraLeftShift units left and stores
	/// that as the start for CoMoveCamera. It then fades the black panel from alpha 1 to 0 over
	/// duration; with duration 1, the alpha is 0.5 half a second in.
	/// </summary>
	IEnumerator CoFadeCamera(float duration) {
		Camera camera = TDQuestManager.instance.QuestCamera;
		cameraDefaultPosition = camera.transform.position;
		camera.transform.Translate(cameraLeftShift * -1, 0, 0);
		cameraMovedPosition = camera.transform.position;

		TDQuestManager.instance.CameraActive();
		
		_colorPanel.color = Color.black;
		_colorPanel.alpha = 1.0f;
		
		float currentTime = 0.0f;
		while (currentTime < duration) {
			currentTime += Time.deltaTime;
			float currentValue = 1 - Mathf.Clamp01(currentTime / duration);
			this._colorPanel.alpha = currentValue;
			yield return 0;
		}

		// After the panel is hidden, alpha is set back to 1 one frame later while the panel stays
		// inactive.
		_colorPanel.alpha = 0;
		_colorPanel.gameObject.SetActiveRecursively(false);
		yield return 0;
		_colorPanel.alpha = 1;
	}
	
	/// <summary>
	/// After a half-second pause, slides the camera linearly on x from the shifted position back to
	/// the default over duration. At progress 0.25 it is 150 units left. It then snaps to the exact
	/// default and pauses 0.2 seconds.
	/// </summary>
	IEnumerator CoMoveCamera(float duration) {
		Camera camera = TDQuestManager.instance.QuestCamera;

		yield return new WaitForSeconds(0.5f);

		float currentTime = 0.0f;
		while (currentTime < duration) {
			currentTime += Time.deltaTime;
			float progress = Mathf.Clamp01(currentTime / duration);

			camera.transform.position = cameraMovedPosition + new Vector3((cameraDefaultPosition.x - cameraMovedPosition.x) * progress, 0, 0);
			yield return 0;
		}
		
		camera.transform.position = cameraDefaultPosition;

		yield return new WaitForSeconds(0.2f);
	}

	IEnumerator CoShowCondition(float duration) {
		TDQuestManager qm = TDQuestManager.instance;
		this._conditionWindow.SetLabel(qm.questName,
		                               "勝利條件：" + qm.GetEndInfo(TDQuestManager.instance.endInfo),
		                               "限制條件：" + qm.GetLimitInfo(TDQuestManager.instance.limitInfo),
		                               string.Empty
		                               );
		
		// Every tweener on the window gets the given duration. The fade-in coroutine is started
		// without waiting, and the phase waits duration seconds instead.
		UITweener[] tweens = this._conditionWindow.gameObject.GetComponents<UITweener>();
		foreach (UITweener tween in tweens) {
			tween.duration = duration;
			tween.enabled = true;
		}

		StartCoroutine(_conditionWindow.CoFadein(0.5f));

		this._conditionWindow.gameObject.SetActiveRecursively(true);
		yield return new WaitForSeconds(duration);
	}

	IEnumerator CoUpdateStatus(float duration) {
		yield return StartCoroutine(UIRoot_S201_Quest.instance.StartUpSliderToSetStatus(TDQuestManager.instance.userData, 2));
	}

	IEnumerator CoDealCard(float duration) {
		CardContainer container = UIRoot_S201_Quest.instance.cardContainer;
		List<Card> cards = new List<Card>();
		
		//カードを配る
		S201_QuestUserData qud = TDQuestManager.instance.userData;
		TDQuestManager qm = TDQuestManager.instance;
		// Draws drawCardLimit cards from the quest deck. Each card gets the same starting local
		// position, computed from the hand size (with 5 cards, x is -217.5 + 4 × 109 = 218.5), and
		// is attached to the container with touch off.
		for(int i = 0; i < qm.drawCardLimit; i++) {
			S201_UnitData ud = qud.drawCard();
			GameObject obj = TDCardManager.instance.AddCard(ud.cardData.cardId, container.gameObject, new Vector2(96, 117), Card.CardSize.M);

			Card card = obj.GetComponent<Card>();
			card.unitData = ud;
			card.gameObject.transform.localPosition = new Vector3(-217.5f + (qm.drawCardLimit - 1) * 109, -140, 0);
			card.reciever = _s201_Quest.gameObject;
			card.viewCamera = TDApplication.instance.uiCamera;

			container.AttachCard(card);

			card.touchEnabled = false;
			cards.Add(card);
		}

		// Waits until every card has finished loading before any card is animated.
		foreach(Card c in cards) {
			while(!c.isLoadComplete) {
				yield return 0;
			}
		}

		// Cards drop into place one after another, each rising from 140 below y 0 with an ease-out
		// of 1 - t³; halfway through, at t = 0.5, a card is 122.5 below.
		foreach(Card c in cards) {
			float currentTime = 0.0f;
			Vector3 startPosition = c.gameObject.transform.localPosition;
			startPosition.y = 0;

			while (currentTime < duration) {
				currentTime += Time.deltaTime;
				float progress = Mathf.Clamp01(currentTime / duration);
				float currentValue = 1 - (progress * progress * progress);
				c.gameObject.transform.localPosition = startPosition + new Vector3(0, -140 * currentValue, 0);
				yield return 0;
			}

			c.dragable = true;
		}

		// Touch is enabled only one frame after the last card has landed and become draggable.
		yield return 0;

		foreach(Card c in cards) {
			c.touchEnabled = true;
		}
	}

	/// <summary>
	/// Advances _psPhase one step in declaration order; None and End have no case and are left
	/// unchanged.
	/// </summary>
	private void NextPhase() {
		switch (_psPhase) {
		case PrestartPhase.InitializeData:
			_psPhase = PrestartPhase.ShowMenu;
			break;
		case PrestartPhase.ShowMenu:
			_psPhase = PrestartPhase.FadeCamera;
			break;
		case PrestartPhase.FadeCamera:
			_psPhase = PrestartPhase.MoveCamera;
			break;
		case PrestartPhase.MoveCamera:
			_psPhase = PrestartPhase.ShowCondition;
			break;
		case PrestartPhase.ShowCondition:
			_psPhase = PrestartPhase.UpdateStatus;
			break;
		case PrestartPhase.UpdateStatus:
			_psPhase = PrestartPhase.DealCard;
			break;
		case PrestartPhase.DealCard:
			_psPhase = PrestartPhase.WaitStart;
			break;
		case PrestartPhase.WaitStart:
			_psPhase = PrestartPhase.End;
			break;
		}
	}
}
