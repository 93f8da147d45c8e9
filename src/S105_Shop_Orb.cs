/*
 * Orb purchase screen. Once the application has initialized, it requests the payment items and
 * builds one button per item, named by its 1-based position. Choosing a button shows mask2 and
 * asks TDPurchaseManager to buy that item's product. OnComplete slides this panel out and the
 * purchase dialog in, in RESULT mode. OnCancel and OnReturn slide the panel out and then change to
 * the scene held in the static currentScene. runInBackground is switched on for the purchase and
 * off again on completion, on cancel or when the status error dialog closes.
 */
using UnityEngine;
using System.Collections;
using System;

public class S105_Shop_Orb : MonoBehaviour {

    public enum CurrentScene
    {
        MyPage,
        Gacha,
    };

    public GameObject			rootHead;

    public GameObject			prefab;

    public UITable				table;

    public S105_PurchaseDialog	dialog;

    private ProtocolStruct.PaymentItem[]	paymentItems;

    public GameObject	mask;
    public GameObject	mask2;

    /// <summary>
    /// Static, so the value set on one instance holds for all of them. The end-of-animation
    /// callback reads it to choose the next scene; it defaults to MyPage.
    /// </summary>
    public static CurrentScene currentScene = CurrentScene.MyPage;

    //=========================================================
    // プロトコル問い合わせ
    //---------------------------------------------------------
    private IEnumerator Start()
    {
        // The request is held back until TDApplication reports that it has initialized.
        while (TDApplication.isInitialized == false)
        {
            yield return 0;
        }

        ProtocolService.GetPaymentItems service = new ProtocolService.GetPaymentItems();
        // The listener is registered before the request is sent, so the response handler is
        // already in place.
        TDProtocolManager.AddProtocolListener(service.protocolId, gameObject, "OnReceiveGetPaymentItems", 0, false);
        TDProtocolManager.Request(service, IndicatorPosition.Center);
    }

    //=========================================================
    // プロトコル応答
    //---------------------------------------------------------
    private void OnReceiveGetPaymentItems(CommonProtocolEvent protocolEvent)
    {
        // Removes every protocol listener registered for this object before handling the response.
        TDProtocolManager.RemoveProtocolListener(gameObject);

        ProtocolService.GetPaymentItems service = protocolEvent.protocolService as ProtocolService.GetPaymentItems;
        paymentItems = service.response.paymentItems;

        int cnt = 1;
        foreach (ProtocolStruct.PaymentItem item in paymentItems)
        {
            GameObject  button = NGUITools.AddChild(table.gameObject, prefab);
            // The 1-based name is what OnEnter parses back into an array index.
            button.name = string.Format("{0}", cnt);

            // ボタンイベント設定
            UIButtonMessage bmsg = button.GetComponentInChildren<UIButtonMessage>();
            // Points the button's message at this object so that its handlers receive the press.
            bmsg.target = gameObject;

            // 表示情報更新
            UILabel label = button.GetComponentInChildren<UILabel>();
            // The label reads "{count}個 {price}円", using the item's num and price.
            label.text = string.Format("{0}個 {1}円", item.num, item.price);

            ++cnt;
        }

        // Lays out all the new buttons once, after they have all been added.
        table.repositionNow    = true;
    }

    private void OnEnable() {
        // mask is shown on enable and hidden again by OnCancel and OnReturn.
        mask.SetActiveRecursively(true);
        // The reverse slide brings the panel onto the screen.
        TDActiveAnimation.Play(
            gameObject.animation,
            "S104_Card_Slide",
            AnimationOrTween.Direction.Reverse,
            AnimationOrTween.EnableCondition.EnableThenPlay,
            AnimationOrTween.DisableCondition.DisableAfterForward);
    }
	
    private void OnDisable() {
        // mask2 is shown by OnEnter and hidden here or when the status error dialog closes.
        mask2.SetActiveRecursively(false);
    }
	
    private void OnEnter (GameObject obj) {
        Debug.Log("S105_Shop_Orb:OnEnter()");
        mask2.SetActiveRecursively(true);

        // The button named "3" maps to paymentItems[2]. A name that is not a number makes
        // int.Parse throw.
        int	index = int.Parse(obj.name) - 1;
        CommonDebug.Log(paymentItems[index].productId);
        // Stays on until OnComplete, OnCancel or OnClosedStatusErrorDialog switches it off.
        TDApplication.instance.runInBackground = true;
        TDPurchaseManager.instance.RequestPurchase(paymentItems[index].productId, paymentItems[index].price);

    }
	
    private void OnComplete(string message) {
        TDApplication.instance.runInBackground = false;
        // Sets the dialog's previous and current types before its slide-in animation plays.
        dialog.prevType	= PurchaseType.ORB;
        dialog.type		= PurchaseType.RESULT;
        TDActiveAnimation.Play(
            GetComponent<Animation>(),
            "S104_Card_Slide",
            AnimationOrTween.Direction.Forward,
            AnimationOrTween.EnableCondition.EnableThenPlay,
            AnimationOrTween.DisableCondition.DisableAfterForward);
        TDActiveAnimation.Play(
            dialog.GetComponent<Animation>(),
            "S104_Card_Slide",
            AnimationOrTween.Direction.Reverse,
            AnimationOrTween.EnableCondition.EnableThenPlay,
            AnimationOrTween.DisableCondition.DisableAfterForward);
    }
	
    private void OnCancel(string message) {
        TDApplication.instance.runInBackground = false;
        mask.SetActiveRecursively(false);
        TDActiveAnimation active = TDActiveAnimation.Play(
            GetComponent("Animation") as Animation,
            "S104_Card_Slide",
            AnimationOrTween.Direction.Forward,
            AnimationOrTween.EnableCondition.EnableThenPlay,
            AnimationOrTween.DisableCondition.DisableAfterForward);
        
        // The scene change waits for the slide-out to finish.
        active.onFinished = OnEndAnimationShop_Orb;
    }

    //=============================================
    // 元の画面へ戻る
    //---------------------------------------------
    private void OnReturn ()
    {
        // Input stays blocked until OnEndAnimationShop_Orb unblocks it.
        TDSceneManager.instance.BlockControl(true);

        mask.SetActiveRecursively(false);

        TDActiveAnimation active = TDActiveAnimation.Play(
            GetComponent("Animation") as Animation,
            "S104_Card_Slide",
            AnimationOrTween.Direction.Forward,
            AnimationOrTween.EnableCondition.EnableThenPlay,
            AnimationOrTween.DisableCondition.DisableAfterForward);
        
        active.onFinished = OnEndAnimationShop_Orb;
   }

    //=============================================
    // ステータス異常エラーが表示された
    //---------------------------------------------
    private void OnClosedStatusErrorDialog()
    {
        TDApplication.instance.runInBackground = false;
        mask2.SetActiveRecursively(false);
    }


    private void OnDestroy()
    {
    }

    /// <summary>
    /// Animation終了後に画面遷移を呼ぶためのCallback
    /// </summary>
    /// <param name="anim"></param>
    private void OnEndAnimationShop_Orb(TDActiveAnimation anim)
    {
        TDSceneManager.instance.BlockControl(false);

        // Only MyPage and Gacha are handled; any other value leaves the scene unchanged.
        switch (currentScene)
        {
            case CurrentScene.MyPage:
                TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
                break;
            case CurrentScene.Gacha:
                TDSceneManager.instance.ChangeScene(TDSceneId.S105_Gacha, null);
                break;
        }
    }

}
