/*
 * Picks and initializes the guidance script for the player's current tutorial step. It also
 * exposes the quest root, the three phase components, and the navigation message, arrow and
 * character set in the inspector, each through a read-only property.
 */
using UnityEngine;

public class Tutorial_QuestBattle_TutorialController : MonoBehaviour {
	
	[SerializeField] 
	UIRoot_S4030_Tutorial_QuestBattle _root;
	public UIRoot_S4030_Tutorial_QuestBattle root {
		get { return _root; }
	}
	
	[SerializeField]
	Tutorial_QuestBattle_P001_LoadAsset _questPhase001;
	public Tutorial_QuestBattle_P001_LoadAsset questPhase001 {
		get {
			return _questPhase001;
		}
	}

	[SerializeField]
	Tutorial_QuestBattle_P002_PreStart _questPhase002;
	public Tutorial_QuestBattle_P002_PreStart questPhase002 {
		get {
			return _questPhase002;
		}
	}
	
	[SerializeField]
	Tutorial_QuestBattle_P003_Playing _questPhase003;
	public Tutorial_QuestBattle_P003_Playing questPhase003 {
		get {
			return _questPhase003;
		}
	}
	
	[SerializeField]
	NaviMessage _naviMessage;
	public NaviMessage naviMessage {
		get {
			return _naviMessage;
		}
	}
	[SerializeField]
	NaviArrow _naviArrow;
	public NaviArrow naviArrow {
		get {
			return _naviArrow;
		}
	}
	
	[SerializeField]
	NaviCharacter _naviCharacter;
	public NaviCharacter naviCharacter {
		get {
			return _naviCharacter;
		}
	}

	Tutorial_QuestBattle_Guidance _guidance;

	void Awake() {
		
		Debug.Log("Boot Guidance:" + TDDataManager.instance.userData.tutorialStep);
		// Only steps T02, T03, T04, T05 and T07 map to a guidance class. Any other step leaves
		// _guidance null, and no guidance is initialized.
		switch(TDDataManager.instance.userData.tutorialStep){

			case TDTutorialStep.T02_QuestBattle_01:	_guidance = new Tutorial_QuestBattle_Guidance_01();	break;
			case TDTutorialStep.T03_QuestBattle_02:	_guidance = new Tutorial_QuestBattle_Guidance_02();	break;
			case TDTutorialStep.T04_QuestBattle_03:	_guidance = new Tutorial_QuestBattle_Guidance_03();	break;
			
			case TDTutorialStep.T05_QuestBattle_04:	_guidance = new Tutorial_QuestBattle_Guidance_04();	break;
			case TDTutorialStep.T07_QuestBattle_05:	_guidance = new Tutorial_QuestBattle_Guidance_05();	break;
		}

		if(_guidance != null){
			// Initialize receives this controller, which gives the guidance the properties above.
			_guidance.Initialize(this);			
		}
	
	}

}
