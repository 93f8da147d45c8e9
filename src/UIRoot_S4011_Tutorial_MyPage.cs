/*
 * Runs the tutorial my-page screen. On scene start it shows the user's grade and name, the
 * background, header and footer, then waits one frame and branches. A finished tutorial plays a
 * closing sequence: a navi voice chosen by affiliation, the present animation, waits for the
 * result and the first mission dialog, then a fade into asset loading. Otherwise every tutorial
 * footer button is disabled except the one leading to the step's next scene, which the navi arrow
 * points at. Two flags hold the closing coroutine until an animation callback or
 * OnMissionDialogReturn clears them. OnReceiveMyPageInfo builds event banners that Update rotates
 * every three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///UIRoot_S4011_Tutorial_MyPage
/// </summary>
public class UIRoot_S4011_Tutorial_MyPage : MonoBehaviour
{
	[SerializeField]private UILabel		_label_Name;				// ユーザー名
	[SerializeField]private UILabel		_label_RestBattleTime;		// バトル回復時間(秒

	[SerializeField]private UISprite  	_sprite_EnableBattle;

	[SerializeField]private UITexture    _texturePrefab;			// バナー用テクスチャ
	[SerializeField]private GameObject  _eventBanner;				// バナーオブジェクト
	[SerializeField]private GameObject  _viewName;					// ユーザー名表示オブジェクト
	[SerializeField]private GameObject  _viewBattle;				// バトル制限表示オブジェクト
	[SerializeField]private Animation	_firstMissionDialog;		// 最初のミッションダイアログ
	
	/// <summary>
	/// The only banner kept enabled; it stays null until OnReceiveMyPageInfo creates at least one
	/// banner.
	/// </summary>
	private UITexture _currentBanner;
	private List<UITexture> _textures= new List<UITexture>(); //UITexture
	/// <summary>
	/// Seconds since the last banner switch; Update resets it once it passes 3.0.
	/// </summary>
	private float _bannerShowTime 	= 0.0f;	//バナーの継続時間
	private float _battleShowTime 	= 0.0f;	//バトル回復時間(秒
	/// <summary>
	/// Set true just before the level-up animation starts; OnFinishedCloseAnimation clears it,
	/// which releases CoFinishTutorial.
	/// </summary>
	private bool  endPresentAnime 	= false;		//演出アニメフラグ
	
 	public Animation  gachaPresentPanel;                                    //演出アニメ
	public TutorialFinish_Present_Result _tutorialResult;
	/// <summary>
	/// Only OnMissionDialogReturn clears this, so CoFinishTutorial waits until that message
	/// arrives.
	/// </summary>
	private bool endFirstShopAnime 	= false;		//演出アニメフラグ
	
	
	private void OnEnable()
	{
		CommonDebug.Log("UIRoot_S4011_Tutorial_MyPage OnEnable()");
		// Keeps the present panel hidden until OnReceiveLevelUpPresent enables and plays it.
		gachaPresentPanel.gameObject.SetActiveRecursively(false);	//非アクティブ化
	}
	
	private IEnumerator OnStartScene()
	{
		CommonDebug.Log("UIRoot_S4011_Tutorial_MyPage OnStartScene()");
		gachaPresentPanel.gameObject.SetActiveRecursively(false);	//非アクティブ化
		
		_firstMissionDialog.gameObject.SetActiveRecursively(false);
		
		_label_Name.text = TDWording.GetGrade(TDDataManager.instance.userData.gradeId) + " " + TDDataManager.instance.userData.nickname;
		
		//背景反映
		yield return TDSceneManager.instance.ShowCustomBackground(TDDataManager.instance.userData.GetMypageBackgroundId());
		
		TDSceneManager.instance.ShowHeader();
		TDSceneManager.instance.ShowFooter();
		
		yield return 0;
		
		// Steps at or beyond Finished take the ending path, with user info reloaded before the
		// ending coroutine starts.
		if (TDDataManager.instance.userData.tutorialStep >= TDTutorialStep.Finished)
		{
			TDTutorialUtility.ReloadUserInfo(true);
			StartCoroutine(CoFinishTutorial());
		}
		else
		{
			StartCoroutine(CoStepTutorial());
		}
	}
	
	//StartCoroutine用
	private IEnumerator CoFinishTutorial()
	{
		UIRoot_S4010_Tutorial_Root root = TDSceneManager.instance.GetSceneComponent<UIRoot_S4010_Tutorial_Root>(TDSceneId.S4010_Tutorial_Root);
		//ナビキャラクタのVoice再生
		NaviCharacter naviCharacter = NaviCharacter.main;
		// The affiliation picks the navi character; the voice list below depends on the same code,
		// and the default plays nothing.
		AffiliationInfo info = AffiliationInfo.GetAffiliationInfo((TDAffiliationCode)TDDataManager.instance.userData.affiliation, true);
		naviCharacter.characterNo = info.no;
		naviCharacter.ShowCharacter(NaviCharacter.Position.Right);
		while (naviCharacter.isMoving) { yield return 0; }
		switch((TDAffiliationCode)TDDataManager.instance.userData.affiliation)
		{
		case TDAffiliationCode.Ferarudo:
			naviCharacter.PlayVoice(new int[]{11101, 11102}, true);
			break;
			
		case TDAffiliationCode.Randim:
			naviCharacter.PlayVoice(new int[]{11101}, true);
			break;

		case TDAffiliationCode.Gritennia:
			naviCharacter.PlayVoice(new int[]{11101}, true);
			break;
			
		case TDAffiliationCode.Murakumo:
			naviCharacter.PlayVoice(new int[]{11101}, true);
			break;			
			
		default:
			break;
		}
		// Waits for both reserved and playing voices to end before the balloon is hidden.
		while (naviCharacter.isTalkingReservedVoide || naviCharacter.isTalking) { yield return 0; }
		naviCharacter.HideBalloon(true);
		
			//レベルアップ演出
		endPresentAnime = true;
		OnReceiveLevelUpPresent();

		while(endPresentAnime)
		{
			yield return 0;
		}
		
		// After the present animation, waits until the result panel reports it has closed.
		while( !_tutorialResult.CloseCheck())
		{
			yield return 0;
		}

		//最初の宣伝
		endFirstShopAnime = true;
		// Opens the dialog by playing in reverse. After OnMissionDialogReturn it plays forward,
		// and DisableAfterForward turns it off at the end.
		TDGameObjectUtility.PlayAnimation(_firstMissionDialog, "FirstDialog", true, AnimationOrTween.Direction.Reverse, AnimationOrTween.DisableCondition.DoNotDisable);
		while(endFirstShopAnime)
		{
			yield return 0;
		}
		TDGameObjectUtility.PlayAnimation(_firstMissionDialog,"FirstDialog", true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DisableAfterForward);
		
		// Fades the tutorial root's alpha to 1.0 over 0.5 seconds. The tween component disables
		// itself when done, which ends the loop. Only then is the root removed and the scene
		// changed.
		TweenAlpha twa = TweenAlpha.Begin(root.gameObject, 0.5f, 1.0f);
		while (twa.enabled)
		{
			yield return 0;
		}
		yield return TDSceneManager.instance.RemoveScene(TDSceneId.S4010_Tutorial_Root);
		
		_viewName.gameObject.SetActiveRecursively(false);
		TDSceneManager.instance.ChangeScene(TDSceneId.S002_AssetLoad, new UIRoot_S002_AssetLoad.BootParam(TDSceneId.S101_Root));
	}
	
	//StartCoroutine用
	private IEnumerator CoStepTutorial()
	{
		UIRoot_S4010_Tutorial_Root root = TDSceneManager.instance.GetSceneComponent<UIRoot_S4010_Tutorial_Root>(TDSceneId.S4010_Tutorial_Root);
		TDSceneId nextSceneId = TDSceneId.None;
		int voiceNo = 0;
		
		_viewBattle.SetActiveRecursively(false);

		// Quest battle steps 1 to 4 use voice 10201 and step 5 uses 10901, all leading to quest
		// select. Card synthesis has no voice. Dominion steps also show the battle view. Other
		// steps keep nextSceneId None and voiceNo 0.
		switch(TDDataManager.instance.userData.tutorialStep)
		{
		case TDTutorialStep.T02_QuestBattle_01:
		case TDTutorialStep.T03_QuestBattle_02:
		case TDTutorialStep.T04_QuestBattle_03:
		case TDTutorialStep.T05_QuestBattle_04:
			voiceNo = 10201;
		nextSceneId = TDSceneId.S4020_Tutorial_QuestSelect;
			break;
		case TDTutorialStep.T07_QuestBattle_05:
			voiceNo = 10901;
			nextSceneId = TDSceneId.S4020_Tutorial_QuestSelect;
			break;
			
		case TDTutorialStep.T06_CardSynthesis:
			nextSceneId = TDSceneId.S4040_Tutorial_CardMenu;
			break;
			
 		case TDTutorialStep.T08_DominionBattle:
		case TDTutorialStep.T09_DominionBattleResult:
			_viewBattle.SetActiveRecursively(true);
			nextSceneId = TDSceneId.S4050_Tutorial_DominionMenu;
			break;

		default:
			break;
		}

		TutorialFooterButton targetButton = null;
		// Every footer button is disabled first; if several match nextSceneId, the last one
		// becomes the target.
		foreach(TutorialFooterButton btn in root.buttons)
		{
			bool btnEnabled = (btn.sceneId == nextSceneId);
			btn.GetComponent<UIButton>().isEnabled = false;
			if(btnEnabled == true)
			{
				targetButton = btn;
			}
		}
		
		//ナビキャラクタのVoice再生
		if (voiceNo > 0)
		{
			NaviCharacter.main.characterNo = (int)TDCharacterNo.Fairy;
			NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
			while (NaviCharacter.main.isMoving) { yield return 0; }
			NaviCharacter.main.PlayVoice(voiceNo);
			while (NaviCharacter.main.isTalking) { yield return 0; }
		}
		
		//ナビゲートフッター表示
		if(targetButton != null)
		{
			root.naviArrow.gameObject.SetActiveRecursively(true);
			root.naviArrow.far = 50.0f;
			root.naviArrow.rotZ = 180.0f;
			root.naviArrow.chaseTarget = targetButton.transform;
			root.naviArrow.ShowArrow();

			UIButton	targetUI	= targetButton.GetComponent<UIButton>();
			targetUI.isEnabled = true;
		}
	}
	
	//UpDate系
	private IEnumerator OnReceiveMyPageInfo(CommonProtocolEvent prt_event)
	{
		// Removing the listener first means this response is handled only once.
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		ProtocolService.GetMyPageInfo prt_myPageInfo = prt_event.protocolService as ProtocolService.GetMyPageInfo;
			
		// eventData is read only after both calls have stored the response.
		TDDataManager.instance.UpdateMapFiles(prt_myPageInfo.response.maps);
		TDDataManager.instance.SetMyPageInfoResponse(prt_myPageInfo);
		
		//バナー情報を取得
		List<TDEventData> eventList  = TDDataManager.instance.eventData;
		foreach (TDEventData ed in eventList)
		{
			int id = ed.id;					//イベントID
			GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(this._texturePrefab.gameObject, _eventBanner.transform);
			UITexture Texture = go.GetComponent<UITexture>();

			// The id is zero-padded to five digits, so id 42 gives "Event_00042".
			string texName = "Event_" + string.Format("{0:D5}",ed.id);

			// アセットロード開始
			AssetBundleLoader.instance.LoadAsset(texName, OnLoadTexture, null, null, Texture);
			Texture.enabled = false;
			
			_textures.Add(Texture);
		}
		
		//	画像が一枚でもあるならば0番目に登録する
		if(_textures.Count > 0)
		{
			_currentBanner = _textures[0];
		}
		
		if (_currentBanner != null)
		{
			_currentBanner.enabled = true;
		}
		
		_bannerShowTime = 0.0f;
		
		yield return new WaitForSeconds(0.5f);
		
		_label_Name.text = TDWording.GetGrade(TDDataManager.instance.userData.gradeId) + " " + TDDataManager.instance.userData.nickname;
		
		// Waits for the appserial status coroutine, which reports to the named method.
		yield return this.StartCoroutine(TDDataManager.instance.UpdateAppserialStatus(this.gameObject, "OnReceiveUpdateAppserialStatus"));
	}

	private void OnReceiveUpdateAppserialStatus()
	{
	}
	
	private void OnReceiveUpdateAppserialStatus(CommonProtocolEvent prt_event)
	{
	}

	
	//Event系
	private void OnRemoveScene()
	{
		// Hides the balloon and arrow and disables every footer button, undoing what
		// CoStepTutorial enabled.
		StopCoroutine("OnStartScene");
		
		NaviCharacter.main.HideBalloon(true);
		
		UIRoot_S4010_Tutorial_Root root = TDSceneManager.instance.GetSceneComponent<UIRoot_S4010_Tutorial_Root>(TDSceneId.S4010_Tutorial_Root);
		root.naviArrow.HideArrow(false);
		foreach(TutorialFooterButton btn in root.buttons)
		{
			btn.GetComponent<UIButton>().isEnabled = false;
		}
	}

	/// <summary>
	/// If the asset is not a Texture, the cast yields null, a log line is written, and the banner's
	/// mainTexture is still set to null.
	/// </summary>
	public void OnLoadTexture(UnityEngine.Object ab, System.Object data)
	{
		if (ab != null)
		{
			Texture texture = ab as Texture;

			if (texture == null)
			{
				Debug.Log ("texture is Null");
			}

			UITexture uiTexture = data as UITexture;
			if(uiTexture != null)
			{
				uiTexture.mainTexture = texture;
			}
		}
	}
	
	public void OnTapBanner()
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S102_NewArrival);
	}
	
    private void Update()
	{
		if( _textures != null && _textures.Count > 0 && _currentBanner != null)
		{
			_bannerShowTime += Time.deltaTime;
			
			//バナーを次に交換
			if(_bannerShowTime > 3.0f)
			{
				_currentBanner.enabled = false;
				// Wraps around the list: with 3 banners and the current one at index 2, (2 + 1) %
				// 3 = 0 shows the first banner again.
				_currentBanner = _textures[(_textures.IndexOf(_currentBanner) + 1) % _textures.Count];
				_currentBanner.enabled = true;
				_bannerShowTime = 0.0f;
			}
		}
	}

	/// <summary>
	/// レベルアップ演出
	/// </summary>
	private void OnReceiveLevelUpPresent()
	{
		TDActiveAnimation animation = TDActiveAnimation.Play(gachaPresentPanel, "GachaPresentAnimation", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
		// The finish callback is what clears endPresentAnime for CoFinishTutorial.
		animation.onFinished = this.OnFinishedCloseAnimation;
	}
	
	private void OnFinishedCloseAnimation(TDActiveAnimation anim)
	{
		endPresentAnime = false;
	}
	
	private void OnMissionDialogReturn()
	{
		endFirstShopAnime = false;
	}
}
