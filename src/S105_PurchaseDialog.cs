/*
 * A purchase dialog that hands its text, icon, buttons and response handling to its current
 * PurchaseType, so one component can show whichever step that type describes. Enabling it shows
 * the mask, fills the labels and raises onDialogEnabled. The button handlers ask the type for the
 * next step, and when it returns RETURN they block input and slide the dialog out. Server
 * responses pass a RESULT step to nextDialog, turn this dialog into PURCHASED, or just slide it
 * away. Each slide that sets onFinished ends in OnEndAnimation, which releases input, may change
 * scene and raises onPurchased.
 */
using UnityEngine;
using System;

public class S105_PurchaseDialog : MonoBehaviour {
	public UILabel title;
	public UILabel topMessage;
	public UILabel buttomMessage;
	public UILabel yesLabel;
	public UILabel noLabel;
	public UILabel okLabel;
	public UIButton yesButton;
	public UIButton noButton;
	public UIButton okButton;
	public SkillDetailIcon icon;
	
	/// <summary>
	/// Read at once by OnEnable, so it must be set before the GameObject is enabled.
	/// </summary>
	public PurchaseType type;
	/// <summary>
	/// The type held before the last change; OnEndAnimation checks it with type to decide whether
	/// the mask stays up.
	/// </summary>
	public PurchaseType prevType;

	public ItemMap item;
	/// <summary>
	/// Gets type RESULT, prevType and item when a response yields RESULT, so it must be assigned
	/// for that path.
	/// </summary>
	public S105_PurchaseDialog nextDialog;
	
	public GameObject mask;
	
	public OnDialogEnabled onDialogEnabled;
	public OnDialogDisabled onDialogDisabled;
	
	public delegate void OnDialogEnabled(S105_PurchaseDialog dialog);
	public delegate void OnDialogDisabled(S105_PurchaseDialog dialog);
	
	public bool isShortage;
	public OnPurchased onPurchased;
	public delegate void OnPurchased(S105_PurchaseDialog dialog);
	
	
	public object data;

	/// <summary>
	/// The labels and buttons are filled before onDialogEnabled runs, so listeners see a fully set
	/// up dialog.
	/// </summary>
	void  OnEnable (){
		mask.SetActiveRecursively(true);
		title.text = type.title(this);
		topMessage.text = type.TopMessage(this);
		buttomMessage.text = type.ButtomMessage(this);
		type.SetupIcon(this);
		type.SetupButton(this);

		if (onDialogEnabled != null)
		{
			onDialogEnabled(this);
		}
	}
	void OnDisable ()
	{
		if (onDialogDisabled != null)
		{
			onDialogDisabled(this);
		}
	}
	
	void OnYes(){
		// The dialog itself is passed so the type can read item and data. Any result other than
		// RETURN leaves this dialog on screen.
		PurchaseType nextType = type.OnYes(this.gameObject, this);
		if(nextType == PurchaseType.RETURN) {
			// Input stays blocked until OnEndAnimation releases it.
			TDSceneManager.instance.BlockControl(true);
			mask.SetActiveRecursively(false);
			// DisableAfterForward disables the GameObject after the slide, which runs OnDisable
			// and onDialogDisabled.
			TDActiveAnimation anim = TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}

	void OnNo(){
		PurchaseType nextType = type.OnNo(this.gameObject);
		Debug.Log("ON_NO:"+type+"->"+nextType);
		if(nextType == PurchaseType.RETURN) {
			TDSceneManager.instance.BlockControl(true);
			mask.SetActiveRecursively(false);
			TDActiveAnimation anim = TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	
	void OnOk(){
		PurchaseType nextType = type.OnOk(this.gameObject);
		Debug.Log("ON_OK:"+type+"->"+nextType);
		if(nextType == PurchaseType.RETURN) {
			TDSceneManager.instance.BlockControl(true);
			mask.SetActiveRecursively(false);
			TDActiveAnimation anim = TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}

	void OnReceiveBuyImmediateEffect(CommonProtocolEvent protocolEvent) {
		// Both colliders are turned back on before the result is handled, whatever the outcome.
		yesButton.collider.enabled = true;
		noButton.collider.enabled = true;

		// The listener is removed first, so later responses no longer reach this dialog.
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		PurchaseType nextType = type.RecieveResponse(protocolEvent.protocolService, this);
		TDSceneManager.instance.BlockControl(true);
		if(nextType==PurchaseType.RESULT) {
			// EnableThenPlay enables nextDialog, so its OnEnable runs with the type and item
			// copied here. This dialog slides out forward while nextDialog slides in reversed.
			nextDialog.prevType = type;
			nextDialog.type = nextType;
			nextDialog.item = item;
			TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			TDActiveAnimation anim = TDActiveAnimation.Play(nextDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			// The finish callback sits on nextDialog's animation but calls this dialog's
			// OnEndAnimation.
			anim.onFinished = OnEndAnimation;
		} else if(nextType == PurchaseType.PURCHASED) {
			// This dialog switches to PURCHASED, so OnEndAnimation and onPurchased listeners see
			// the new type.
			prevType = type;
			type = nextType;
			mask.SetActiveRecursively(false);
			TDActiveAnimation anim = TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		} else {
			mask.SetActiveRecursively(false);
			TDActiveAnimation anim = TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}

	/// <summary>
	/// Same flow as OnReceiveBuyImmediateEffect, for the single shop item response.
	/// </summary>
	void OnReceiveBuyShopItemOne(CommonProtocolEvent protocolEvent) {
		yesButton.collider.enabled = true;
		noButton.collider.enabled = true;

		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		PurchaseType nextType = type.RecieveResponse(protocolEvent.protocolService, this);
		TDSceneManager.instance.BlockControl(true);
		if(nextType==PurchaseType.RESULT) {
			nextDialog.prevType = type;
			nextDialog.type = nextType;
			nextDialog.item = item;
			TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			TDActiveAnimation anim = TDActiveAnimation.Play(nextDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		} else if(nextType == PurchaseType.PURCHASED) {
			prevType = type;
			type = nextType;
			mask.SetActiveRecursively(false);
			TDActiveAnimation anim = TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		} else {
			mask.SetActiveRecursively(false);
			TDActiveAnimation anim = TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}

	void OnEndAnimation(TDActiveAnimation anim) {
		Debug.Log("OnEndAnimation");
		TDSceneManager.instance.BlockControl(false);

		// The mask stays shown only when type is ITEM and prevType is RETURN. For example, type
		// PURCHASED always hides it.
		if(type != PurchaseType.ITEM || prevType != PurchaseType.RETURN) {
			mask.SetActiveRecursively(false);
		}

		// Only the GameObject named PurchaseDialogOrb changes scene, picked from
		// S105_Shop_Orb.currentScene. Any other value leaves the scene as it is.
		if(this.gameObject.name == "PurchaseDialogOrb") {
			switch(S105_Shop_Orb.currentScene) {
			case S105_Shop_Orb.CurrentScene.MyPage:
				TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
				break;
			case S105_Shop_Orb.CurrentScene.Gacha:
				TDSceneManager.instance.ChangeScene(TDSceneId.S105_Gacha, null);
				break;
			}
		}

		// This fires after each slide that calls OnEndAnimation, cancels included, so listeners
		// need to check type.
		if (onPurchased != null)
		{
			onPurchased(this);
		}
	}
}
