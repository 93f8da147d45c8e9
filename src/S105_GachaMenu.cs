/*
 * Drives the gacha selection screen. On scene start it requests price data, and the response
 * handler stores that data in S105_GachaInfo and builds one menu button per entry. It also builds
 * one card pack button per entry, but only once per clear. Each menu button loads its images on
 * its own and reports back through OnLoadButtonTexture, which removes buttons whose image failed
 * and releases the input block taken for them. Currency and card-count labels are refreshed every
 * frame from the user data, and leaving the scene destroys both button sets and drops the protocol
 * listener.
 */
using UnityEngine;
using System.Collections;	// for: IEnumerator

public class S105_GachaMenu : MonoBehaviour 
{
	//---------------------------------------------------------------------------------------
	// const, static
	//---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	// member
	//---------------------------------------------------------------------------------------
	public	UIPanel				menuPanel;
	public	UILabel				orbLabel;
	public	UILabel				frindPointLabel;
	public	UILabel				eventPointLabel;
	public  UILabel         	cardCountLabel;
	public	UILabel				liveCountLabel;

	public	UITable				menuButtonsTable;
	public 	S105_GachaDraggablePanel 	menuDraggablePanel;
	public GameObject			eventPointGroup;
	public GameObject			livePointGroup;
	public 	GameObject				menuItemPrefab;
	public 	S105_GachaConfirm			confirm;
	public 	S105_GachaPresentDetail		presentDetail;
	
	/// <summary>
	/// Count the event-point and live-point gacha buttons whose background loaded. They are reset
	/// in CreateGachaMenu and raised in OnLoadButtonTexture.
	/// </summary>
	private int _numEnableEventGacha;
	private int _numEnableLiveGacha;
	
	
	// ガチャ選択ボタンカードパック用
	public UITable gachaCardPackButtonsTable;
	public GameObject gachaCardPackButtonPrefab;
	
	public GameObject gachaCardPackButtonTarget;

	/// <summary>
	/// Running number used as the name of each card pack button object ("0", "1", ...). Because it
	/// is static, it only restarts from 0 in ClearGachaCardPackButton.
	/// </summary>
	public static int gachaInfoNumber = 0;

	/// <summary>
	/// Static guard so that card pack buttons are created only by the first CreateGachaMenu after a
	/// ClearGachaCardPackButton, even when the menu buttons are rebuilt.
	/// </summary>
	private static bool sMakedPack	= false;
	
	public S105_GachaFooter gachaFooter;
	
	public void OnEnable()
	{
		if (TDSceneManager.instance != null) 
		{
			TDSceneManager.instance.ShowBackground();
			TDSceneManager.instance.HideHeader();
			TDSceneManager.instance.HideFooter();
		}
		if (NaviCharacter.main)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
		}
	}
	
	/// <summary>
	/// Waits for any hide motion to finish before switching the navi to the fairy on the right
	/// side. The voice only plays when friend points are 1000 or more, and only after the character
	/// image has finished loading.
	/// </summary>
	private IEnumerator CoShowNaviCharacter()
	{
		if (NaviCharacter.main)
		{
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
			while (NaviCharacter.main.isMoving) yield return 0;
			
			NaviCharacter.main.characterNo = (int)TDCharacterNo.Fairy;
			NaviCharacter.main.ShowCharacter(NaviCharacter.Position.Right);
			if (TDDataManager.instance.userData.friendPt >= 1000)
			{
				while (NaviCharacter.main.isLoadingImage) yield return 0;
				NaviCharacter.main.PlayVoice(11101);
			}
		}
	}

	private void OnAwakeScene()
	{
		menuPanel.gameObject.SetActiveRecursively(false);
	}
	
	private IEnumerator OnStartScene()
	{
		// Scene change stays locked while the custom background hides, and it is unlocked right
		// after the price request is sent. The menu panel stays hidden until
		// OnReceiveGetGacyaPrice shows it.
		TDSceneManager.instance.LockSceneChange();
		yield return TDSceneManager.instance.HideCustomBackground(true);
		menuPanel.gameObject.SetActiveRecursively(false);
		
		GetGachaPriceInfos();

		TDSceneManager.instance.UnlockSceneChange(false);
	}
	
	/// <summary>
	/// ガチャの値段情報を取得します
	/// </summary>
	public void GetGachaPriceInfos()
	{
		var service	= new ProtocolService.GetGacyaPrice();
		service.request.version = 1;	// バージョン1
		// The listener is bound by method name, so renaming OnReceiveGetGacyaPrice stops the
		// response from being delivered.
		TDProtocolManager.AddProtocolListener(service.protocolId, this.gameObject, "OnReceiveGetGacyaPrice" );
		TDProtocolManager.Request(service, IndicatorPosition.Center );
	}
	
	private void Update()
	{
		if (TDDataManager.instance != null && TDDataManager.instance.userData != null)
		{
			TDUserData userData = TDDataManager.instance.userData;
			orbLabel.text 		 = string.Format("{0}", userData.orbCnt      );
			frindPointLabel.text = string.Format("{0}", userData.friendPt    );
			eventPointLabel.text = string.Format("{0}", userData.eventPt     );
			liveCountLabel.text  = string.Format("{0}", userData.livePt      );
			cardCountLabel.text  = string.Format("{0}/{1}", userData.cardData.Count, userData.storageCnt  );
		}
	}
	
	private void OnRemoveScene()
	{
		ClearGachaMenu();
		ClearGachaCardPackButton();
		// Also removes a listener still waiting, as when the scene is left before the price
		// response arrives.
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
	}
	
	/// <summary>
	/// 値段情報の取得完了。
	/// </summary>
	/// <param name="protocolEvent"></param>
	private void OnReceiveGetGacyaPrice(CommonProtocolEvent protocolEvent)
	{
		// The listener is removed before anything else, so only this one response is handled for
		// the request.
		TDProtocolManager.RemoveProtocolListener(this.gameObject);
		
		ProtocolService.GetGacyaPrice service = protocolEvent.protocolService as 
				ProtocolService.GetGacyaPrice;
		
		S105_GachaInfo.SetReceiveData(service);
		
		menuPanel.gameObject.SetActiveRecursively(true);
	
		CreateGachaMenu();
		gachaFooter.scrollEnable = true;
	}
	
	
	
	
	public void CreateGachaMenu()
	{
		_numEnableEventGacha = 0;
		_numEnableLiveGacha  = 0;
		
		if (menuButtonsTable != null)
		{
			menuDraggablePanel.SetDragAmount( 0, 0, true );
			foreach (var v in S105_GachaInfo.infos)
			{
				// One block is taken per button. Each block is paired with the BlockControl(false)
				// in OnLoadButtonTexture, which runs when that button's background load reports
				// back.
				TDSceneManager.instance.BlockControl( true );
				var obj = TDGameObjectUtility.CreateObjectFromPrefab(menuItemPrefab, menuButtonsTable.transform );
				
				var button = obj.GetComponent<S105_GachaMenuButton>();
				// Animation triggers may sit on the prefab root or on its children. Children named
				// "Button" drive the confirm animation, and those named "DetailButton" drive the
				// detail animation.
				Component[] animButtonList = obj.GetComponents<TDButtonPlayAnimation>();
				if( animButtonList.Length == 0 )
					animButtonList = obj.GetComponentsInChildren<TDButtonPlayAnimation>();
				
				// The handler is attached before info is set, because assigning info starts the
				// texture loads whose callback raises onLoadTexture.
				button.onLoadTexture += OnLoadButtonTexture;
				button.info 		  = v;
				button.target         = confirm;
				button.targetDetail   = presentDetail;
				foreach( TDButtonPlayAnimation animButton in animButtonList )
				{
					if(animButton.transform.name == "Button"){
						animButton.target = confirm.animation;
					}else
					if(animButton.transform.name == "DetailButton"){
						animButton.target = presentDetail.animation;
					}
				}
				
				if(!sMakedPack){
					GameObject objCardPack = TDGameObjectUtility.CreateObjectFromPrefab(gachaCardPackButtonPrefab, gachaCardPackButtonsTable.transform );
					objCardPack.name = gachaInfoNumber.ToString();
					gachaInfoNumber ++;
					
					S105_GachaCardPackButton buttonCardPack = objCardPack.GetComponent<S105_GachaCardPackButton>();
					buttonCardPack.gachaCardPackButtonTarget 	= gachaCardPackButtonTarget;
					buttonCardPack.gachaCardPackButtons			= gachaCardPackButtonsTable;
	
					// The card pack button gets the same S105_GachaInfo object as the menu button,
					// so changes to its sample list are seen by both.
					buttonCardPack.info   		  = v;
					
					UIGrid buttonCardPackGrid = gachaCardPackButtonsTable.GetComponent<UIGrid>();
					buttonCardPackGrid.repositionNow = true;
				}
			}
			menuButtonsTable.repositionNow = true;
			Vector3 localPosition = menuDraggablePanel.transform.localPosition;
			localPosition.y = 0f;
			// Resets the vertical scroll to 0 and restores the horizontal position kept in
			// S105_GachaDraggablePanel's static field.
			localPosition.x = S105_GachaDraggablePanel.sGachaDraggablePanelPosX;
			menuDraggablePanel.transform.localPosition = localPosition;
			
			sMakedPack = true;
		}
	}
	
	public void ClearGachaMenu()
	{
		if (menuButtonsTable != null)
		{
			foreach (var item in menuButtonsTable.children)
			{
				// Unity defers Destroy to the end of the frame, so the children are still present
				// while this loop runs.
				Object.Destroy(item.gameObject);
			}
		}
	}
	public void ClearGachaCardPackButton()
	{
		gachaInfoNumber = 0;
		if (gachaCardPackButtonsTable != null)
		{
			foreach (var item in gachaCardPackButtonsTable.children)
			{
				Object.Destroy(item.gameObject);
			}
		}
		
		// The footer's centre index is reset together with the flag, so the next build starts at
		// the first card pack.
		S105_GachaFooter.sCenterCardPackIndex = 0;
		sMakedPack   = false;
	}
	
	/// <summary>
	/// result tells whether the button's background texture is set. A false result destroys the
	/// button, and the table is repositioned in either case to close the gap.
	/// </summary>
	private void OnLoadButtonTexture( S105_GachaMenuButton button, bool result )
	{
		if( result == true )
		{
			if( button.info.buyType == BuyType.EventPt )
			{
				_numEnableEventGacha ++;
			}else
			if( button.info.buyType == BuyType.LivePt )
			{
				_numEnableLiveGacha ++;
			}
		}else{
			Destroy( button.gameObject );
		}
		
		menuButtonsTable.repositionNow = true;
		TDSceneManager.instance.BlockControl( false );
	}
	
	/// <summary>
	/// 戻る
	/// </summary>
	private void OnReturn()
	{
		// Back action: leaves for the my-page scene.
		TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
	}
}
