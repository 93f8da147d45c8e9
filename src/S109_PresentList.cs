/*
 * Shows the player's present list. On enable it hides the header and the navigator, disables both
 * buttons and requests the list from the server. The reply fills presents, shows the retention
 * days, re-enables the buttons and fills the grid container once that container reports it is
 * initialised. Selecting a row (forwarded by S109_TableItemWidget) or pressing receive-all sets up
 * the shared S109_PresentDialog and slides it in. When the dialog is handed back through
 * OnReceivedPresent, its present is removed and the grid is rebuilt.
 */
using System;
using System.Collections;
using UnityEngine;

public class S109_PresentList : MonoBehaviour
{
	public TDUIGridContainer container;
	public System.Collections.Generic.List<ProtocolService.PresentInfo> presents;
	public S109_PresentDialog dialog;
	public UIButton allRecieveButon;
	public UIButton returnButon;
	public TDUIGrid grid;
	public UILabel expireDate;

	private void OnEnable()
	{
		if (TDSceneManager.instance != null)
		{
			TDSceneManager.instance.HideHeader();
		}
		if (NaviCharacter.main != null)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}
		// The buttons stay disabled until OnPresentReceive, so neither action can run while
		// presents is still unset.
		this.allRecieveButon.isEnabled = false;
		this.returnButon.isEnabled = false;
		ProtocolService.GetPresentList presentList = new ProtocolService.GetPresentList();
		TDProtocolManager.AddProtocolListener(presentList.protocolId, base.gameObject, "OnPresentReceive", 0, false);
		TDProtocolManager.Request(presentList, IndicatorPosition.Center);
	}

	public void OnPresentReceive(CommonProtocolEvent protocolEvent)
	{
		ProtocolService.GetPresentList getPresentList = protocolEvent.protocolService as ProtocolService.GetPresentList;
		// A new list is built from the response, so the removals in OnReceivedPresent change only
		// this copy.
		this.presents = new System.Collections.Generic.List<ProtocolService.PresentInfo>(getPresentList.response.presentList);
		// The value is a day count placed into the deletion notice; for example, 30 is shown as 30
		// days.
		int num = getPresentList.response.expireDate;
		if (this.expireDate != null)
		{
			this.expireDate.text = string.Format("物品若{0}天內未領取將會刪除，請盡快領取。", num);
		}
		this.allRecieveButon.isEnabled = true;
		this.returnButon.isEnabled = true;
		base.StartCoroutine(this.CoSetContens());
	}

	private IEnumerator CoSetContens()
	{
		if (this.presents != null)
		{
			// The coroutine waits one frame at a time until the container is initialised, because
			// SetContents is only called after that.
			while (!this.container.init)
			{
				yield return 0;
			}
			this.container.SetContents(this.presents.ToArray());
		}
	}

	private void OnAllReceive()
	{
		int num = 0;
		foreach (ProtocolService.PresentInfo current in this.presents)
		{
			if (current.itemType == (int)RewardType.Card)
			{
				num++;
			}
		}
		S101_RootInitializer._lastLoad_Time = default(DateTime);
		// The type is set to ALL and present to null, so the request covers every present rather
		// than one chosen row.
		this.dialog.type = RewardType.ALL;
		this.dialog.present = null;
		TDActiveAnimation.Play(this.dialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
	}

	private void OnReturn()
	{
		S101_RootInitializer._lastLoad_Time = default(DateTime);
		TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
	}

	private void OnSelect(object obj)
	{
		S109_TableItemWidget s109_TableItemWidget = obj as S109_TableItemWidget;
		if (s109_TableItemWidget == null)
		{
			return;
		}
		ProtocolService.PresentInfo present = s109_TableItemWidget.present;
		// A card present is refused when the number of owned cards already equals storageCnt. For
		// example, with 100 cards and a storage count of 100, an alert is shown and the dialog is
		// not opened.
		if (present.itemType == (int)RewardType.Card && TDDataManager.instance.userData.cardData.Count == TDDataManager.instance.userData.storageCnt)
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "卡片已達所持上限、\n無法收取禮物", "卡片所持上限", false);
			return;
		}
		// The integer itemType is cast straight to RewardType for the dialog.
		this.dialog.type = (RewardType)s109_TableItemWidget.present.itemType;
		this.dialog.present = s109_TableItemWidget.present;
		TDActiveAnimation.Play(this.dialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
	}

	public void OnReceivedPresent(object obj)
	{
		S109_PresentDialog s109_PresentDialog = obj as S109_PresentDialog;
		if (s109_PresentDialog != null)
		{
			ProtocolService.PresentInfo present = s109_PresentDialog.present;
			// Remove drops the first entry equal to the dialog's present. The container is then
			// cleared and refilled from the shortened list.
			this.presents.Remove(present);
			this.container.Clear();
			this.container.SetContents(this.presents.ToArray());
		}
	}

	/// <summary>
	/// presents is only set once OnPresentReceive has run.
	/// </summary>
	public int PresentNum()
	{
		return this.presents.Count;
	}
}
