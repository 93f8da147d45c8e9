/// @file S122_ItemSector.cs
/// @brief Implements ItemSector function.
///

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ProtocolService;
using static ProtocolService.GetItemList;

/// @brief ItemSector class.
///
public class S122_ItemSector : MonoBehaviour {

    public UITable table;

    public UILabel itemCountLabel;
    public UILabel notifyLabel;

    public TDUITableContainer container;

    public Animation filtersWindow;
    public UITable atktypeCheckboxsRoot;
    public GameObject atktypeCheckboxsPrefab;
    public UICheckbox fireCheckBox;
    public UICheckbox waterCheckBox;
    public UICheckbox windCheckBox;
    public UICheckbox normalCheckBox;
    public UICheckbox healerCheckBox;

    /// <summary>
    /// Invoked by OnReturn after the container is cleared; S122_ItemList assigns it in
    /// OnStartScene.
    /// </summary>
    [HideInInspector]
    public System.Action onReturn;

    /// <summary>
    /// _isListCreated turns true when the first UpdateList finishes, _isUpdating is true while
    /// UpdateList runs, and _isAnimating is true while a filter window slide plays; the filter and
    /// tap handlers check these before acting.
    /// </summary>
    private bool _isListCreated;
    private bool _isUpdating;
    private bool _isAnimating;

    /// <summary>
    /// Attack-type checkboxes created in Start, one per category; IsNotFiltered reads their
    /// isChecked state.
    /// </summary>
    private List<S104_UICheckbox> _atktypeCheckboxs = new List<S104_UICheckbox>();

	// Event Methods

    private void Awake()
    {

    }

    /// <summary>
    /// Waits one frame at a time until TDApplication.isInitialized, builds the attack-type
    /// checkboxes, then starts the first UpdateList, so filtering only runs after the checkboxes
    /// exist.
    /// </summary>
    private IEnumerator Start()
    {
        while (!TDApplication.isInitialized)
        {
            yield return 0;
        }

        AtkTypeCategory[] atkTypes = TDCardUtility.GetAtkTypeCategorys();
        foreach (AtkTypeCategory type in atkTypes)
        {
            GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(atktypeCheckboxsPrefab, atktypeCheckboxsRoot.gameObject.transform);
            S104_UICheckbox checkbox = obj.GetComponent<S104_UICheckbox>();
            checkbox.atkTypeCategory = type;
            checkbox.eventReceiver = gameObject;
            // For category value 3 the name is "Type_0003_Checkbox", since D4 pads to four digits.
            obj.name = "Type_" + string.Format("{0:D4}", ((int)type)) + "_Checkbox";
            _atktypeCheckboxs.Add(checkbox);
            // New checkboxes take the root's current active state.
            checkbox.gameObject.SetActiveRecursively(atktypeCheckboxsRoot.gameObject.active);
        }
        // Asks the table to lay out the new children.
        atktypeCheckboxsRoot.repositionNow = true;

        StartCoroutine(UpdateList());
    }

    /// <summary>
    /// Rebuilds the list from the user's items: the count label sums itemCnt over every item,
    /// filtered or not, while only items that pass IsNotFiltered go to the container once
    /// container.init is set.
    /// </summary>
    private IEnumerator UpdateList()
    {
        _isUpdating = true;
        while (!TDApplication.isInitialized)
        {
            yield return 0;
        }

        TDUserData userData = TDDataManager.instance.userData;
        List<TDItemData> itemData = userData.itemData;
        int numSkills = 0;
        foreach (TDItemData item in itemData)
        {
            // For example, counts 2 and 3 give "5個"; the notify label is visible only when the
            // total is 0.
            numSkills += item.itemCnt;
        }
        itemCountLabel.text = string.Format("{0}個", numSkills);
        notifyLabel.gameObject.SetActiveRecursively(numSkills == 0);

        List<TDItemData> items = new List<TDItemData>();
        foreach (TDItemData item in itemData)
        {
            if (IsNotFiltered(item))
            {
                items.Add(item);
            }
        }

        while(!container.init)
        {
            yield return 0;
        }
        container.SetContents(items.ToArray());
        container.gameObject.SetActiveRecursively(true);

        // Both flags change only after SetContents, so OnChangeFilterOrSort is ignored while a
        // rebuild is still waiting.
        _isListCreated = true;
        _isUpdating = false;
    }

    /// <summary>
    /// An item passes only if a checked attack-type checkbox matches its skill and a checked
    /// attribute checkbox matches as well; with every box in either group unchecked nothing passes,
    /// and null fails.
    /// </summary>
    public bool IsNotFiltered(TDItemData data)
    {
        if (data != null)
        {
            bool _atkTypeFlag = false;

            foreach(S104_UICheckbox checkbox in _atktypeCheckboxs)
            {
                if (checkbox.isChecked)
                {
                    _atkTypeFlag |= IsType(data, checkbox.atkTypeCategory);
                }
            }

            bool _attrributeTypeFlag = false;

            if (fireCheckBox.isChecked)
            {
                _attrributeTypeFlag |= IsAttribute(data, Attribute.Fire);
            }
            if (waterCheckBox.isChecked)
            {
                _attrributeTypeFlag |= IsAttribute(data, Attribute.Water);
            }
            if (windCheckBox.isChecked)
            {
                _attrributeTypeFlag |= IsAttribute(data, Attribute.Wind);
            }
            if (normalCheckBox.isChecked)
            {
                _attrributeTypeFlag |= IsAttribute(data, Attribute.Normal);
            }
            if (healerCheckBox.isChecked)
            {
                _attrributeTypeFlag |= IsAttribute(data, Attribute.Heal);
            }
            return _atkTypeFlag && _attrributeTypeFlag;
        }
        return false;
    }

    /// <summary>
    /// Ignored until the first list exists, while a rebuild runs or while the filter window
    /// animates; otherwise clears any existing rows and rebuilds.
    /// </summary>
    public void OnChangeFilterOrSort()
    {
        if (_isListCreated && !_isUpdating && !_isAnimating)
        {
            if (container.table.children.Count > 0)
            {
                container.Clear();
            }
            StartCoroutine(UpdateList());
        }
    }

    /// <summary>
    /// Resolves the skill through itemMap.value; items without an itemMap or without a matching
    /// SkillMap count as no match.
    /// </summary>
    public bool IsType(TDItemData data, AtkTypeCategory type)
    {
        if(data.itemMap != null)
        {
            int itemSubId = data.itemMap.value;
            SkillMap skill = SkillMap.GetSkill(itemSubId);

            if(skill != null)
            {
                // The skill's raw atkType is mapped to its category before comparing.
                return (TDCardUtility.GetAtkTypeCategory((AtkType)skill.atkType) == type);
            }
        }
        return false;
    }

    public bool IsAttribute(TDItemData data, Attribute attribute)
    {
        if (data.itemMap != null)
        {
            int itemSubId = data.itemMap.value;
            SkillMap skill = SkillMap.GetSkill(itemSubId);
            if (skill != null)
            {
                // Compares the skill's stored int attribute with the enum's int value.
                return skill.attribute == (int)attribute;
            }
        }
        return false;
    }

    public int SortBySelect(Transform form1, Transform form2)
    {
        return 0;
    }

    /// <summary>
    /// Clears rows only if the list was built, then hands control to onReturn if one is set.
    /// </summary>
    public void OnReturn()
    {
        if (_isListCreated)
        {
            container.Clear();
        }
        if(onReturn != null)
        {
            onReturn();
        }
    }

    public void OnTapShowFilters()
    {
        if (_isListCreated && !_isAnimating)
        {
            _isAnimating = true;
            // Showing plays the slide clip in reverse and closing plays it forward; OnEndAnimation
            // clears _isAnimating when either finishes.
            ActiveAnimation ani = ActiveAnimation.Play(filtersWindow, "S104_Filter_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
            ani.onFinished = OnEndAnimation;
        }
    }

    public void OnTapCloseFilters()
    {
        // Unlike showing, closing does not require the list to exist.
        if (!_isAnimating)
        {
            _isAnimating = true;
            ActiveAnimation ani = ActiveAnimation.Play(filtersWindow, "S104_Filter_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
            ani.onFinished = OnEndAnimation;
        }
    }

    private void OnEndAnimation(ActiveAnimation anim)
    {
        _isAnimating = false;
    }
}
