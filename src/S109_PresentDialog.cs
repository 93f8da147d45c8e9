/*
 * A present dialog component whose contents, buttons and icon are all derived from its RewardType
 * through the RewardTypeExt methods when it is enabled. Two instances are chained: a confirmation
 * dialog sends the receive request, and its response handler copies the outcome into nextDialog
 * and slides that dialog in as the RESULT view. When a dialog goes back, it slides out if the
 * present list still has entries, and otherwise returns to the my-page scene. type, prevType,
 * present and gainCardNum must be set before the object is enabled, because OnEnable reads them.
 */
using UnityEngine;

public class S109_PresentDialog : MonoBehaviour {
	public UILabel topMessage;
	public UILabel middleMessage;
	public UILabel buttomMessage;
	public UILabel yesLabel;
	public UILabel noLabel;
	public UILabel okLabel;
	
	public UIButton yesButton;
	public UIButton noButton;
	public UIButton okButton;
	
	public UICard card;
	public UISprite icon;
	public UISprite separate;
	
	public RewardType type;
	public RewardType prevType;
	
	public ProtocolService.PresentInfo present;
	
	// 次のダイアログ
	public S109_PresentDialog nextDialog;
	
	// マスク
	public GameObject mask;
	
	public UIAtlas atlasSkillIcon;
	public UIAtlas atlasIcon;

	// プレゼントリスト
	public S109_PresentList presentList;

	// 獲得したカードの枚数
	public int gainCardNum;

	// 有効になったときに表示内容を設定する
	void OnEnable(){
		// スタイル設定
		this.mask.SetActiveRecursively(true);
		
		// 中身を設定
		this.topMessage.text = this.type.TopMessage(this);
		this.middleMessage.text = this.type.MiddleMessage(this);
		this.buttomMessage.text = this.type.ButtomMessage(this);
		
		// A RESULT dialog uses prevType for the atlas choice, because RESULT itself is never a
		// skill.
		RewardType aType = (this.type == RewardType.RESULT) ? this.prevType : this.type;
		
		if(aType.IsSkill(this.present)){
			this.icon.atlas = this.atlasSkillIcon;
		}else{
			this.icon.atlas = this.atlasIcon;
		}

		this.type.SetupIcon(this);
		this.type.SetupButton(this);
		
		this.type.SetupSeparate(this);

	}
	
	void OnDisable(){
	}
	
	// はい
	private void OnYes(){
		// リクエストできなかったときは戻る
		RewardType rt = this.type.OnYes(base.gameObject, this);
		// Only RETURN is handled here. After None, nothing happens until OnReceivePresent fires.
		if(rt == RewardType.RETURN){
			// 戻る
			if(presentList.PresentNum() > 0){
				this.mask.SetActiveRecursively(false);
				TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);	// CardDrawingDialogを参考
			}else{
				// メニューへ戻るように変更
				S101_RootInitializer._lastLoad_Time = new System.DateTime();	// 最終読み込み時刻をリセット
				TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
			}
		}
	}
	
	// いいえ
	private void OnNo(){
		// OnNo always yields RETURN, so this always goes back.
		RewardType rt = this.type.OnNo(base.gameObject);
		if(rt == RewardType.RETURN){
			// 戻る
			if(presentList.PresentNum() > 0){
				this.mask.SetActiveRecursively(false);
				TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);	// CardDrawingDialogを参考
			}else{
				// メニューへ戻るように変更
				TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
			}
		}
	}
	
	// OK
	private void OnOk(){
		RewardType rt = this.type.OnOk(base.gameObject, this);
		if(rt == RewardType.RETURN){
			// 戻る
			if(presentList.PresentNum() > 0){
				this.mask.SetActiveRecursively(false);
				TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);	// CardDrawingDialogを参考
			}else{
				// メニューへ戻るように変更
				TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
			}
		}else if(rt == RewardType.EXIT){
			// EXIT, reached only after a receive-all result, leaves for the my page even if
			// presents remain.
			TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
		}
	}
	
	private void OnReceivePresent(CommonProtocolEvent protocolEvent) {
		// Drops the listener that CreteRequest registered on this object.
		TDProtocolManager.RemoveProtocolListener(base.gameObject);
		
		ProtocolService.ReceivePresent pr = protocolEvent.protocolService as ProtocolService.ReceivePresent;
		
		// 受け取ったカードの枚数を取得
		int len = pr.response.cardInfo.Length;

		// カードの場合だけデクリメントする
		if(this.type == RewardType.Card){
			this.present.itemNum = this.present.itemNum - len;
		}
		
		// The next type is RESULT for any reward type or ALL, and RETURN otherwise.
		RewardType neType = this.type.RecieveResponse(protocolEvent.protocolService);
		
		if(neType == RewardType.RESULT){
			// The list is notified with this dialog as the argument. DontRequireReceiver keeps a
			// list without the handler from raising an error.
			if((presentList != null)){
				// リストにメッセージを送る
				presentList.SendMessage("OnReceivedPresent", this, SendMessageOptions.DontRequireReceiver);
			}
			
			// 次のダイアログに情報を受け渡し
			nextDialog.prevType = this.type;
			nextDialog.type = neType;
			nextDialog.gainCardNum = len;
			nextDialog.present = present;
			
			// 次にパス
			TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);	// CardDrawingDialogを参考
			// The current dialog slides out forward while nextDialog plays the same clip in
			// reverse to slide in.
			TDActiveAnimation.Play(nextDialog.GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);	// CardDrawingDialogを参考
		}else{
			// On a non-RESULT outcome this dialog just hides its mask and slides out.
			this.mask.SetActiveRecursively(false);
			TDActiveAnimation.Play(GetComponent<Animation>(), "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);	// CardDrawingDialogを参考
		}
	}
}
