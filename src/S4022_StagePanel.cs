/*
 * Drives one stage entry in the tutorial stage list. Setting info looks the stage up in StageMap
 * and fills the number, name and clear-count labels, choosing between the count and the clear icon
 * and graying the background for disabled stages. Start blanks the labels and seeds the count from
 * the current tutorial step. A tap forwards the stage info to whatever root object the list
 * assigned.
 */
using UnityEngine;

/// <summary>
/// S4022_StagePanel
/// </summary>
public class S4022_StagePanel : MonoBehaviour
{
	[SerializeField]private UISprite		_background;
	[SerializeField]private UILabel			_stageNumber;
	[SerializeField]private UILabel			_stageName;
	[SerializeField]private UILabel			_clearCount;
	[SerializeField]private UISprite		_connectDown;
	[SerializeField]private UISprite		_clearIcon;
	[SerializeField]private UISprite		_isNewObject;
	[SerializeField]private bool			_isTail;

	private bool							_isNew		= false;
	private ProtocolStruct.StageInfo		_info;

	#region 公開用プロパティ
	/// <summary>
	/// The down-connector sprite shows only when this panel is not the last one; the list sets this
	/// to true on its final panel.
	/// </summary>
	public bool isTail
	{
		get{ return _isTail; }
		set
		{
			_isTail = value;
			_connectDown.enabled = value == false;
		}
	}

	public bool isNew
	{
		get{ return _isNew; }
		set
		{
			_isNew = value;
			if(_isNewObject != null)
			{
				_isNewObject.gameObject.SetActiveRecursively(isNew);
			}
		}
	}

	public UIRoot root
	{
		get;
		set;
	}

	/// <summary>
	/// enabled value 2 swaps the count for the clear icon and hides the new marker, and value 3
	/// grays the background. If GetStage returns null, only the name gets the failure text and the
	/// color is still applied.
	/// </summary>
	public ProtocolStruct.StageInfo info
	{
		get{ return _info; }
		set
		{
			_info = value;
			StageMap stage = StageMap.GetStage(info.stageId);
			if (stage == null)
			{
				_stageName.text = "關卡名稱取得失敗";
			}
			else
			{
				_stageNumber.text = "關卡" + stage.stageId;
				_stageName.text = stage.stageName;
				_clearCount.text = info.numComp + "/" + stage.areaNum;

				if (info.enabled == 2)
				{
					_clearCount.enabled = false;
					_clearIcon.enabled = true;
					_isNewObject.gameObject.SetActiveRecursively(false);
				}
				else
				{
					_clearCount.enabled = true;
					_clearIcon.enabled = false;
				}
			}
			_background.color = (info.enabled != 3) ? Color.white : Color.gray;
		}
	}
	#endregion
	#region Unity Event
	private void Awake()
	{
		root = null;
	}

	private void Start()
	{
		_stageName.text = string.Empty;
		_stageNumber.text = string.Empty;

		int comp = 0;

		isNew = false;
		// Steps not listed leave comp at 0; at T04_QuestBattle_03 the label reads "2". Both the
		// count and the clear icon start hidden here.
		switch(TDDataManager.instance.userData.tutorialStep)
		{
		case TDTutorialStep.T02_QuestBattle_01:
			isNew = true;
			break;
		case TDTutorialStep.T03_QuestBattle_02:
			comp = 1;
			break;
		case TDTutorialStep.T04_QuestBattle_03:
			comp = 2;
			break;
		case TDTutorialStep.T05_QuestBattle_04:
			comp = 3;
			break;
		case TDTutorialStep.T07_QuestBattle_05:
			comp = 4;
			break;
		}
		_clearCount.text = comp.ToString();
			
		_clearCount.enabled = false;
		_clearIcon.enabled = false;
	}

	private void Update()
	{
	}
	#endregion
	#region Button Event
	/// <summary>
	/// Awake clears root, so taps do nothing until the creating list assigns it.
	/// </summary>
	public void OnTapItem()
	{
		if (root != null)
		{
			root.SendMessage("OnTapItem", info);
		}
	}
	#endregion
}
