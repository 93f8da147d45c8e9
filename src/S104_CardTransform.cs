/*
 * Runs a card-picking screen where the user selects up to 10 cards that are not in a deck and,
 * after confirming, sends their seqIds in a TransformCard request. OnSelectCard keeps the
 * TransformCards list and the totalRuru sum in step. OnTransform slides in a confirmation panel,
 * and OnShowSellConfirm fills it with warnings. OnSellOK or OnCloseConfirmDialog then calls
 * SendTransformProtocol. OnReceiveTransformCard applies the response, shows a result dialog and
 * resets the selection. Closing that dialog finishes the selector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S104_CardTransform : CardSelectorSettings
{
	[SerializeField]
	private Animation SellConfirm;

	[SerializeField]
	private UISprite blockback;

	[SerializeField]
	private UISprite alertback;

	[SerializeField]
	private UILabel _notifyLabel;

	[SerializeField]
	private UILabel _beforeAfterLabel;

	[SerializeField]
	private UIButton _sellButton;

	/// <summary>
	/// Running sum of ruruValue over the selected cards, updated on each select and deselect. It is
	/// reset to zero after a response or when the scene is removed.
	/// </summary>
	private int totalRuru;

	/// <summary>
	/// Selected cards, compared by seqId and capped at 10 by OnSelectCard. The list is emptied as
	/// soon as the request is sent.
	/// </summary>
	private List<TDCardData> TransformCards = new List<TDCardData>();

	/// <summary>
	/// The user's ruru read just before the request, shown as the "before" figure in the result
	/// message.
	/// </summary>
	public int beforeRuru;

	/// <summary>
	/// Number of cards sent. It is kept separately because TransformCards is emptied right after
	/// the request goes out.
	/// </summary>
	private int transformCount;

	public int ruruTears;

	protected override string SettingKey
	{
		get
		{
			return "CardTransform_";
		}
	}

	/// <summary>
	/// Scene-start coroutine: it hides the header, footer and navigator, loads the saved filter and
	/// sort, and reapplies them through the selector's SelectFilters.
	/// </summary>
	private IEnumerator OnStartScene()
	{
		base.isShowSelector = true;
		base.isHideSelector = false;
		TDSceneManager sc = TDSceneManager.instance;
		sc.HideHeader();
		sc.HideFooter();
		NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		LoadFilterAndSort();
		CardSelector script = cardSelector.GetComponent<CardSelector>();
		if (script != null)
		{
			script.SelectFilters();
		}
		// Waits one frame before signalling that the scene has started.
		yield return 0;
		onFinished(null);
		yield break;
	}

	/// <summary>
	/// Saves the filter and sort, then resets the selection and counters between LockSceneChange
	/// and UnlockSceneChange.
	/// </summary>
	private IEnumerator OnRemoveScene()
	{
		SaveFilterAndSort();
		base.isShowSelector = false;
		base.isHideSelector = true;
		onFinished(null);
		TDSceneManager.instance.LockSceneChange();
		TransformCards.Clear();
		totalRuru = 0;
		transformCount = 0;
		beforeRuru = 0;
		CardSelector selector = cardSelector.gameObject.GetComponent<CardSelector>();
		TransformCards.Clear();
		TDSceneManager.instance.UnlockSceneChange(false);
		yield return 0;
		yield break;
	}

	/// <summary>
	/// Polled every frame, so the sell button is enabled exactly while at least one card is
	/// selected.
	/// </summary>
	private void Update()
	{
		if (TransformCards != null && TransformCards.Count > 0)
		{
			_sellButton.isEnabled = true;
		}
		else
		{
			_sellButton.isEnabled = false;
		}
	}

	public override bool IsMultiSelect()
	{
		return true;
	}

	/// <summary>
	/// Matches on seqId rather than reference, so a different TDCardData instance for the same card
	/// still counts as selected.
	/// </summary>
	public override bool IsSelectedCard(TDCardData cardData)
	{
		foreach (TDCardData selected in TransformCards)
		{
			if (selected.seqId == cardData.seqId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Cards for which isInDeck() is true are both hidden and unselectable on this screen.
	/// </summary>
	public override bool IsShowCard(TDCardData cardData)
	{
		return !cardData.isInDeck();
	}

	public override bool IsCanSelectCard(TDCardData cardData)
	{
		return !cardData.isInDeck();
	}

	public override int GetSelectedCount()
	{
		return TransformCards.Count;
	}

	public override int GetTotalSelectedCardTransform()
	{
		return totalRuru;
	}

	/// <summary>
	/// Toggles a card: a selected card is removed and its ruruValue subtracted, any other card is
	/// added and its value added. A null card changes nothing and returns true.
	/// </summary>
	public override bool OnSelectCard(TDCardData cardData)
	{
		if (cardData == null)
		{
			return true;
		}
		if (IsSelectedCard(cardData))
		{
			totalRuru -= cardData.ruruValue;
			cardData.uiSelected = false;
			TransformCards.RemoveAll(c => c.seqId == cardData.seqId);
		}
		else
		{
			// Adding an 11th card is refused with an alert. The list and the sum stay unchanged.
			if (TransformCards.Count >= 10)
			{
				TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "一次可變換數量為10張", "錯誤", false);
				return false;
			}
			totalRuru += cardData.ruruValue;
			cardData.uiSelected = true;
			TransformCards.Add(cardData);
			// The 10th pick immediately opens the confirmation, as though the transform button had
			// been pressed.
			if (TransformCards.Count >= 10)
			{
				OnTransform();
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Refuses an empty selection. Otherwise it shows the blocking backdrop and slides the
	/// confirmation panel in.
	/// </summary>
	public void OnTransform()
	{
		if (TransformCards.Count <= 0)
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "沒有選擇變換的卡片", "錯誤", false);
			return;
		}
		if (blockback)
		{
			blockback.gameObject.SetActiveRecursively(true);
		}
		ActiveAnimation activeAnimation = TDGameObjectUtility.PlayAnimation(SellConfirm, "S104_Card_Slide", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
		// The panel's text is filled only when the slide animation finishes.
		activeAnimation.onFinished = OnShowSellConfirm;
	}

	/// <summary>
	/// Fills the confirmation panel with red warning lines, in a fixed order: rarity 2 or more,
	/// cardType 2, then level above 1. A confirmation question follows, then the card count before
	/// and after.
	/// </summary>
	public void OnShowSellConfirm(ActiveAnimation ani)
	{
		bool hasRare = false;
		bool hasLeveled = false;
		bool hasEvolvable = false;
		foreach (TDCardData card in TransformCards)
		{
			if (card.cardType == 2)
			{
				hasEvolvable = true;
			}
			if (card.rarity >= 2)
			{
				hasRare = true;
			}
			if (card.level > 1)
			{
				hasLeveled = true;
			}
			// Stops scanning once all three flags are set, since further cards cannot change the
			// text.
			if (hasRare && hasLeveled && hasEvolvable)
			{
				break;
			}
		}
		_notifyLabel.text = string.Empty;
		if (hasRare)
		{
			_notifyLabel.text += "[FF0000]含有稀有卡片[FFFFFF]\n";
		}
		if (hasEvolvable)
		{
			_notifyLabel.text += "[FF0000]含有可進化的特別卡片。[FFFFFF]\n";
		}
		if (hasLeveled)
		{
			_notifyLabel.text += "[FF0000]含有LV1以外的卡片[FFFFFF]\n";
		}
		_notifyLabel.text += "確定要變換卡片嗎？";
		// With 50 owned cards and 7 selected, the label shows 50 → 43.
		_beforeAfterLabel.text = string.Format("卡片張數：{0} → {1}", TDDataManager.instance.userData.cardData.Count, TDDataManager.instance.userData.cardData.Count - TransformCards.Count);
		if (alertback != null)
		{
			alertback.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Plays the slide forward to move the panel out, then removes the backdrop in
	/// OnHideSellConfirm.
	/// </summary>
	public void OnSellNG()
	{
		ActiveAnimation activeAnimation = TDGameObjectUtility.PlayAnimation(SellConfirm, "S104_Card_Slide", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable);
		activeAnimation.onFinished = OnHideSellConfirm;
	}

	public void OnHideSellConfirm(ActiveAnimation ani)
	{
		if (blockback)
		{
			blockback.gameObject.SetActiveRecursively(false);
		}
	}

	public void OnSellOK()
	{
		SendTransformProtocol();
	}

	/// <summary>
	/// Handles the confirm dialog: YES sends the request, any other answer backs out through
	/// OnSellNG.
	/// </summary>
	public void OnCloseConfirmDialog(Dialog dialog)
	{
		if (alertback != null)
		{
			alertback.gameObject.SetActiveRecursively(false);
		}
		if (dialog == Dialog.YES)
		{
			SendTransformProtocol();
		}
		else
		{
			OnSellNG();
		}
	}

	/// <summary>
	/// Slides the panel out, registers for the response, and sends the selected seqIds. It records
	/// the count and the current ruru for the result message, then empties the selection.
	/// </summary>
	public void SendTransformProtocol()
	{
		TDGameObjectUtility.PlayAnimation(SellConfirm, "S104_Card_Slide", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable);
		// The listener is registered before the request is made, so the response is routed to
		// OnReceiveTransformCard on this object.
		TDProtocolManager.AddProtocolListener(ProtocolId.TransformCard, base.gameObject, "OnReceiveTransformCard", 0, false);
		ProtocolService.TransformCard transformCard = new ProtocolService.TransformCard();
		int[] seqIds = new int[TransformCards.Count];
		for (int i = 0; i < TransformCards.Count; i++)
		{
			seqIds[i] = TransformCards[i].seqId;
		}
		transformCard.request.cards = seqIds;
		transformCount = TransformCards.Count;
		beforeRuru = TDDataManager.instance.userData.ruru;
		TDProtocolManager.Request(transformCard, IndicatorPosition.Center);
		TransformCards.RemoveRange(0, TransformCards.Count);
	}

	/// <summary>
	/// Unregisters the listener, applies the response to user data, and shows a result dialog whose
	/// close calls onCloseResult. It then reloads the selector and clears the selection, labels and
	/// counters.
	/// </summary>
	public void OnReceiveTransformCard(CommonProtocolEvent prt_event)
	{
		TDProtocolManager.RemoveProtocolListener(base.gameObject);
		ProtocolService.TransformCard transformCard = prt_event.protocolService as ProtocolService.TransformCard;
		TDDataManager.instance.userData.SetTransformCardResponse(transformCard);
		// For example, 5 cards with beforeRuru 100 and a response ruru of 150 produce a message
		// showing 5 and then 100->150.
		string message = string.Concat(new object[] { "卡片", transformCount, "張已變換\n所持露露之涙:", beforeRuru, "->", transformCard.response.ruru });
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "onCloseResult", base.gameObject, message, "變換", false);
		if (blockback)
		{
			blockback.gameObject.SetActiveRecursively(false);
		}
		CardSelector selector = cardSelector.gameObject.GetComponent<CardSelector>();
		selector.SelectCard(null);
		selector.Reload();
		TransformCards.Clear();
		_notifyLabel.text = string.Empty;
		_beforeAfterLabel.text = string.Empty;
		totalRuru = 0;
		beforeRuru = 0;
		// If exactly 10 cards remain afterwards, a further alert appears, and closing it returns
		// to the S104_Card scene through OnCloseAlert.
		if (TDDataManager.instance.userData.cardData.Count == 10)
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseAlert", base.gameObject, "沒有可變換的卡片", "卡片不足", false);
		}
	}

	private void OnCloseAlert()
	{
		OnReturn();
	}

	/// <summary>
	/// Closing the result dialog hands control back to the card selector via OnFinish.
	/// </summary>
	public void onCloseResult(Dialog result)
	{
		CardSelector selector = cardSelector.gameObject.GetComponent<CardSelector>();
		selector.OnFinish();
	}

	public override void OnReturn()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card, null);
	}
}
