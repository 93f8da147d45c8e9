/*
 * Builds and filters the list of skill-card items the user owns. Start waits for app
 * initialisation and an S104_ItemSelectorSettings in the scene, then creates one attack-type
 * checkbox per category. UpdateList totals the item counts, keeps the items the settings allow and
 * IsNotFiltered passes, and hands them to the container. Filter changes go through
 * OnChangeFilterOrSort, which restarts UpdateList only after a list exists and while no update or
 * filter slide is running. Item taps come back through OnSelect, and the settings object shows and
 * hides the selector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// 行動画面にてスキルカードの入手個数確認／使用するためのUIを制御するクラスです。
/// </summary>
public class S104_ItemSelector : MonoBehaviour
{
    /// <summary>
    /// 一覧の1項目を表すprefab。
    /// </summary>
    public GameObject prefab;

    /// <summary>
    /// 表示するUITable。
    /// </summary>
    public UITable table;

    /// <summary>
    /// 表示した個数を表示するUILabel。
    /// </summary>
    public UILabel itemCountLabel;
    
	/// <summary>
	/// 警告を表示するUILabel。
	/// </summary>
	public UILabel notifyLabel;

    /// <summary>
    /// 表示するTableContainer。
    /// </summary>
    public TDUITableContainer container;

    /// <summary>
    /// 表示／非表示状態を変更するマスクコンテナ。
    /// </summary>
    public UnityEngine.Animation filtersWindow;


    /// <summary>
    /// Parent table for the generated attack-type checkboxes. Its own active state decides whether
    /// new checkboxes start active.
    /// </summary>
    public UITable atktypeCheckboxsRoot;

    public GameObject atktypeCheckboxsPrefab;

    public UICheckbox fireCheckBox;
    public UICheckbox waterCheckBox;
    public UICheckbox windCheckBox;
    public UICheckbox normalCheckBox;
    public UICheckbox healerCheckBox;

    /// <summary>
    /// リストの生成が完了しているか。
    /// </summary>
    bool _isListCreated;
    
    /// <summary>
    /// 一覧情報更新中か。
    /// </summary>
    bool _isUpdating;
    
    /// <summary>
    /// アニメーション実行中か。
    /// </summary>
    bool _isAnimating;

    /// <summary>
    /// 表示するドロワーボタン。
    /// </summary>
    public UIButton filterButton;

    /// <summary>
    /// 一覧の表示内容と選択時の挙動を決める設定。
    /// </summary>
    S104_ItemSelectorSettings _settings;
    
    /// <summary>
    /// Filled once in Start. While it is empty, IsNotFiltered lets every attack type pass.
    /// </summary>
    List<S104_UICheckbox> _atktypeCheckboxs = new List<S104_UICheckbox>();

    /// <summary>
    /// Awake処理。
    /// </summary>
    void Awake()
    {
    
    }

    /// <summary>
    /// Start処理を遅延させます。
    /// </summary>
    IEnumerator Start()
    {
        // The container stays hidden until UpdateList fills it.
        container.gameObject.SetActiveRecursively(false);
		
        // シーン初期化完了を待つ
        while(!TDApplication.isInitialized)
            yield return 0;

        _settings = FindObjectOfType(typeof(S104_ItemSelectorSettings)) as S104_ItemSelectorSettings;

        // Polls once per frame until a settings component exists in the scene.
        while(_settings == null) {
            _settings = FindObjectOfType(typeof(S104_ItemSelectorSettings)) as S104_ItemSelectorSettings;
            yield return 0;
        }

        AtkTypeCategory[] atkTypes = TDCardUtility.GetAtkTypeCategorys();
        foreach (AtkTypeCategory type in atkTypes) {
            GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(atktypeCheckboxsPrefab, atktypeCheckboxsRoot.gameObject.transform);
            S104_UICheckbox checkbox = obj.GetComponent<S104_UICheckbox>();
            checkbox.atkTypeCategory = (AtkTypeCategory)type;
            checkbox.eventReceiver = this.gameObject;
            // Pads the enum value to four digits, so value 3 gives Type_0003_Checkbox.
            obj.name = "Type_" + string.Format("{0:D4}",(int)type) + "_Checkbox";
            _atktypeCheckboxs.Add(checkbox);
            checkbox.gameObject.SetActiveRecursively(atktypeCheckboxsRoot.gameObject.active);
        }

        atktypeCheckboxsRoot.repositionNow = true;
    }

    /// <summary>
    /// アイテム一覧情報を更新します。
    /// </summary>
    IEnumerator UpdateList()
    {
        // Set first so OnChangeFilterOrSort cannot start a second run while this one yields.
        _isUpdating = true;
        container.gameObject.SetActiveRecursively(false);

        // シーン初期化完了を待つ
        while(!TDApplication.isInitialized)
            yield return 0;

        _settings = FindObjectOfType(typeof(S104_ItemSelectorSettings)) as S104_ItemSelectorSettings;

        while(_settings == null) {
            _settings = FindObjectOfType(typeof(S104_ItemSelectorSettings)) as S104_ItemSelectorSettings;
            yield return 0;
        }


        TDUserData userData = TDDataManager.instance.userData;
        List<TDItemData> itemData = userData.itemData;

        // The count label and the warning use the sum of itemCnt over all owned items, before
        // settings or filters. Items with counts 2 and 3 give 5. A total of zero shows the warning
        // and disables the filter button.
        int numSkills = 0;
        foreach (TDItemData data in itemData) {
            numSkills += data.itemCnt;
        }

        // アイテム個数表記を更新
        itemCountLabel.text = string.Format("{0}個", numSkills);
		
		// 警告テキスト表記を更新
		notifyLabel.gameObject.SetActiveRecursively(numSkills == 0);
        filterButton.isEnabled = numSkills > 0;

        List<TDItemData> items = new List<TDItemData>();

        // Yields once per item, so building the list is spread over frames.
        foreach (TDItemData data in itemData) {
            if (_settings.IsShowItem(itemData, data)) {
				if(IsNotFiltered(data))
					items.Add(data);
            }
            yield return 0;    
        }
		
		// コンテナの初期化待ち
		while(!container.init)
			yield return 0;

        // コンテナに情報をセット
        container.SetContents(items.ToArray());
        container.gameObject.SetActiveRecursively(true);

        _isListCreated = true;
        _isUpdating = false;
    }

	/// <summary>
	/// アイテムの現在のフィルター設定とマッチしているか判定します。
	/// </summary>
	public bool IsNotFiltered(TDItemData data)
	{
		// An item passes when it matches at least one checked attack-type box and at least one
		// checked attribute box. With no type boxes built, the type test passes. If every
		// attribute box is unchecked nothing passes, and the same holds when type boxes exist but
		// none is checked. Null data always fails.
		if (data != null) {
			bool isTypeFiltered = true;
			if(_atktypeCheckboxs.Count > 0)
			{
				isTypeFiltered = false;
                foreach (S104_UICheckbox checkbox in _atktypeCheckboxs)
                {
                    if (checkbox.isChecked)
                    {
                        isTypeFiltered |= IsType(data, checkbox.atkTypeCategory);
                    }
                }
			}

			bool isAttributeFiltered = false;

			if(fireCheckBox.isChecked)
                isAttributeFiltered |= IsAttribute(data, Attribute.Fire);
			if(waterCheckBox.isChecked)
				isAttributeFiltered |= IsAttribute(data, Attribute.Water);
			if(windCheckBox.isChecked)
				isAttributeFiltered |= IsAttribute(data, Attribute.Wind);
			if(normalCheckBox.isChecked)
				isAttributeFiltered |= IsAttribute(data, Attribute.Normal);
			if(healerCheckBox.isChecked)
				isAttributeFiltered |= IsAttribute(data, Attribute.Heal);

			return isTypeFiltered && isAttributeFiltered;
		} else {	// dataはnull
            return false;
        }    

	}
    
    /// <summary>
    /// UIデータに変更があった際の挙動
    /// </summary>
    public void OnChangeFilterOrSort()
    {
        // Clears the rows on show before restarting the list, and does nothing during an update or
        // the filter slide.
        if (_isListCreated && !_isUpdating && !_isAnimating) {
            // 表示中の項目を消去
            if (container.table.children.Count > 0)
                container.Clear();

            // 一覧更新を開始
            StartCoroutine(UpdateList());
        }
    }
    
    /// <summary>
    /// 指定データが指定タイプか判定する
    /// </summary>
    public bool IsType(TDItemData data, AtkTypeCategory type)
    {
        // Uses itemMap.value as a skill id. An item without itemMap, or whose id has no skill,
        // matches no type.
        if (data.itemMap != null) {
            int itemId = data.itemMap.value;
            SkillMap skillMap = SkillMap.GetSkill(itemId);
            if(skillMap != null){
              return TDCardUtility.GetAtkTypeCategory((AtkType)skillMap.atkType) == type;
            }
        }

        return false;
    }

    /// <summary>
    /// 指定データが指定属性か判定する
    /// </summary>
    public bool IsAttribute(TDItemData data, Attribute attribute)
    {
        // Compares the skill's integer attribute with the enum's integer value. The same
        // missing-map or missing-skill cases return false.
        if (data.itemMap != null) {
            int itemId = data.itemMap.value;
            SkillMap skillMap = SkillMap.GetSkill(itemId);
            if(skillMap != null){
              return skillMap.attribute == (int)attribute;
            }
        }

        return false;
    }

    /// <summary>
    /// 指定アイテムの前後関係を適正にさせます。
    /// </summary>
    public int SortBySelect(Transform form1, Transform form2)
    {
        // Treats every pair as equal.
        return 0;
    }
    
    /// <summary>
    /// アイテムをタップで選択した場合の挙動
    /// </summary>
    public void OnSelect(TDItemData data)
    {
        // The tap is ignored without settings or for an item that can't be selected. Otherwise the
        // selector is hidden before the selection is reported.
        if (_settings != null && _settings.IsCanSelectItem(data)) {
            _settings.HideItemSelector();
            _settings.OnSelectItem(data);
        }
    }

    /// <summary>
    /// 一覧から戻る時に呼ばれる挙動
    /// </summary>
    public void OnReturn()
    {
        // Does nothing before the first list exists. The filter window is hidden at once, without
        // the slide.
        if (_isListCreated) {
            filtersWindow.gameObject.SetActiveRecursively(false);

            // 表示中の項目を消去
            container.Clear();
            
            // 表示していた画面を非表示に
            if (_settings != null)
                _settings.HideItemSelector();
        }
    }
    
    /// <summary>
    /// TAPされた場合の挙動
    /// </summary>
    public void OnTapShowFilters()
    {
        // Opens by playing the slide clip in reverse. _isAnimating blocks another open or close,
        // and filter refreshes, until OnEndAnimation clears it.
        if (_isListCreated && !_isAnimating) {
            filtersWindow.gameObject.SetActiveRecursively(true);

            _isAnimating = true;
            ActiveAnimation anim = ActiveAnimation.Play(filtersWindow, "S104_Filter_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
            anim.onFinished = OnEndAnimation;
        }
    }

    /// <summary>
    /// フィルターを閉じる
    /// </summary>
    public void OnTapCloseFilters()
    {
        // Unlike opening, closing does not require a built list.
        if (!_isAnimating) {
            _isAnimating = true;
            ActiveAnimation anim = ActiveAnimation.Play(filtersWindow, "S104_Filter_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
            anim.onFinished = OnEndAnimation;
        }
    }

    /// <summary>
    /// アニメーション終了関数
    /// </summary>
    void OnEndAnimation(ActiveAnimation anim)
    {
        _isAnimating = false;
    }
}
