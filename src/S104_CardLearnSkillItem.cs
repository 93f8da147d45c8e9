/*
 * Handles the skill-item half of the skill-learning screen and shares its GameObject with
 * S104_CardLearnSkillCard. OnStartScene shows the total item count, sets the return scene, and can
 * preselect an item and return scene from boot parameters. Choosing an item stores it and its
 * skill map, which the card half reads to filter cards, and asks the card selector to rebuild when
 * the category may have changed. The item list hides skills whose category differs from the chosen
 * card's category. A confirmation dialog slides in and out with input blocked during each
 * animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S104_CardLearnSkillItem : S104_ItemSelectorSettings
{
    /// <summary>
    /// Read by the card half to filter cards; OnSelectItem and ClearSelect keep it in step with the
    /// chosen item.
    /// </summary>
    public SkillMap targetSkillMap;

    [SerializeField]
    private Vector3 _itemSize;
    [SerializeField]
    private UIButton _targetButton;
    [SerializeField]
    private UISprite _targetBackground;
    [SerializeField]
    private UILabel _itemCountLabel;
    [SerializeField]
    private UIButton _selectButton;
    [SerializeField]
    private S104_ItemSkillListContent _skillItem;
    [SerializeField]
    private Animation confirmDialog;
    [SerializeField]
    private S104_Button returnButton;
    [SerializeField]
    private UIButton _deselectButton;
    
    private TDItemData _targetItemData = null;
    private S104_CardLearnSkillCard _cardSelectorSettings = null;

    /// <summary>
    /// Looked up lazily on the same GameObject; while the lookup returns null it is retried on each
    /// access.
    /// </summary>
    public S104_CardLearnSkillCard cardSelectorSettings { get { if (_cardSelectorSettings == null) _cardSelectorSettings = this.gameObject.GetComponent<S104_CardLearnSkillCard>(); return _cardSelectorSettings; } }

    public TDItemData targetItemData { get { return _targetItemData; } }

    IEnumerator OnStartScene(TDSceneEvent ev)
    {
        TDUserData userData = TDDataManager.instance.userData;
        if (userData != null)
        {
            int numSkills = 0;
            // Sums itemCnt over all entries instead of counting entries. Example: items with 3 and
            // 2 give "5個".
            foreach(TDItemData item in userData.itemData)
            {
                numSkills += item.itemCnt;
            }
            _itemCountLabel.text = string.Format("{0}個", numSkills);
        }

        // Default return target, replaced below if the boot data names another scene.
        returnButton._sceneId = TDSceneId.S104_Card;

        Dictionary<string, object> bootParam = ev.data as Dictionary<string, object>;
        if (bootParam != null)
        {
            object param = null;

            if (bootParam.TryGetValue("Item", out param))
            {
                TDItemData itemData = param as TDItemData;
                if (itemData != null)
                {
                    this.OnSelectItem(itemData);
                }
            }

            // The value must be a boxed TDSceneId; it is unboxed as int and cast back.
            if (bootParam.TryGetValue("ReturnSceneId", out param) && (param is TDSceneId))
            {
                returnButton._sceneId = (TDSceneId)(int)param;
            }
        }

        yield return 0;
    }

    void OnRemoveScene()
    {
        ClearSelect();
    }

    void OnDeselectSkill()
    {
        ClearSelect();
    }

    void Update()
    {
        // The chosen skill's panel and the select button are shown alternately, with exactly one
        // active at a time.
        if (_targetItemData != null)
        {
            _skillItem.gameObject.SetActiveRecursively(true);
            _selectButton.gameObject.SetActiveRecursively(false);
        }
        else
        {
            _skillItem.gameObject.SetActiveRecursively(false);
            _selectButton.gameObject.SetActiveRecursively(true);
        }

        if (_deselectButton)
        {
            _deselectButton.gameObject.SetActiveRecursively(targetItemData != null);
        }
    }

    /// <summary>
    /// With no card chosen every item shows. With a card chosen, items without a skill map are
    /// hidden, and the rest show only when their skill's category equals the card's category.
    /// </summary>
    public override bool IsShowItem(List<TDItemData> source, TDItemData itemData)
	{
        if ((cardSelectorSettings != null) && (cardSelectorSettings.targetCardData != null))
        {
            AtkTypeCategory category1 = TDCardUtility.GetAtkTypeCategory((AtkType)cardSelectorSettings.targetCardData.atkType);
            SkillMap skill = itemData.getSkillMap();
            if (skill != null)
            {
                AtkTypeCategory category2 = TDCardUtility.GetAtkTypeCategory((AtkType)skill.atkType);
                return category1 == category2;
            }
            return false;
        }
		return true;
	}

    public override bool IsCanSelectItem(TDItemData itemData)
	{
		return true;
	}

    public override void OnSelectItem(TDItemData itemData)
	{
        // Choosing nothing is treated as a deselect.
        if (itemData == null)
        {
            ClearSelect();
            return;
        }

        // The card list is rebuilt only when the new skill's category differs from the old one,
        // since the category decides which cards show. If either item has no skill map the list is rebuilt.
        bool reset = true;
        if (_targetItemData != null)
        {
            SkillMap skillOld = _targetItemData.getSkillMap();
            SkillMap skillNew = itemData.getSkillMap();
            if (skillOld != null && skillNew != null)
            {
                AtkTypeCategory typeOld = TDCardUtility.GetAtkTypeCategory((AtkType)skillOld.atkType);
                AtkTypeCategory typeNew = TDCardUtility.GetAtkTypeCategory((AtkType)skillNew.atkType);
                if (typeOld == typeNew)
                {
                    reset = false;
                }
            }
        }
        if (reset)
        {
            CardSelector _cardSelector = cardSelectorSettings.cardSelector.GetComponent<CardSelector>();
            if (_cardSelector != null)
            {
                // Clearing isInitialized is how the rebuild of the card list is requested.
                _cardSelector.isInitialized = false;
            }
        }
        _targetItemData = itemData;
        // Updated before the card half next filters, so it sees the new skill.
        this.targetSkillMap = _targetItemData.getSkillMap();
        _skillItem.itemData = _targetItemData;
	}

    public override void ShowItemSelector()
    {
        base.ShowItemSelector();

        if (itemSelector != null)
        {
            // After the base show, the selector's UpdateList coroutine is started by name to fill
            // the list.
            itemSelector.StartCoroutine("UpdateList");
        }
    }

    public override void HideItemSelector()
    {
        // Empties the item list before the base hide runs.
        itemSelector.container.Clear();
        base.HideItemSelector();
    }
    
    protected override void OnEndHideSelector(ActiveAnimation anim)
    {
        // Puts the main window back at z 0 once the selector has hidden.
        Vector3 pos = this.itemMainWindow.transform.localPosition;
        pos.z = 0;
        this.itemMainWindow.transform.localPosition = pos;

        base.OnEndHideSelector(anim);
    }

    private bool IsCanLearnSkill()
    {
        if (_targetItemData == null)
        {
            return false;
        }

        return true;
    }

    public void ClearSelect()
    {
        // Resets the slot background to opaque, drops the item and skill map, and asks the card
        // list to rebuild because its category filter no longer applies. cardSelectorSettings and
        // its cardSelector must be present, since both are dereferenced.
        _targetBackground.alpha = 1.0f;
        _targetItemData = null;
        this.targetSkillMap = null;
        _skillItem.itemData = null;
        CardSelector _cardSelector = cardSelectorSettings.cardSelector.GetComponent<CardSelector>();
        if (_cardSelector != null)
        {
            _cardSelector.isInitialized = false;
        }
    }

    public void OnSelect()
    {
        ShowItemSelector();
    }

    public void OnTapTargetItem()
    {
        ShowItemSelector();
    }

    public void OnShowConfirmLearning()
    {
        // The main window's z is reset to 0 before the dialog appears.
        Vector3 pos = this.itemMainWindow.transform.localPosition;
        pos.z = 0;
        this.itemMainWindow.transform.localPosition = pos;

        ShowConfirmLearning();
    }

    public void OnHideConfirmLearning()
    {
        HideConfirmLearning();
    }

    public virtual void HideReseult()
    {
        ClearSelect();
    }

    public virtual void ShowConfirmLearning()
    {
        if (confirmDialog != null)
        {
            TDSceneManager.instance.BlockControl(true);

            // Showing plays the slide in reverse and hiding plays it forward; DisableAfterForward
            // disables the dialog once the hide finishes. Input is released in
            // OnEndConfirmLearningAnimation for both directions.
            ActiveAnimation anim = ActiveAnimation.Play(
                confirmDialog,
                "S104_Filter_Slide",
                AnimationOrTween.Direction.Reverse,
                AnimationOrTween.EnableCondition.EnableThenPlay,
                AnimationOrTween.DisableCondition.DisableAfterForward);

            anim.onFinished = OnEndConfirmLearningAnimation;
        }
    }

    public virtual void HideConfirmLearning()
    {
        if (confirmDialog != null)
        {
            TDSceneManager.instance.BlockControl(true);

            ActiveAnimation anim = ActiveAnimation.Play(
                confirmDialog,
                "S104_Filter_Slide",
                AnimationOrTween.Direction.Forward,
                AnimationOrTween.EnableCondition.EnableThenPlay,
                AnimationOrTween.DisableCondition.DisableAfterForward);

            anim.onFinished = OnEndConfirmLearningAnimation;
        }
    }

    private void OnEndConfirmLearningAnimation(ActiveAnimation anim)
    {
        TDSceneManager.instance.BlockControl(false);
    }
}
