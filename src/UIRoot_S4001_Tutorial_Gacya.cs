/*
 * Runs the scripted gacha tutorial scene as a chain of coroutines and UI callbacks. When
 * OnStartScene runs, it hides most panels and starts step 1: the fairy character talks, then the
 * gacha panel, the leader card's image and stats, the navigation arrow and the gacha button
 * appear. Pressing the button calls OnEnter, which plays the gacha animation; its finish event
 * leads to OnGacyaFinished, which shows the result screen and hooks its hide event to step 2. Step
 * 2 chains into step 3, which ends by enabling the advice button, and OnAdvicedDeck starts step 4,
 * which advances the saved tutorial step and changes scene. Most waits poll the fairy's loading
 * and talking flags, or a tween's enabled flag, once per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

public class UIRoot_S4001_Tutorial_Gacya : MonoBehaviour
{
	// ======== 参照取得 ========
	/// <summary>
	/// メニュー
	/// </summary>
	public UIPanel menuPanel;
	public UIPanel DeckBuildPanel;
	public GameObject BGDummy;

	/// <summary>
	/// ガチャボタン
	/// </summary>
	public UIButton gacyaButton;

	/// <summary>
	/// ガチャボタンのビジュアル
	/// </summary>
	public GameObject gacyaPack;
	public GameObject gacyaBack;

	/// <summary>
	/// パネル
	/// </summary>
	public UIPanel DefaultPanel;
	public UIPanel DeckDragPanel;
	public UIPanel DeckPanel;
	public UIPanel DeckRight;
	public UIPanel DeckTitle;
	public UIPanel mainPanel;
	public UIPanel gachaPanelItem;

	public GameObject _defaultPanel;
	public GameObject _itemPanel;

	/// <summary>
	/// ボタン
	/// </summary>
	public GameObject _adviceButton;
	public UIButton _adviceButton2;

	/// <summary>
	/// ナビキャラ
	/// </summary>
	[SerializeField]
	private NaviCharacter _fairy;

	/// <summary>
	/// ガチャアニメ
	/// </summary>
	[SerializeField]
	private TutorialGacyaAnimation _gacyaAnim;

	/// <summary>
	/// 結果表示
	/// </summary>
	[SerializeField]
	private TutorialGacyaResult _gacyaResult;

	/// <summary>
	/// ガチャフッター
	/// </summary>
	[SerializeField]
	private S105_GachaFooter _gachaFooter;

	/// <summary>
	/// 画面が一部スクロールするやつ
	/// </summary>
	[SerializeField]
	private UIDraggablePanel _drag;

	/// <summary>
	/// デッキ画面
	/// </summary>
	[SerializeField]
	private TutorialGacyaDeck _deck;

	/// <summary>
	/// 合成確認
	/// </summary>
	[SerializeField]
	private S105_GachaConfirm _gachaConfirm;

	/// <summary>
	/// ガチャの結果表示
	/// </summary>
	[SerializeField]
	private S105_GachaCardResult _S105gachaResult;

	/// <summary>
	/// ガチャのカードコンプ後
	/// </summary>
	[SerializeField]
	private S105_GachaPresentDetail _gachaPresentDetail;

	/// <summary>
	/// ガチャのカードコンプ後
	/// </summary>
	[SerializeField]
	private S105_GachaPresentResult _gachaPresentResult;

	/// <summary>
	/// カードセレクター
	/// </summary>
	[SerializeField]
	private CardSelector _cardselector;

	/// <summary>
	/// ドラッグアンドドロップのクラスを所持していると思われる
	/// </summary>
	[SerializeField]
	private DragDropRoot _dragDrop;

	/// <summary>
	/// デッキの各カード(数字が表示されたやつ)
	/// </summary>
	[SerializeField]
	private S104_UIDeckTable _uideck;

	/// <summary>
	/// チュートリアルの右下のナビ矢印(単なるお知らせ的な役割)
	/// </summary>
	[SerializeField]
	private NaviArrow _naviArrow;

	/// <summary>
	/// リーダー表示
	/// </summary>
	[SerializeField]
	private UILabel _cardParameter;

	/// <summary>
	/// リーダー表示
	/// </summary>
	[SerializeField]
	private UITexture _cardTexture;

	/// <summary>
	/// Scene開始時の処理
	/// </summary>
	private void OnStartScene()
	{
		// メニューパネル非表示
		this.DefaultPanel.gameObject.SetActiveRecursively(false);
		// _uideck and _deck are hidden here with the rest and re-enabled a few lines below, so
		// they end up active while everything else listed stays hidden.
		this._uideck.gameObject.SetActiveRecursively(false);
		this._dragDrop.gameObject.SetActiveRecursively(false);
		this._cardselector.gameObject.SetActiveRecursively(false);
		this._deck.gameObject.SetActiveRecursively(false);
		this._gachaFooter.gameObject.SetActiveRecursively(false);
		this.gacyaPack.gameObject.SetActiveRecursively(false);
		this.gacyaBack.gameObject.SetActiveRecursively(false);
		this._drag.gameObject.SetActiveRecursively(false);
		this._gachaPresentDetail.gameObject.SetActiveRecursively(false);
		this._gachaPresentResult.gameObject.SetActiveRecursively(false);
		this._gachaConfirm.gameObject.SetActiveRecursively(false);
		this._S105gachaResult.gameObject.SetActiveRecursively(false);
		this.menuPanel.gameObject.SetActiveRecursively(false);
		this._uideck.gameObject.SetActiveRecursively(true);
		this._deck.gameObject.SetActiveRecursively(true);
		this.gacyaButton.gameObject.SetActiveRecursively(false);

		StartCoroutine("CoTutorialStep1");
	}

	/// <summary>
	/// チュートリアルのステップ1の実行
	/// </summary>
	private IEnumerator CoTutorialStep1()
	{
		// フェアリーの読み込みまで待機
		while (_fairy.isLoadingVoice)
		{
			// yield return 0 resumes on the next frame; the character number is set only after
			// voice loading has finished.
			yield return 0;
		}
		_fairy.characterNo = (int)TDCharacterNo.Fairy;
		while (_fairy.isLoadingImage)
		{
			yield return 0;
		}

		// 背景を消す
		GameObject.Destroy(this.BGDummy);

		// フェアリーを左上へ移動 TweenPositionで指定した位置まで移動させるアニメーション
		TweenPosition tweenPos = TweenPosition.Begin(_fairy.gameObject, 0.5f, Vector3.zero);

		// アクティブになっている場合は処理待機	
		while (tweenPos.enabled == true)
		{
			// A UITweener disables itself when it finishes, so this loop waits for the move to
			// end.
			yield return 0;
		}

		// ボイスの再生
		_fairy.PlayVoice(new int[] { 10001 }, false);	
		yield return new WaitForSeconds(0.5f);	

		// Yielding on the nested coroutine makes step 1 resume only after the bounce completes,
		// about 0.4 seconds for one bounce.
		yield return StartCoroutine(CoJumpObject(_fairy.gameObject, 1, 50));

		// 吹き出しを表示
		while (_fairy.isLoadingVoice || _fairy.isTalking || _fairy.isTalkingReservedVoide)
		{
			// Waits until voice loading, speech and any reserved voice are all done, so the next
			// balloon does not cut off the current one. The same check comes before each later
			// message.
			yield return 0;
		}
		_fairy.ShowBalloon(TDMessageMap.S4001_11915);
		yield return new WaitForSeconds(0.5f);	
		
		yield return StartCoroutine(CoJumpObject(_fairy.gameObject, 1, 50));
		yield return StartCoroutine(CoJumpObject(_fairy.gameObject, 1, 50));

		// メッセージ更新
		while (_fairy.isLoadingVoice || _fairy.isTalking || _fairy.isTalkingReservedVoide)
		{
			yield return 0;
		}		
		_fairy.ShowBalloon(TDMessageMap.S4001_11916);	
		while (_fairy.isLoadingVoice || _fairy.isTalking || _fairy.isTalkingReservedVoide)
		{
			yield return 0;
		}		
		_fairy.ShowBalloon(TDMessageMap.S4001_11917);

		// Not yielded, so the bounce runs alongside the following wait instead of delaying it.
		StartCoroutine(CoJumpObject(_fairy.gameObject, 1, 50));

		// ボイスとメッセージの再生終了待機
		while (_fairy.isLoadingVoice || _fairy.isTalking || _fairy.isTalkingReservedVoide)
		{
			yield return 0;
		}

		// 1秒待機
		yield return new WaitForSeconds(1.0f);

		// 吹き出し非表示
		_fairy.HideBalloon(true);
		// 画面外下に移動
		tweenPos = TweenPosition.Begin(_fairy.gameObject, 0.5f, new Vector3(0, -640, 0));
		// 吹き出し非表示
		_fairy.HideBalloon(true);

		// アクティブになっている場合は処理待機
		while (tweenPos.enabled == true)
		{
			yield return 0;
		}

		// ガチャ可能パネル表示
		// メニューパネルを再表示してガチャボタンを押せるようにする
		this.menuPanel.gameObject.SetActiveRecursively(true);
		this._gachaFooter.gameObject.SetActiveRecursively(true);
		this._gachaFooter.gameObject.SetActiveRecursively(true);
	
		yield return new WaitForSeconds(1.0f);

		this.gacyaPack.gameObject.SetActiveRecursively(true);
		this.gacyaBack.gameObject.SetActiveRecursively(true);
		this.gachaPanelItem.gameObject.SetActiveRecursively(true);

		// The texture loads asynchronously and is applied in OnLoad_Card, while the stats text
		// below is filled in at once.
		int leaderCardId = TDDataManager.instance.userData.leaderCard.cardId;
		AssetBundleLoader.instance.LoadAsset(TDAssetName.GetCardTexture(leaderCardId, Card.CardSize.L), OnLoad_Card);
		CardMap leaderCardMap = CardMap.GetCard(leaderCardId);
		if (leaderCardMap != null) {
			SkillMap leaderSkill = SkillMap.GetSkill(leaderCardMap.leaderSkillId);
			SkillMap normalSkill = SkillMap.GetSkill(leaderCardMap.nomalSkillId);
			// Each skill name is prefixed with a full-width space, and a missing skill adds
			// nothing. With both skills missing, the last line holds only the color tag.
			string skillText = (leaderSkill != null) ? "　" + leaderSkill.skillName + "\n" : string.Empty;
			skillText += (normalSkill != null) ? "　" + normalSkill.skillName : string.Empty;
			// The bracketed hex codes are NGUI color tags: green for HP, red for ATK and blue for
			// the skill lines, with white restored after each label.
			_cardParameter.text =
				leaderCardMap.cardName		+ "\n" +
				"[33FF33]HP[FFFFFF]　 " + leaderCardMap.hp.ToString()	+ "\n" +
				"[FF0000]ATK[FFFFFF]　"	+ leaderCardMap.atk.ToString()	+ "\n" +
				"[3399FF]" + skillText;
		} else {
			Debug.Log("Fail:LeaderCard Info Get.");
		}

		// A 0.01-second tween effectively snaps the panel into place.
		TweenPosition gachaPanel = TweenPosition.Begin(gachaPanelItem.gameObject, 0.01f, new Vector3(-45, 78, 0));
		TweenPosition arrow = TweenPosition.Begin(_naviArrow.gameObject, 0.1f, new Vector3(0f, -106, -96));
		_naviArrow.far = 0f;
		_naviArrow.ShowArrow();
		// The button is enabled last, so it cannot be pressed before the panel and arrow are set
		// up.
		this.gacyaButton.gameObject.SetActiveRecursively(true);
	}
	// パーティカード（リーダー）の画像の読み込み
	private void OnLoad_Card(UnityEngine.Object ab, object data)
	{
		UnityEngine.Texture texture = null;

		// Load成功時
		if(ab != null)
		{
			// A loaded asset that is not a Texture becomes null and takes the failure branch.
			texture = ab as UnityEngine.Texture;
		}

		if(texture != null)
		{
			_cardTexture.mainTexture = texture;
			_cardTexture.MakePixelPerfect();
		}
		else {
			Debug.Log("Fail:LeaderCard Texture Load.");
		}
	}
	// ガチャが押されたときの処理
	public void OnEnter()
	{
		//ガチャボタンを非表示にする
		this.gacyaButton.gameObject.SetActiveRecursively(false);
		//ボタンにまつわる矢印を非表示
		this._naviArrow.HideArrow(false);
		TweenPosition arrow = TweenPosition.Begin(_naviArrow.gameObject, 0.1f, new Vector3(45f, -90, 5000));

		// Subscribed before the animation starts so the finish event is not missed.
		// OnGacyaFinished removes the handler again, so it runs once per subscription.
		this._gacyaAnim.onGacyaEffectFinished += this.OnGacyaFinished;
		//ガチャのアニメのやつと思われる
		StartCoroutine(this._gacyaAnim.PlayGacya());

	}
	/// <summary>
	/// ガチャアニメ終了時
	/// </summary>
	/// <param name='gacya'></param>
	private void OnGacyaFinished(TutorialGacyaAnimation gacya)
	{
		this.gachaPanelItem.gameObject.SetActiveRecursively(false);
		// 消去
		TDSceneManager.instance.ShowBackground();
		this.gacyaPack.gameObject.SetActiveRecursively(false);
		this.gacyaBack.gameObject.SetActiveRecursively(false);
		this.menuPanel.gameObject.SetActiveRecursively(false);
		this._gachaFooter.gameObject.SetActiveRecursively(false);

		this._gacyaAnim.onGacyaEffectFinished -= this.OnGacyaFinished;
		// onHide is assigned right after ShowResult, within the same call, so a later hide of the
		// result screen reaches OnHideResult.
		_gacyaResult.ShowResult();
		_gacyaResult.onHide = this.OnHideResult;

		TweenPosition arrow = TweenPosition.Begin(_naviArrow.gameObject, 1f, new Vector3(250f, -255, -93));
		_naviArrow.far = 50f;
		_naviArrow.ShowArrow();
	}
	/// <summary>
	/// ガチャ結果消灯
	/// </summary>
	private void OnHideResult()
	{
		// Bridges the result screen's hide event into step 2.
		StartCoroutine(CoTutorialStep2());
	}
	/// <summary>
	/// ガチャ後のプレゼントの表示
	/// </summary>
	public void OnAdvicedDeck()
	{
		// These tweens last 0.1 seconds or less, so the moves complete almost at once: the default
		// panel is pushed to x 1265 and the item panel is brought to x -225.
		TweenPosition deckDrag = TweenPosition.Begin(this.DeckDragPanel.gameObject, 0.01f, new Vector3(-120, 0, -2));
		TweenPosition defaultPanel = TweenPosition.Begin(_defaultPanel.gameObject, 0.1f, new Vector3(1265f, 290f, 4000f));
		TweenPosition itemPanel = TweenPosition.Begin(_itemPanel.gameObject, 0.1f, new Vector3(-225f, 290f, 0f));

		_naviArrow.HideArrow(false);
		// Disabling the advice button's collider stops further clicks while step 4 runs.
		_adviceButton.collider.enabled = false;
		this.DefaultPanel.gameObject.SetActiveRecursively(false);
		this.DeckRight.gameObject.SetActiveRecursively(false);
		this.DeckPanel.gameObject.SetActiveRecursively(false);
		this.DeckTitle.gameObject.SetActiveRecursively(false);
		this._uideck.gameObject.SetActiveRecursively(true);
		this._deck.gameObject.SetActiveRecursively(true);

		StartCoroutine(CoTutorialStep4());
	}


	//チュートリアルのステップ2 
	private IEnumerator CoTutorialStep2()
	{
		this._naviArrow.HideArrow(false);
		//1秒間動作を止める(再ガチャなどを防ぐため)
		yield return new WaitForSeconds(1.0f);
		TweenPosition tweenPos = null;

		// フェアリーを左上に移動
		tweenPos = TweenPosition.Begin(this._fairy.gameObject, 0.5f, Vector3.zero);
		
		// The balloon is shown without waiting for the move to the origin, so the text appears
		// while the fairy may still be moving.
		this._fairy.ShowBalloon(TDMessageMap.S4001_11918);

		while (_fairy.isLoadingVoice || _fairy.isTalking || _fairy.isTalkingReservedVoide)
		{
			yield return 0;
		}

		this._fairy.ShowBalloon(TDMessageMap.S4001_11919);

		while (_fairy.isLoadingVoice || _fairy.isTalking || _fairy.isTalkingReservedVoide)
		{
			yield return 0;
		}

		// Called with false here and with true at the end of step 3, when the collider is also
		// enabled.
		this._adviceButton2.UpdateColor(false, false);

		// 吹き出し非表示
		_fairy.HideBalloon(true);


		// 画面外下に移動
		tweenPos = TweenPosition.Begin(this._fairy.gameObject, 0.5f, new Vector3(0, -1000, 0));
		while (tweenPos.enabled == true)
		{
			yield return 0;
		}

		// Started rather than yielded, so step 2 ends and step 3 runs on its own.
		StartCoroutine(CoTutorialStep3());

	}
	private IEnumerator CoTutorialStep3()		//チュートリアルのステップ3
	{

		this.DeckBuildPanel.gameObject.SetActiveRecursively(true);

		// A zero duration places the main panel at the origin immediately.
		TweenPosition DeckPos = TweenPosition.Begin(mainPanel.gameObject, 0f, Vector3.zero);

		TweenPosition defaultpanel = TweenPosition.Begin(this.DefaultPanel.gameObject, 0.01f, new Vector3(-120, 0, -11));
		TweenPosition deckDrag = TweenPosition.Begin(this.DeckDragPanel.gameObject, 0.1f, new Vector3(-120, 0, 1000));
		TweenPosition defaultPanel = TweenPosition.Begin(_defaultPanel.gameObject, 0.1f, new Vector3(265f, 290f, -1100f));
		TweenPosition itemPanel = TweenPosition.Begin(_itemPanel.gameObject, 0.1f, new Vector3(265f, 290f, 1000f));

		// メニューパネルを再表示してガチャボタンを押せるように
		this.DefaultPanel.gameObject.SetActiveRecursively(true);
		this.DeckRight.gameObject.SetActiveRecursively(true);
		this.DeckPanel.gameObject.SetActiveRecursively(true);
		this.DeckTitle.gameObject.SetActiveRecursively(true);
		this.DeckBuildPanel.gameObject.SetActiveRecursively(true);
		// The collider stays off during step 3's message and is enabled only at its end, so the
		// advice button cannot be clicked until the message has been shown.
		_adviceButton.collider.enabled = false;

		yield return new WaitForSeconds(1.0f);

		// フェアリーを左上に移動
		TweenPosition deckFairyPoint = TweenPosition.Begin(this._fairy.gameObject, 0.5f, new Vector3(0, 60f, -15));
		while (deckFairyPoint.enabled == true)
		{
			yield return 0;
		}
		
		this._fairy.ShowBalloon(TDMessageMap.S4001_11920);

		while (_fairy.isLoadingVoice || _fairy.isTalking || _fairy.isTalkingReservedVoide)
		{
			yield return 0;
		}


		// 吹き出し非表示
		_fairy.HideBalloon(true);

		// 画面外下に移動
		deckFairyPoint = TweenPosition.Begin(this._fairy.gameObject, 0.5f, new Vector3(0, -1000, -15));
		// The fairy's exit tween is not waited on; after half a second the arrow is shown while
		// the fairy may still be moving.
		yield return new WaitForSeconds(0.5f);
		this._naviArrow.ShowArrow();
		TweenPosition arrow = TweenPosition.Begin(_naviArrow.gameObject, 0.1f, new Vector3(240f, -55, -93));


		//アドバイスボタンを押せるようにする
		this._adviceButton2.UpdateColor(true, false);
		_adviceButton.collider.enabled = true;


	}
	private IEnumerator CoTutorialStep4()		// チュートリアルのステップ4
	{
		yield return new WaitForSeconds(1.0f);

		this.DeckBuildPanel.gameObject.SetActiveRecursively(true);
		this._uideck.gameObject.SetActiveRecursively(true);
		this._deck.gameObject.SetActiveRecursively(true);

		// Sets the character number again before the fairy reappears for the deck message.
		this._fairy.characterNo = (int)TDCharacterNo.Fairy;

		// フェアリーを左上に移動
		TweenPosition deckFairyPoint = TweenPosition.Begin(_fairy.gameObject, 0.5f, new Vector3(0, 80, -15));
		while (deckFairyPoint.enabled == true)
		{
			yield return 0;
		}
		
		this._fairy.ShowBalloon(TDMessageMap.S4001_11921);

		while (_fairy.isLoadingVoice || _fairy.isTalking || _fairy.isTalkingReservedVoide)
		{
			yield return 0;
		}

		// Waits until the tutorial step has been advanced to T02_QuestBattle_01 before requesting
		// the mypage scene.
		yield return TDTutorialUtility.StepTutorial(this, TDTutorialStep.T02_QuestBattle_01);

		TDSceneManager.instance.ChangeScene(TDSceneId.S4011_Tutorial_Mypage);

		// Polls the same tween that was awaited earlier, which has already finished by this point.
		while (deckFairyPoint.enabled == true)
		{
			yield return 0;
		}

	}

	private IEnumerator CoJumpObject(GameObject target, int count, float height)
	{
		// The base position is read from target, while both tweens move _fairy; every caller here
		// passes the fairy's own object.
		Vector3 pos = target.transform.localPosition;
		while (count > 0)
		{
			TweenPositionY tweenPosY;
			// Each bounce rises height units in 0.2 seconds with ease-out and falls back in 0.2
			// seconds with ease-in. For example, count 2 and height 50 gives two 50-unit hops over
			// about 0.8 seconds.
			tweenPosY = TweenPositionY.Begin(_fairy.gameObject, 0.2f, pos.y + height);
			tweenPosY.method = UITweener.Method.EaseOut;
			while (tweenPosY.enabled == true)
			{
				yield return 0;
			}
			tweenPosY = TweenPositionY.Begin(_fairy.gameObject, 0.2f, pos.y);
			tweenPosY.method = UITweener.Method.EaseIn;
			while (tweenPosY.enabled == true)
			{
				yield return 0;
			}
			// The loop stops when count reaches zero, so a count of 0 or less does nothing.
			count--;
		}
	}
}
