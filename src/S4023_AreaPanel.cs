/*
 * Drives one area entry in the tutorial quest list. Start marks only the area matching the current
 * tutorial step as selectable: area 1 for the first quest battle step, up to area 5 for the fifth.
 * It then fills up to four reward icons from the tutorial reward list. Areas that are not
 * selectable are grayed and marked cleared. Update keeps the new marker in sync every frame, and a
 * tap sends the area number to root only when the area is selectable.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// S4023_AreaPanel
/// </summary>
public class S4023_AreaPanel : MonoBehaviour
{
	[SerializeField]private RewardIcons		_reward1;
	[SerializeField]private RewardIcons		_reward2;
	[SerializeField]private RewardIcons		_reward3;
	[SerializeField]private RewardIcons		_reward4;
	[SerializeField]private UISprite		_background;
	[SerializeField]private UILabel			_areaCost;
	[SerializeField]private UILabel			_areaNumber;
	[SerializeField]private UISprite		_isNewObject;
	[SerializeField]private UISprite		_isClearObject;
	[SerializeField]private UISprite		_connectDown;
	[SerializeField]private bool			_isTail;
	
	/// <summary>
	/// Read every frame by Update; the new marker shows only when this is true and the area is also
	/// selectable.
	/// </summary>
	public bool								isNew		= false;
	/// <summary>
	/// Must be set before Start runs, because Start compares it with the tutorial step and fetches
	/// the rewards for it.
	/// </summary>
	public int								areaNumberValue;
	
	private bool							_selectable = false;
	
	#region 公開用プロパティ
	public bool isTail
	{
		get{ return _isTail; }
		set
		{
			_isTail = value;
			_connectDown.enabled = value == false;
		}
	}
	
	public UIRoot root
	{
		get;
		set;
	}

	public int stageId
	{
		get;
		set;
	}
	#endregion
	#region Unity Event
	private void Awake()
	{
		root = null;
	}
	
	private void Start()
	{
		_areaNumber.text = "召喚開始！";
		// Any step outside these cases leaves _selectable false, so every area is gray; at
		// T04_QuestBattle_03 only areaNumberValue 3 is selectable.
		switch(TDDataManager.instance.userData.tutorialStep)
		{
		case TDTutorialStep.T02_QuestBattle_01:
			_selectable = (areaNumberValue == 1);
			break;
		case TDTutorialStep.T03_QuestBattle_02:
			_selectable = (areaNumberValue == 2);
			break;
		case TDTutorialStep.T04_QuestBattle_03:
			_selectable = (areaNumberValue == 3);
			break;
		case TDTutorialStep.T05_QuestBattle_04:
			_selectable = (areaNumberValue == 4);
			break;
		case TDTutorialStep.T07_QuestBattle_05:
			_selectable = (areaNumberValue == 5);
			break;
		}
		
		// Icons are consumed from the front in this order, so the first non-VM reward always lands
		// in _reward1.
		List<RewardIcons>	list	= new List<RewardIcons>(){_reward1, _reward2, _reward3, _reward4};
		if(_selectable == true)
		{
			// A selectable area uses up one slot for each non-VM reward but gives it no data, so
			// those slots show the unknown icon; the icons left over are hidden.
			foreach(TDRewardData tutoReward in TDTutorialUtility.GetQuestReward(areaNumberValue))
			{
				if(tutoReward.type != RewardType.VM)
				{
					list[0].data = null;
					list.RemoveAt(0);
				}
			}
			foreach(RewardIcons tutoReward in list)
			{
				tutoReward.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			// Areas that are not selectable show their real rewards; VM-type rewards never get an
			// icon.
			foreach(TDRewardData tutoReward in TDTutorialUtility.GetQuestReward(areaNumberValue))
			{
				if(tutoReward.type != RewardType.VM)
				{
					list[0].gameObject.SetActiveRecursively(true);
					list[0].data = tutoReward;
					list.RemoveAt(0);
				}
			}
			foreach(RewardIcons tutoReward in list)
			{
				tutoReward.gameObject.SetActiveRecursively(false);
			}
		}

		// The cleared marker and gray background go together on every area that is not selectable.
		_isClearObject.gameObject.SetActiveRecursively(_selectable == false);
		_background.color = (_selectable == true) ? Color.white : Color.gray;
	}
	
	private void Update()
	{
		if(_isNewObject != null)
		{
			_isNewObject.gameObject.SetActiveRecursively(isNew && _selectable);
		}
	}
	#endregion
	#region Button Event
	public void OnTapItem()
	{
		if(_selectable && root != null)
		{
			root.SendMessage("OnTapItem", areaNumberValue);
		}
	}
	#endregion
}
