/*
 * Runs a scripted tutorial version of card synthesis. Scene start blocks every child collider and
 * plays guide messages, then points the guide arrow at the base-card button. The player picks one
 * leader card as the base and then material cards through the inherited card selector; the
 * overridden selector hooks decide which cards are listed and toggle materials, allowing at most
 * 10. While the selector is open, Update steers the arrow each frame. Closing the selector
 * recomputes cost and exp and fills the table slots. Tapping synthesis first advances the tutorial
 * step on the server, then sends the mixing request, and the response starts the composition
 * animation. selectBase switches every hook between base mode and material mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_CardSynthesis : CardSelectorSettings {

	public GameObject prefab;
	public S104_UITableCardItem baseCardObj;
	public UITable table;
	public UILabel moneyLabel;
	public UILabel expLabel;
	public UILabel vmLabel;
	public UILabel cardLabel;

	public TDCardData baseCard = null;
	/// <summary>
	/// Chosen materials in selection order, matched by seqId rather than by reference. The order
	/// decides which table slot and which animation card each one fills.
	/// </summary>
	public List<TDCardData> materialCards = new List<TDCardData>();

	private int money;
	private int exp;

	private int selectMode;
	//カードでの経験値倍率
	private static int[] baseValue = new int[] { 150, 200, 300, 500, 700 };
	/// <summary>
	/// Points added for each level the material is above the base, by rarity.
	/// </summary>
	private static int[] levelDiffL = new int[] { 30, 40, 60, 80, 100 };
	/// <summary>
	/// Points for each level the material is below the base. levelDiff is negative in that branch,
	/// so this lowers the total.
	/// </summary>
	private static int[] levelDiffS = new int[] { 15, 20, 30, 40, 50 };
	/// <summary>
	/// Copy of the base card taken just before the request, so the result screen can compare old
	/// and new values after userData is updated.
	/// </summary>
	public TDCardData beforeBaseCard;
	public Tutorial_CardSynthesis_AnimationComposition composition;
	/// <summary>
	/// True while the base is being chosen. IsMultiSelect, IsShowCard, OnSelectCard and
	/// GetSelectedCount all branch on it.
	/// </summary>
	public bool selectBase;
	public UIButton synthesisButton;
	public Tutorial_CardSynthesis_Result _synthesisResult;

	public NaviArrow naviArrow
	{
		get
		{
			return _naviArrow;
		}
	}

	public NaviCharacter naviCharacter
	{
		get
		{
			return _naviCharacter;
		}
	}
	[SerializeField]
	private NaviMessage _naviMessage;
	[SerializeField]
	private NaviArrow _naviArrow;
	[SerializeField]
	private NaviCharacter _naviCharacter;
	[SerializeField]
	private UIButton _btnSelectBase;	
	[SerializeField]
	private UIButton _btnSelectMaterial;
	[SerializeField]
	private UIButton _btnSelectCard;
	[SerializeField]
	private UIButton _btnDetailBack;
	[SerializeField]
	private UIButton _btnDetailPrev;
	[SerializeField]
	private UIButton _btnDetailNext;
	[SerializeField]
	private UIButton _btnSelectBack;
	[SerializeField]
	private CardDetail _cardDetail;


	IEnumerator OnStartScene()
	{
		// All colliders are turned off before the first yield, so nothing can be tapped while the
		// messages play. Only the card-select and base buttons are turned back on at the end.
		Collider[] colliders = GetComponentsInChildren<Collider> ();
		foreach(Collider collider in colliders)
		{
			collider.enabled = false;
		}

		_btnSelectBack.isEnabled = false;

		TDSceneManager sc = TDSceneManager.instance;
		sc.HideHeader();
		sc.HideFooter();
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None,true);

		if (moneyLabel != null)
		{
			moneyLabel.text = money.ToString();
		}
		
		if (expLabel != null)
		{
			expLabel.text = exp.ToString();
		}

		TDUserData userData = TDDataManager.instance.userData;
		if (userData != null)
		{
			vmLabel.text = string.Format("{0}", userData.vm);
			cardLabel.text = string.Format("{0}/{1}", userData.cardData.Count, userData.storageCnt);
		}

		//初期化
		baseCard = null;
		materialCards.Clear ();

		//合成開始
		yield return _naviMessage.Move (NaviCharacter.Position.Bottom, NaviCharacter.Position.BottomOut);
		// Each yield waits for the previous message to finish, so the two messages play in order
		// before the guide is hidden.
		yield return _naviMessage.TalkMessage (10803);
		yield return _naviMessage.TalkMessage (10804);
		yield return _naviMessage.Hide();

		//基本カード選択
		_naviArrow.chaseTarget = _btnSelectBase.transform;
		_naviArrow.rotZ = 180f;
		_naviArrow.far = 50f;
		_naviArrow.ShowArrow ();

		_btnSelectCard.collider.enabled = true;
		_btnSelectBase.collider.enabled = true;
	}
	
	
	private bool _isShowSelect = false;
	private bool _isSendRequest = false;
	/// <summary>
	/// For this tutorial flow, four materials count as done. Update then guides to the back button,
	/// and HideCardSelector starts the synthesis explanation.
	/// </summary>
	private bool isSelectedAllMaterial
	{
		get
		{
			return materialCards.Count >= 4;
		}
	}
	private void Update()
	{
		//カードが決まってない、カード素材が選択されていない、タッチ無効の時はタッチできない
		if( synthesisButton != null )
		{
			// A pending request wins over everything else, so the button cannot be pressed twice
			// while the step and synthesis requests run.
			if( _isSendRequest )
			{
				synthesisButton.isEnabled = false;
			}
			else if( baseCard != null && materialCards.Count > 0 )
			{
				synthesisButton.isEnabled = true;
			}
			else
			{
				synthesisButton.isEnabled = false;
			}
		}

		// cardSelector comes from the base settings class. When its CardSelector component is
		// missing, only the list-arrow part below is skipped.
		CardSelector cs = cardSelector.GetComponent<CardSelector> ();
		//カードセレクト表示時
		if(_isShowSelect)
		{
			//カードリストステップアイコン
			if(cs != null)
			{
				// With the detail view open, the arrow points at the card-select button. Otherwise
				// it points at the first listed card that is not yet selected.
				if(cs._detail.gameObject.active)
				{
					_naviArrow.rotZ = 180f;
					_naviArrow.far = 50f;
					_naviArrow.chaseTarget = _btnSelectCard.transform;
				}
				else
				{
					foreach (TDUITableItem cardItem in cs.cardContainer.items)
					{
						TDCardData cardData = cardItem.content as TDCardData;
						if(cardData != null && !cardData.uiSelected)
						{
							_naviArrow.rotZ = 180f;
							_naviArrow.far = 50f;
							_naviArrow.chaseTarget = cardItem.gameObject.transform;
							break;
						}
					}
				}
    		}

			// In material mode, the assignments below run after the ones above in the same frame,
			// so they decide where the arrow ends up.
			if (!selectBase)
			{
				if (isSelectedAllMaterial)
				{
					_btnSelectBack.isEnabled = true;
					_naviArrow.chaseTarget = _btnSelectBack.transform;
					_naviArrow.rotZ = 90f;
					_naviArrow.far = 80f;
					_naviArrow.ShowArrow ();
				}
				else
				{
					_btnSelectBack.isEnabled = false;
					if (_cardDetail.cardData != null)
					{
						//現在表示してるカードが選択カードならば、次のカードを出す
						if (IsSelectedCard (_cardDetail.cardData))
						{
							// Starting from the index canMoveDown gives, the loop skips cards that
							// are already selected. On the first unselected card the arrow points
							// at Next. On a null lookup it points at Prev. The loop stops only in
							// one of these two cases.
							int nextIndex = cs.canMoveDown();
							TDCardData card = null;
							while (true)
							{
								card = cs.GetCardFromIndex(nextIndex);

								//表示カードがなかったら終了
								if (card != null)
								{
									//次のカードが選択カードならば、さらに次のカードを探す
									if (IsSelectedCard (card))
									{
										nextIndex ++;
										continue;
									}
									else
									{
										if (_cardDetail.gameObject.active)
										{
											_naviArrow.rotZ = 135f;
											_naviArrow.far = 20f;
											_naviArrow.chaseTarget = _btnDetailNext.transform;
										}
										break;
									}
								}
								else
								{
									if (_cardDetail.gameObject.active)
									{
										_naviArrow.rotZ = 45f;
										_naviArrow.far = 20f;
										_naviArrow.chaseTarget = _btnDetailPrev.transform;
									}
									break;
								}
							}
						}
						//選択カードでない場合
						else
						{
							// The shown card is still unselected, so the arrow keeps its current
							// target and is only reset to the default angle and distance.
							_naviArrow.rotZ = 180f;
							_naviArrow.far = 50f;
							_naviArrow.ShowArrow();
						}
					}
				}
			}
		}
    }

	public override bool IsMultiSelect()
	{
		// Several cards may be picked only while choosing materials. The base is always a single
		// card.
		return !selectBase;
	}

	public override bool IsSelectedCard(TDCardData cardData)
	{
		// Only materials are checked, so the base card never reports as selected.
		foreach (TDCardData c in materialCards)
		{
			if (c.seqId == cardData.seqId)
			{
				return true;
			}
		}
		
		return false;
	}

	public override bool IsShowCard(TDCardData cardData)
	{
		// In base mode, only leader cards are listed. In material mode, the card with seqId 15,
		// cards in the deck and the current base are hidden.
		bool ret = true;
		if (selectBase)
		{
			//ベースカードはリーダーカードのみ選択可
			ret = cardData.isLeader();
		}
		else
		{
			if (cardData.seqId == 15)
			{
				ret = false;
			}
			else
			{
				//スタンバイ、もしくはベースカードはセレクトリストに表示しない
				var inDeck = cardData.isInDeck();
				var baseCheck = baseCard != null ? baseCard.seqId == cardData.seqId : false;
				ret = !inDeck && !baseCheck;
			}
		}

		return ret;
	}

	public override bool IsCanSelectCard(TDCardData cardData)
	{
		// Every listed card can be selected. There is no extra rule beyond visibility.
		return IsShowCard(cardData);
	}

	public override bool OnSelectCard(TDCardData cardData)
	{
		// In base mode, the new card replaces the old base, and cost and exp are recalculated.
		// These only change if materials already exist.
		if (selectBase)
		{
			//ベースカードは常に1枚
			baseCard = cardData;
			CalcMoney();
			CalcExp();
			baseCardObj.card = baseCard;
		}
		else
		{
			if (IsSelectedCard(cardData))
			{
				// Removing by seqId also drops any duplicate entries for the same card.
				materialCards.RemoveAll(c => c.seqId == cardData.seqId);
				cardData.uiSelected = false;
			}
			else
			{
				//リストアイテムは10を超えるので、外から素材のカード枚数を制限
				if(materialCards.Count >= 10)
				{
					//10枚過ぎたときは合成のカードがいっぱいのようにユーティリティ表示
					TDSceneManager.instance.ShowAlertDialog( DialogStyle.AlertDialog, null, null, "一次可合成數量為10張", "錯誤", false);
					return false;
				}

				cardData.uiSelected = true;
				materialCards.Add(cardData);

				// Returns false after the 9th and 10th additions even though the card is kept. For
				// example, count 8 plus one card gives 9, which returns false.
				if( 9 <= materialCards.Count )
				{
					return false;
				}
			}
		}

		return true;
	}

	public override int GetSelectedCount()
	{
		// Baseカードを選択した場合は、+1する
		var baseCardCount = (baseCard != null && selectBase) ? 1 : 0;
		return materialCards.Count + baseCardCount;
	}

	public void OnTapBaseSelectButton()
	{
		// Passing null opens the selector with no card preselected.
		OnTapBaseCardSelect(null);
		
	}

	public void OnTapMaterialSelectButton()
	{
		OnTapMaterialCardSelect(null);
		
	}

	/// <summary>
	/// カードサムネイル押下処理
	/// </summary>
	/// <param name="e"></param>
	public void OnTapBaseCardSelect(CommonTouchEvent e)
	{
		TDCardData data = null;
		// When opened from a card thumbnail, that thumbnail's card becomes the selector's starting
		// card.
		if (e != null)
		{
			S104_UITableCardItem cardItem = e.sender.GetComponent<S104_UITableCardItem>();
			data = cardItem.card;
		}

		selectBase = true;
		ShowCardSelector(data);
	}

	public void OnTapMaterialCardSelect(CommonTouchEvent e)
	{
		TDCardData data = null;
		if (e != null)
		{
			S104_UITableCardItem cardItem = e.sender.GetComponent<S104_UITableCardItem>();
			data = cardItem.card;
		}

		CardSelector cs = cardSelector.GetComponent<CardSelector> ();
		if (cs != null)
		{
			cs.isInitialized = false;
		}

		selectBase = false;
		ShowCardSelector(data);
	}

	public override void ShowCardSelector (TDCardData data = null)
	{
		// Turns on the arrow steering in Update. HideCardSelector turns it off again.
		_isShowSelect = true;
		base.ShowCardSelector(data);
	}


	/// <summary>
	/// 費用計算
	/// </summary>
	private void CalcMoney()
	{
		if (baseCard != null && materialCards.Count > 0)
		{
			// Cost is base level × 500 × material count. For example, base level 5 with 3
			// materials gives 7500. With no materials the label keeps its last value.
			money = baseCard.level * 500 * materialCards.Count;
			if (moneyLabel != null)
			{
				moneyLabel.text = money.ToString();
			}
			
		}
	}

	/// <summary>
	/// 経験値計算
	/// </summary>
	private void CalcExp()
	{
		if (baseCard != null && materialCards.Count > 0)
		{
			int value = 0;
			foreach (TDCardData materialCrad in materialCards)
			{
				int point = 0;
				// A material with the same cardId as the base adds a 100-point bonus.
				int bonus = materialCrad.cardId == baseCard.cardId ? 100 : 0;
				
				int levelDiff = materialCrad.level - baseCard.level;
				if (levelDiff >= 0)
				{
					// Example: rarity 1 at level 3 on a base at level 5, same cardId, gives 200 +
					// 20 × (−2) + 100 = 260. Any result below 10 is raised to 10.
					point = baseValue[materialCrad.rarity] + levelDiffL[materialCrad.rarity] * levelDiff + bonus;
				}
				else
				{
					point = baseValue[materialCrad.rarity] + levelDiffS[materialCrad.rarity] * levelDiff + bonus;
				}
				
				if (point < 10)
				{
					point = 10;
				}
				
				value += point;
			}
			
			// The sum is written only to the label.
			if (expLabel != null)
			{
				expLabel.text = value.ToString();
			}
		}
	}

	// 合成ボタン
	public void OnSynthesis()
	{
		bool haveHigh = false;
		bool haveLv = false;
		foreach (TDCardData materialCard in materialCards)
		{
			if (materialCard.level > 1)
			{
				haveLv = true;
				if (haveLv && haveHigh)
				{
					break;
				}
			}
			
			if (materialCard.rarity >= 2)
			{
				haveHigh = true;
				if (haveLv && haveHigh)
				{
					break;
				}
			}
		}
		
		// Starts the step-then-synthesis sequence directly.
		SendTutorialStepProtocol();
	}

	// 確認ダイアログ
	public void OnCloseConfirmDialog(Dialog dialog)
	{
		// Only a YES answer continues. Any other answer leaves the scene as it is.
		if (dialog == Dialog.YES)
		{
			SendTutorialStepProtocol();
		}
	}

	/// <summary>
	/// チュートリアルステップT07_QuestBattle_05のプロトコルを送信
	/// </summary>
	private void SendTutorialStepProtocol()
	{
		StartCoroutine(CoStepTutorial());
	}

	IEnumerator CoStepTutorial()
	{
		// The flag stops a second run. It is not cleared anywhere in this class, so Update keeps
		// the synthesis button disabled afterwards.
		if (!_isSendRequest)
		{
			_isSendRequest = true;

			synthesisButton.isEnabled = false;
			TDTutorialStep prevSttep = TDDataManager.instance.userData.tutorialStep;

			// The step request must finish before the synthesis request is sent.
			yield return TDTutorialUtility.StepTutorial(this, TDTutorialStep.T07_QuestBattle_05);

			//合成プロトコル送信
			SendSynthesisProtocol();
		}
	}

	/// <summary>
	/// カード合成を行う
	/// </summary>
	private void SendSynthesisProtocol()
	{
		// The listener is registered before Request so the response reaches OnReceiveSynthesis,
		// which is matched by method name.
		TDProtocolManager.AddProtocolListener(ProtocolId.MixingCard, gameObject, "OnReceiveSynthesis");

		ProtocolService.MixingCard prt = new ProtocolService.MixingCard();

		// リクエスト内容を設定
		prt.request.baseId = baseCard.seqId;
		// Material ids are sent in selection order.
		int[] matIds = new int[materialCards.Count];
		for (int i = 0; i < materialCards.Count; i++)
		{
			matIds[i] = materialCards[i].seqId;
		}
		prt.request.matIds = matIds;

		//合成後の基礎情報取得のために退避
		beforeBaseCard = baseCard.Clone() as TDCardData;

		// プロトコルを送信する
		TDProtocolManager.Request(prt);
	}

	/// <summary>
	/// カード合成結果を受け取る
	/// </summary>
	public IEnumerator OnReceiveSynthesis(CommonProtocolEvent prt_event)
	{
		_naviArrow.HideArrow (false);
		yield return _naviMessage.Move (NaviCharacter.Position.BottomOut, NaviCharacter.Position.None);

		//モデル更新
		TDProtocolManager.RemoveProtocolListener(gameObject);
		// The listener is removed first, and then userData is updated from the response before the
		// animation reads it.
		var prt_MixingCard = prt_event.protocolService as ProtocolService.MixingCard;
		TDDataManager.instance.userData.SetMixingCardResponse(prt_MixingCard);

		//演出用結果設定
		_synthesisResult.successLv = prt_MixingCard.response.successLv;

		//合成演出
		composition.PlayComposition ();
	}

	private IEnumerator CoDescriptionTapSynthesis()
	{
		// The guide's Move and TalkMessage are not yielded, so they start together right after the
		// one-second wait.
		yield return new WaitForSeconds (1f);
		_naviMessage.ClearMessae ();
		_naviMessage.Move (NaviCharacter.Position.Center, NaviCharacter.Position.BottomOut);
		_naviMessage.TalkMessage (10805);

		_naviArrow.rotZ = 0f;
		_naviArrow.far = 50f;
		_naviArrow.chaseTarget = synthesisButton.transform;
		_naviArrow.ShowArrow ();
	}

	public override void HideCardSelector()
	{
		_isShowSelect = false;

		// Both checks can run. With no base and too few materials, the material block runs second
		// and wins, enabling only the material button.
		if (baseCard == null)
		{
			_btnSelectBase.collider.enabled = true;
			_btnSelectMaterial.collider.enabled = false;
			_naviArrow.chaseTarget = _btnSelectBase.transform;

		}

		//素材選択
		if (!isSelectedAllMaterial)
		{
			_btnSelectBase.collider.enabled = false;
			_btnSelectMaterial.collider.enabled = true;
			_naviArrow.chaseTarget = _btnSelectMaterial.transform;
		}
		//選択完了
		else
		{
			_btnSelectBase.collider.enabled = false;
			_btnSelectMaterial.collider.enabled = false;
			_naviArrow.HideArrow (false);

			StartCoroutine(CoDescriptionTapSynthesis());
		}

		//合成カード表示更新
		base.HideCardSelector();
		CalcMoney();
		CalcExp();

		// Assumes the table has at least 10 children. The first loop fills a slot for each
		// material, and the second clears the remaining slots up to 10.
		List<Transform> list = table.children;
		for (int i = 0; i < materialCards.Count; i++)
		{
			S104_UITableCardItem treeItem = list[i].GetComponent<S104_UITableCardItem>();
			treeItem.card = materialCards[i];

		}
		
		for (int i = materialCards.Count; i < 10; i++)
		{
			S104_UITableCardItem treeItem = list[i].GetComponent<S104_UITableCardItem>();
			treeItem.card = null;
		}
    }

	IEnumerator OnRemoveScene()
	{
		// Scene changes are locked while the slots are released and the state is reset.
		TDSceneManager.instance.LockSceneChange();
		Release();

		//おまけ
		baseCard = null;
		materialCards.Clear();
		money = 0;
		exp = 0;
		selectMode = 0;
		beforeBaseCard = null;
		// Yielding a plain value waits one frame before the lock is released.
		yield return 2;

		TDSceneManager.instance.UnlockSceneChange();
	}

	/// <summary>
	/// Clears the base slot and only as many table slots as there are materials. It must run before
	/// materialCards is cleared, which is the order OnRemoveScene uses.
	/// </summary>
	public void Release()
	{
		if (baseCardObj != null)
		{
			baseCardObj.card = null;
		}

		List<Transform> list = table.children;
		for (int i = 0; i < materialCards.Count; i++)
		{
			if (list[i] != null)
			{
				S104_UITableCardItem treeItem = list[i].GetComponent<S104_UITableCardItem>();
				treeItem.card = null;
			}

		}
	}
}
