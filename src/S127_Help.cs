/*
 * Drives a help screen with four panels (main categories, sub categories, a description view and
 * an FAQ list) and moves between them with paired hide/show animations. Opening plays the scene-in
 * animation, then builds the main list from HelpMap.helpMaps and the FAQ list from the FAQ entry
 * found while doing so. Taps on list items come back through OnTapItem, which records showCategory
 * and showMap. OnTapBack reads those two fields to pick the panel to return to, or to leave the
 * scene. SwitchPanel blocks input until the incoming panel's animation ends, then runs at most one
 * stored callback.
 */
using UnityEngine;
using System;
using System.Linq;

public class S127_Help : MonoBehaviour 
{
	/// <summary>
	/// Names the panel currently shown; Support is the FAQ panel, and OnTapBack switches on this
	/// value.
	/// </summary>
	public enum HelpCategory
	{
		Main = 0,
		Sub = 1,
		Detail = 2,		
		Support = 3
	}

	public Animation	MainCategoryRoot;
	public UITable		MainCategoryTable;
	public GameObject	MainCategoryPrefab;
	public UIPanelResetter MainPanelResetter;

	public Animation	SubCategoryRoot;
	public UITable		SubCategoryTable;
	public GameObject	SubCategoryPrefab;
	public S127_HelpListItem SubHeader;
	public UIPanelResetter SubPanelResetter;

	public Animation	DescriptionRoot;
	public OpenAnimationPanel DescriptionPanelAnimator;
	public UILabel		Description;
	public S127_HelpListItem DescriptionHeader;
	public UIPanelResetter DescriptionPanelResetter;

	public Animation	FAQRoot;
	public UITable		FAQTable;
	public GameObject	FAQPrefab;
	public GameObject	FAQFooter;
	public UIPanelResetter FAQPanelResetter;
	public GameObject	FAQButton;
	
	/// <summary>
	/// Set by CreateMainCategory when it meets the HelpMap.FAQCategory key; CreateFAQCategory does
	/// nothing while this is null, so it must run after CreateMainCategory.
	/// </summary>
	public HelpMap		faqMap = null;

	/// <summary>
	/// Together with showMap this records where the user is; showMap is the main entry last tapped,
	/// and whether it has subs decides if Detail goes back to Sub or to Main.
	/// </summary>
	public HelpCategory	showCategory = HelpCategory.Main;
	public HelpMap		showMap = null;

	/// <summary>
	/// The single pending callback for the panel switch in progress; a second SwitchPanel before
	/// the first ends replaces it.
	/// </summary>
	private Action _onEndSwitch;

	/// <summary>
	/// Scene-in and scene-out animations played together by ShowAnimation; only the first one
	/// receives the finish callback.
	/// </summary>
	[SerializeField] private Animation[] _animations;
	
	private void OnStartScene()
	{
		TDSceneManager sceneManager = TDSceneManager.instance;
		sceneManager.HideHeader();
		sceneManager.HideFooter();

		NaviCharacter navi = NaviCharacter.main;
		navi.HideCharacter(NaviCharacter.Position.None, true);
		
		// Scene changes stay locked until the opening animation finishes and
		// OnFinishedOpenAnimation unlocks them.
		TDSceneManager.instance.LockSceneChange();
		// false plays the animations in reverse, the entering direction; the lists are not built
		// until this finishes.
		ShowAnimation(false, OnFinishedOpenAnimation);

		// OnServiceFinish receives the result of the SERVICE call that OnTapMailTo opens.
		FenvaVel.ObraRo.Ins.RegisterCallBack(FenvaVel.ObraRo_PROTOCOL.SERVICE,OnServiceFinish);
	}


	private void OnFinishedOpenAnimation(ActiveAnimation anim)
	{		
		TDSceneManager.instance.UnlockSceneChange();
		TDSceneManager.instance.BlockControl(false);
		// Order matters: CreateMainCategory fills faqMap, which CreateFAQCategory reads.
		CreateMainCategory();
		CreateFAQCategory();
		
		// Only the main panel starts active; the others are turned on by SwitchPanel when reached.
		MainCategoryRoot.gameObject.SetActiveRecursively(true);
		SubCategoryRoot.gameObject.SetActiveRecursively(false);
		DescriptionRoot.gameObject.SetActiveRecursively(false);
		FAQRoot.gameObject.SetActiveRecursively(false);
		
		showMap = null;
		showCategory = HelpCategory.Main;
	}

	public void CreateMainCategory()
	{
		int i = 0;
		// Every entry except the FAQ one becomes a row, and the FAQ entry is kept in faqMap
		// instead, so i counts only visible rows.
		foreach(var pair in HelpMap.helpMaps) {
			if(pair.Key != HelpMap.FAQCategory) {
				GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(MainCategoryPrefab, MainCategoryTable.gameObject.transform);
				S127_HelpListItem listItem = go.GetComponent<S127_HelpListItem>();
				// Owner is the object that receives this row's OnTapItem message.
				listItem.Owner = this.gameObject;
				// This is the item's own name property, which sets its label; the GameObject name
				// is set separately below.
				listItem.name = pair.Value.name;
				listItem.description = pair.Value.description;
				listItem.category = HelpCategory.Main;
				// Zero-padded so name order matches creation order: row 2 is "0002" and row 10 is
				// "0010", whereas unpadded "10" would sort before "2".
				go.name = string.Format("{0:D4}", i);
				i++;
			}
			else {
				faqMap = pair.Value;
			}
		}		
		// Asks the table to lay out the new rows on its next update.
		MainCategoryTable.repositionNow = true;
	}

	public void CreateSubCategory(HelpMap map)
	{
		// A null map leaves the previous sub list as it is.
		if(map != null) {
			int i = 0;
			// Rows from the previously opened main category are destroyed before the new ones are
			// added.
			foreach(Transform child in SubCategoryTable.children) {
				GameObject.Destroy(child.gameObject);
			}
			
			foreach(HelpMap.Sub sub in map.subs) {
				GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(SubCategoryPrefab, SubCategoryTable.gameObject.transform);
				S127_HelpListItem listItem = go.GetComponent<S127_HelpListItem>();
				listItem.Owner = this.gameObject;
				listItem.name = sub.name;
				listItem.description = sub.description;
				listItem.category = HelpCategory.Sub;
				go.name = string.Format("{0:D4}", i);
				i++;
			}
			
			SubCategoryTable.repositionNow = true;
		}
	}

	public void CreateFAQCategory()
	{
		if(faqMap != null) {
			int i = 0;
			foreach(HelpMap.Sub sub in faqMap.subs) {
				GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(FAQPrefab, FAQTable.gameObject.transform);
				S127_FAQListItem faqListItem = go.GetComponent<S127_FAQListItem>();
				faqListItem.Owner = FAQTable;
				faqListItem.name = sub.name;
				faqListItem.description = sub.description;
				faqListItem.category = HelpCategory.Support;
				faqListItem._ui_description.gameObject.SetActiveRecursively(false); //Do hide description on FAQ list at opening, hack
				go.name = string.Format("{0:D4}", i);
				i++;
			}

			// The footer is moved under the table after the FAQ rows so the table lays it out
			// together with them.
			FAQFooter.transform.parent = FAQTable.gameObject.transform;
			FAQTable.repositionNow = true;
		}
	}

	/// <summary>
	/// Reached by SendMessage from S127_HelpListItem.OnTapItem; the item's category tells which
	/// panel it was tapped in.
	/// </summary>
	private void OnTapItem(S127_HelpListItem item)
	{	
		if(item != null) {
			switch(item.category) {
			case HelpCategory.Main:
				{
					// showMap is set even when the map has no subs, so going back from the
					// description then returns to Main.
					HelpMap map = HelpMap.GetHelp(item.name);
					showMap = map;
					if(map != null && map.subs != null && map.subs.Length > 0) { //To next sub category
						showCategory = HelpCategory.Sub;
						// Example: a main entry with three subs builds three sub rows and slides
						// from the main panel to the sub panel.
						SubPanelResetter.Reset();
						SubHeader.name = item.name;
						SubHeader.description = item.description;
						
						CreateSubCategory(map);
						SwitchPanel(MainCategoryRoot, SubCategoryRoot);
					}
					else { //Oops, there is no sub category, to the description.
						showCategory = HelpCategory.Detail;
						DescriptionHeader.name = item.name;
						DescriptionHeader.description = item.description;

						// The text is cleared now and filled only after the switch ends; the clip
						// range then opens over 0.5 seconds from the default range with y and w
						// set to 0 up to the full default range.
						Description.text = string.Empty;
						DescriptionPanelResetter.Reset();

						SwitchPanel(MainCategoryRoot, DescriptionRoot, () => {
							Description.text = item.description;
							Vector4 defaultClipRange = DescriptionPanelResetter.defaultClipRange;
							DescriptionPanelAnimator.OpenFromTo(
								new Vector4(defaultClipRange.x, 0, defaultClipRange.z, 0),
								defaultClipRange,
								0.5f);
						});
					}
				}
				break;
				
			case HelpCategory.Sub:
				{
					showCategory = HelpCategory.Detail;
					DescriptionHeader.name = item.name;
					DescriptionHeader.description = item.description;
						
					Description.text = string.Empty;
					DescriptionPanelResetter.Reset();
					
					SwitchPanel(SubCategoryRoot, DescriptionRoot, () => {
						Description.text = item.description;
						Vector4 defaultClipRange = DescriptionPanelResetter.defaultClipRange;
						DescriptionPanelAnimator.OpenFromTo(
							new Vector4(defaultClipRange.x, 0, defaultClipRange.z, 0),
							defaultClipRange,
							0.5f);
					});
				}
				break;
				
			// Taps from the description panel are ignored.
			case HelpCategory.Detail:  break; 
			}
		}
	}	
	
	public void OnTapSupport()
	{
		// Hidden while the FAQ panel is up; the Support case of OnTapBack shows it again.
		FAQButton.SetActiveRecursively(false);
		// The first of Main and Sub that is active is the panel to hide; if neither is, the
		// description panel is taken.
		Animation fromPanel = MainCategoryRoot.gameObject.active ? MainCategoryRoot
			: SubCategoryRoot.gameObject.active ? SubCategoryRoot : DescriptionRoot;

		// The other two roots are turned off outright so that only the outgoing panel animates.
		if(fromPanel != MainCategoryRoot)
			MainCategoryRoot.gameObject.SetActiveRecursively(false);
		if(fromPanel != SubCategoryRoot)
			SubCategoryRoot.gameObject.SetActiveRecursively(false);
		if(fromPanel != DescriptionRoot)
			DescriptionRoot.gameObject.SetActiveRecursively(false);
		
		SwitchPanel(fromPanel, FAQRoot);
		FAQPanelResetter.Reset();

		showCategory = HelpCategory.Support;

		// FAQ rows may have been expanded on an earlier visit, so every description is hidden
		// again each time the panel is entered.
		foreach(Transform child in FAQTable.children) {
			S127_FAQListItem listItem = child.gameObject.GetComponent<S127_FAQListItem>();
			if(listItem != null && listItem._ui_description != null) {
				listItem._ui_description.gameObject.SetActiveRecursively(false); //Do hide description on FAQ list at opening, hack
			}
		}
		FAQTable.repositionNow = true;
	}

	public void OnTapMyPage() 
	{			
		// The main list is turned off before the scene-out animation; its finish callback then
		// changes scene.
		MainCategoryRoot.gameObject.SetActiveRecursively(false);

		ShowAnimation(true, this.OnFinishedReturnAnimationOnToMayPage);
	}
	
	private void OnFinishedReturnAnimationOnToMayPage(ActiveAnimation anim)
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage);
		TDSceneManager.instance.BlockControl(false);
	}

	private void OnFinishedReturnAnimation(ActiveAnimation anim)
	{
		TDSceneManager.instance.ChangeScene(TDSceneId.S120_Menu);
		TDSceneManager.instance.BlockControl(false);
	}

	public void OnTapBack()
	{
		// Back goes one level up: Sub to Main, Detail to Sub or Main depending on showMap, Support
		// to Main, and from Main it leaves for the menu scene.
		switch(showCategory) {
		case HelpCategory.Main:
			{
				MainCategoryRoot.gameObject.SetActiveRecursively(false);

				ShowAnimation(true, this.OnFinishedReturnAnimation);
			}	
			break;
			
		case HelpCategory.Sub:
			{	
				showCategory = HelpCategory.Main;
				
				SwitchPanel(SubCategoryRoot, MainCategoryRoot);
				MainPanelResetter.Reset();
			}
			break;
			
		case HelpCategory.Detail:
			{
				// Same test as in OnTapItem, so Detail returns to the panel it came from.
				if(showMap != null && showMap.subs != null && showMap.subs.Length > 0) {
					showCategory = HelpCategory.Sub;
					
					Description.text = string.Empty;
					DescriptionPanelResetter.Reset();
					
					SwitchPanel(DescriptionRoot, SubCategoryRoot);
					SubPanelResetter.Reset();
				}
				else {
					showCategory = HelpCategory.Main;
					
					Description.text = string.Empty;
					DescriptionPanelResetter.Reset();
					
					SwitchPanel(DescriptionRoot, MainCategoryRoot);
					MainPanelResetter.Reset();
				}
			}
			break;
			
		case HelpCategory.Support:
			{
				// Support always returns to Main, whichever panel OnTapSupport left.
				FAQButton.SetActiveRecursively(true);
				showCategory = HelpCategory.Main;
				
				SwitchPanel(FAQRoot, MainCategoryRoot);
				MainPanelResetter.Reset();
			}
			break;
		}
	}
	
	/// <summary>
	/// The hiding panel plays forward and is disabled when it ends, while the showing panel plays
	/// its clip in reverse and so stays enabled.
	/// </summary>
	private void SwitchPanel(Animation hiding, Animation showing, Action onEndFunc = null) 
	{	
		TDSceneManager.instance.BlockControl(true);

		TDActiveAnimation.Play(
			hiding,
			hiding.clip.name,
			AnimationOrTween.Direction.Forward,
			AnimationOrTween.EnableCondition.EnableThenPlay,
			AnimationOrTween.DisableCondition.DisableAfterForward);

		TDActiveAnimation aa = TDActiveAnimation.Play(
				showing, 
				showing.clip.name, 
				AnimationOrTween.Direction.Reverse, 
				AnimationOrTween.EnableCondition.EnableThenPlay, 
				AnimationOrTween.DisableCondition.DisableAfterForward);
		// Only the showing animation's end is tracked, so input comes back once the new panel is
		// fully in.
		aa.onFinished = OnEndSwitch;

		_onEndSwitch = onEndFunc;
	}

	private void OnEndSwitch(TDActiveAnimation anim)
	{
		TDSceneManager.instance.BlockControl(false);
		// Cleared after running, so the callback fires once per switch.
		if(_onEndSwitch != null) {
			_onEndSwitch();
			_onEndSwitch = null;
		}
	}

	public void OnTapMailTo()
	{
		FenvaVel.ObraRo.Ins.Open(FenvaVel.ObraRo_PROTOCOL.SERVICE);
	}

	public string email = "service@helpdesk.example";
	public string subject = "Support";
	public string body = string.Empty;

	public void OnTapMailToIB()
	{
		// The subject and body are URL-escaped; the body carries the player's nickname, user code,
		// device model and OS.
		Application.OpenURL(
			"mailto:" + email + 
			"?subject=" + WWW.EscapeURL("[禁斷召喚！サモンマスター]Q&A") +
			"&body=" + WWW.EscapeURL("[Q&A内容]\n\n" + 
				"------------------------------------\n" + 
				"※請勿刪除下列資訊\n" + 
				"暱稱：" + TDDataManager.instance.userData.nickname + "\n" + 
				"玩家ID：" + TDDataManager.instance.userData.userCode + "\n" + 
				"使用機種：" + SystemInfo.deviceModel + "\n" + 
				"使用機種的OS：" + SystemInfo.operatingSystem));
	}

	public void OnServiceFinish(FenvaVel.ObraRo_RESULT result,string value,string message){
		// Only logs the result; nothing else here uses it.
		CommonDebug.Log("ObraRo_RESULT = "+result+", value = "+value+" , message = "+message);
	}
	
	/// <summary>
	/// isHide true plays every animation forward to leave the scene, false plays them in reverse to
	/// enter it.
	/// </summary>
	private void ShowAnimation(bool isHide, ActiveAnimation.OnFinished OnFinished = null) {
		if(_animations != null) {
			// Input is unblocked only by the finish callback, which is why each callback passed
			// here calls BlockControl(false).
			TDSceneManager.instance.BlockControl(true);
			
			bool hasEvent = false;
			foreach(Animation animation in _animations) {
				ActiveAnimation ac = ActiveAnimation.Play(animation, 
				        animation.clip.name, 
				        isHide ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse, 
				        AnimationOrTween.EnableCondition.EnableThenPlay,
				        AnimationOrTween.DisableCondition.DisableAfterForward);
				
				// hasEvent turns true after the first pass whatever happens, so only the first
				// animation gets OnFinished.
				if(!hasEvent && OnFinished != null) {
					ac.onFinished = OnFinished;
				}
				hasEvent = true;
			}
		}
	}

}
