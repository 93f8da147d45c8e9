/*
 * Lists the player's possessed items in a TDUITableContainer and filters them by attack-type and
 * attribute checkboxes. Start waits for the application and an S105_ItemSelectorSettings object,
 * then creates one checkbox per attack-type category. UpdateList gathers the items that both the
 * settings object and IsNotFiltered accept and hands them to the container. The flags
 * _isListCreated, _isUpdating and _isAnimating make OnChangeFilterOrSort refuse a rebuild before a
 * list exists, while one is running, or while the filter panel slides.
 */
using System.Collections;
using System.Collections.Generic;
using TDUIComponent;
using UnityEngine;

public class S105_ItemSelector : MonoBehaviour
{
	public GameObject prefab;
	

	public UITable table;
	public UILabel notifyLabel;

	public TDUITableContainer container;

	public UnityEngine.Animation filtersWindow;
	public UITable atktypeCheckboxsRoot;
	public GameObject atktypeCheckboxsPrefab;
	public UICheckbox fireCheckBox;
	public UICheckbox waterCheckBox;
	public UICheckbox windCheckBox;
	public UICheckbox normalCheckBox;
	public UICheckbox healerCheckBox;

	bool _isListCreated = false;
	bool _isUpdating = false;
	/// <summary>
	/// Set when a filter panel slide starts and cleared in OnEndAnimation.
	/// </summary>
	private bool _isAnimating = false;
	public UIButton filterButton;
	
	private List<S104_UICheckbox> _atktypeCheckboxs = new List<S104_UICheckbox>();

	private S105_ItemSelectorSettings _settings;
	void Awake()
	{
		
	}
	
	IEnumerator Start() 
	{
		container.gameObject.SetActiveRecursively(false);

		while(!TDApplication.isInitialized)
		{
			yield return 0;
		}

		_settings = FindObjectOfType(typeof(S105_ItemSelectorSettings)) as S105_ItemSelectorSettings;
		// Polls once per frame until the settings object exists in the scene.
		while(_settings == null)
		{
			_settings = FindObjectOfType(typeof(S105_ItemSelectorSettings)) as S105_ItemSelectorSettings;
			yield return 0;
		}


		AtkTypeCategory[] atkTypes = TDCardUtility.GetAtkTypeCategorys();
		foreach(AtkTypeCategory type in atkTypes)
		{
			GameObject checkboxObj = TDGameObjectUtility.CreateObjectFromPrefab(atktypeCheckboxsPrefab,atktypeCheckboxsRoot.gameObject.transform);
			S104_UICheckbox checkbox = checkboxObj.GetComponent<S104_UICheckbox>();
			checkbox.atkTypeCategory = type;
			checkbox.eventReceiver = this.gameObject;
			// D4 pads the enum value to four digits, so category 3 becomes "Type_0003_Checkbox".
			checkboxObj.name = "Type_" + string.Format("{0:D4}",(int)type) + "_Checkbox";
			_atktypeCheckboxs.Add(checkbox);
			// New checkboxes follow the active state of their root, so a hidden panel does not
			// show stray boxes.
			checkbox.gameObject.SetActiveRecursively(atktypeCheckboxsRoot.gameObject.active); 
		}
		atktypeCheckboxsRoot.repositionNow = true;
	}
	
	IEnumerator UpdateList()
	{
		CommonDebug.Log("*********************** スキルアイテム取得");
		// Set first so that OnChangeFilterOrSort ignores further requests until this run ends.
		_isUpdating = true;
		container.gameObject.SetActiveRecursively(false);
		while(!TDApplication.isInitialized)
		{
			yield return 0;
		}
		
		_settings = FindObjectOfType(typeof(S105_ItemSelectorSettings)) as S105_ItemSelectorSettings;
		while(_settings == null)
		{
			_settings = FindObjectOfType(typeof(S105_ItemSelectorSettings)) as S105_ItemSelectorSettings;
			yield return 0;
		}
		
		var userData = TDDataManager.instance.userData;
		List<TDItemData> itemData = userData.itemData;

		CommonDebug.Log(string.Format("******** 所持アイテム数:{0}",itemData.Count));
		
		// Sums item counts across entries. If every entry holds zero, the notice shows and the
		// filter button is disabled.
		int numSkills = 0;
		foreach(TDItemData data in itemData)  {
			numSkills += data.itemCnt;	
		}
		notifyLabel.gameObject.SetActiveRecursively(numSkills==0);
		filterButton.isEnabled = numSkills>0;
	
		List<TDItemData> items = new List<TDItemData>();

		foreach(TDItemData data in itemData)  {
			
			if(_settings.IsShowItem(itemData, data) && IsNotFiltered(data)) {
				items.Add(data);
			}
			// Yields one frame per item, so a list of N entries takes at least N frames to gather.
			yield return 0;
		}
		while(!container.init)
		{
			yield return 0;
		}
		container.SetContents(items.ToArray());
		container.gameObject.SetActiveRecursively(true);

		_isListCreated = true;
		_isUpdating = false;
	}

	public bool IsNotFiltered(TDItemData data)
	{
		// A type matches when no type checkboxes exist or when any checked one matches. The
		// attribute must match at least one checked box, so with every attribute box unchecked
		// each item is rejected. For example, with only Fire checked, a Water item gives false.
		if(data != null)
		{
			bool includeType = true;
			if(_atktypeCheckboxs.Count > 0)
			{
				includeType = false;
				foreach(S104_UICheckbox typeCheckbox in _atktypeCheckboxs)
				{
					if(typeCheckbox.isChecked)
					{
						includeType |= IsType(data,typeCheckbox.atkTypeCategory);
					}
				}
			}

			bool includeAttribute = false;
			if(fireCheckBox.isChecked)
				includeAttribute |= IsAttribute(data,Attribute.Fire);

			if(waterCheckBox.isChecked)
				includeAttribute |= IsAttribute(data,Attribute.Water);

			if(windCheckBox.isChecked)
				includeAttribute |= IsAttribute(data,Attribute.Wind);

			if(normalCheckBox.isChecked)
				includeAttribute |= IsAttribute(data,Attribute.Normal);

			if(healerCheckBox.isChecked)
				includeAttribute |= IsAttribute(data,Attribute.Heal);

			return (includeType && includeAttribute);
		}
		return false;
	}
	
	public void OnChangeFilterOrSort()
	{
		if(_isListCreated && !_isUpdating && !_isAnimating) {
			
			if(container.table.children.Count > 0) {
				container.Clear();
			}
			
			StartCoroutine(UpdateList());
		}	
	}
	


	public bool IsType(TDItemData data,AtkTypeCategory type)
	{
		if(data.itemMap != null)
		{
			// The item's map value is used as a skill id. An item with no map or an unknown skill
			// matches no type.
			int skillId = data.itemMap.value;
			SkillMap map = SkillMap.GetSkill(skillId);
			if(map != null)
			{
				return TDCardUtility.GetAtkTypeCategory((AtkType)map.atkType) == type;
			}
		}
		return false;
	}
	public bool IsAttribute(TDItemData data,Attribute attribute)
	{
		if(data.itemMap != null)
		{
			int skillId = data.itemMap.value;
			SkillMap map = SkillMap.GetSkill(skillId);
			if(map != null)
			{
				return map.attribute == (int)attribute;
			}
		}
		return false;
	}

	/// <summary>
	/// アイテムの並び方
	/// </summary>
	public int SortBySelect(Transform form1, Transform form2) 
	{
		return 0;
	}

	/// <summary>
	/// スキルを選択したとき
	/// </summary>
	public void OnSelect(TDItemData data)
	{
		// Only an item the settings object accepts is forwarded, and the selector is hidden first.
		if(_settings != null && _settings.IsCanSelectItem(data))
		{
			_settings.HideItemSelector();
			_settings.OnSelectItem(data);
		}
	}
	
	public void OnSkillItemTap(TDItemData data)
	{
		var parameters = new Dictionary<string, object> {
			{ "Item",TDDataManager.instance.userData.itemData.Find(o => o.itemId== data.itemId)},
			{ "ReturnSceneId", TDSceneId.S105_PossessedItems}
		};
		
		TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card_Skill,parameters);
	}

	/// <summary>
	/// 終了ボタンの処理
	/// </summary>
	public void OnReturn()
	{
		if(_isListCreated)
		{
			// The filter panel is switched off directly, without its slide.
			filtersWindow.gameObject.SetActiveRecursively(false);
			container.Clear();
			if(_settings != null)
			{
				_settings.HideItemSelector();
			}
		}
	}

	public void OnTapShowFilters()
	{
		if(_isListCreated && !_isAnimating)
		{
			filtersWindow.gameObject.SetActiveRecursively(true);
			_isAnimating = true;
			// Opening plays the slide in reverse. Closing plays it forward, and
			// DisableAfterForward then turns the panel off.
			var anim = ActiveAnimation.Play(filtersWindow,"S104_Filter_Slide",AnimationOrTween.Direction.Reverse,AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	
	public void OnTapCloseFilters()
	{
		if(!_isAnimating)
		{
			_isAnimating = true;
			var anim = ActiveAnimation.Play(filtersWindow,"S104_Filter_Slide",AnimationOrTween.Direction.Forward,AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);
			anim.onFinished = OnEndAnimation;
		}
	}
	
	void OnEndAnimation(ActiveAnimation anim)
	{
		_isAnimating = false;
	}
}
