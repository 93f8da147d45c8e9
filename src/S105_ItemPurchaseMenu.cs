/*
 * Lists purchasable skill items and lets the player narrow them with attack-type and attribute
 * checkboxes. Start waits for the app, then builds one checkbox per attack-type category, each
 * wired back to OnChangeFilter. Each enable hides the return button and navigator, marks the
 * filters uninitialized and reloads the full list. The first time the filter panel opens, every
 * box is checked; after that, checkbox changes reload the list through IsShow. Selecting a row
 * sets up the purchase dialog and slides it in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S105_ItemPurchaseMenu : MonoBehaviour
{
		public TDUITableContainer container;
		public S105_PurchaseDialog dialog;
		public Animation filterDialogAnimation;
		public UITable atktypeCheckboxsRoot;

		public GameObject atktypeCheckboxsPrefab;
		public UICheckbox fireCheckBox;
		public UICheckbox waterCheckBox;
		public UICheckbox windCheckBox;
		public UICheckbox normalCheckBox;
		public UICheckbox healerCheckBox;

		[SerializeField]
		UIButton _returnButton;

		bool _isShowFilters = false;
		bool _isInitializedFilters = false;

		List<S104_UICheckbox> _atktypeCheckboxs = new List<S104_UICheckbox>();
		
		IEnumerator Start ()
		{
				while (!TDApplication.isInitialized) {
						yield return 0;
				}

				AtkTypeCategory[] atkTypes = TDCardUtility.GetAtkTypeCategorys ();

				foreach (AtkTypeCategory type in atkTypes) {
						GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab (atktypeCheckboxsPrefab, atktypeCheckboxsRoot.gameObject.transform);
						S104_UICheckbox checkbox = obj.GetComponent<S104_UICheckbox> ();
						checkbox.atkTypeCategory = type;
						checkbox.eventReceiver = gameObject;
						checkbox.functionName = "OnChangeFilter";
						// Names embed the category number, e.g. category 3 becomes
						// Type_0003_Checkbox.
						obj.name = "Type_" + string.Format ("{0:D4}", (int)type) + "_Checkbox";
						_atktypeCheckboxs.Add (checkbox);
			// New checkboxes match the root's current active state.
			checkbox.gameObject.SetActiveRecursively(atktypeCheckboxsRoot.gameObject.active);
				}
				atktypeCheckboxsRoot.repositionNow = true;
		}

		void OnEnable(){
			_returnButton.gameObject.SetActiveRecursively (false);
			if (NaviCharacter.main != null) {
				NaviCharacter.main.HideBalloon (true);
				NaviCharacter.main.StopVoice ();
				NaviCharacter.main.HideCharacter (NaviCharacter.Position.None, true);
			}
			
			// Resetting this makes the next load unfiltered and makes the next filter opening
			// check every box again.
			_isInitializedFilters = false;
			StartCoroutine (CoSetContens ());
		}

		IEnumerator CoMoveHeader ()
		{
			if (TDSceneManager.instance != null) {
				TDSceneManager.instance.MoveBaseHeader ();
				while (TDSceneManager.instance.isPlayingAnimation) {
					yield return 0;
				}
				TDSceneManager.instance.HideFooter ();
				TDSceneManager.instance.HideHeader ();
			}
		}

		void OnSelect(object obj){

			S105_TableItemWidget widget = obj as S105_TableItemWidget;
			if ( widget!= null) {

				// The dialog is set to item purchase for the chosen row's item before its slide-in
				// plays.
				dialog.type = PurchaseType.ITEM;
				dialog.item = widget.itemMap;

				TDActiveAnimation.Play(dialog.GetComponent<Animation>(),"S104_Card_Slide",AnimationOrTween.Direction.Reverse,AnimationOrTween.EnableCondition.EnableThenPlay,AnimationOrTween.DisableCondition.DisableAfterForward);

			}
		}
		
		IEnumerator CoSetContens ()
		{
				List<ItemMap> items = new List<ItemMap> (ItemMap._dictionary.Values);
				// Keeps skill items whose buyType is not -1; checkbox filtering applies only once
				// the filters have been initialized.
				ItemMap[] itemArray = items.FindAll (o => o.type == (int)TDItemType.Skill && o.buyType != -1 && (!_isInitializedFilters || IsShow (o))).ToArray ();
				// Waits for the table container to be ready before handing it the items.
				while (!container.init) {
						yield return 0;
				}
				container.SetContents (itemArray);
		}
		
		void OnChangeFilter ()
		{
				// Checkbox changes made before the panel is marked shown, including the first-time
				// checking in OnShowFilters, do not trigger a reload here.
				if (_isShowFilters) {
						StartCoroutine ("CoSetContens");
				}
		}
		
		void OnShowFilters ()
		{
				ActiveAnimation.Play (filterDialogAnimation, "S104_Filter_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
				if (!_isInitializedFilters) {
						_isInitializedFilters = true;

						foreach (S104_UICheckbox _atktype in _atktypeCheckboxs) {
								_atktype.isChecked = true;
						}

						fireCheckBox.isChecked = true;
						waterCheckBox.isChecked = true;
						windCheckBox.isChecked = true;
						normalCheckBox.isChecked = true;
						healerCheckBox.isChecked = true;
				}
				_isShowFilters = true;
		}
		
		void OnHideFilters ()
		{
				_isShowFilters = false;
				ActiveAnimation.Play (filterDialogAnimation, "S104_Filter_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		}
		
		private bool IsShow (ItemMap data)
		{
				// The item's value is used as a skill id; an unknown skill leaves both flags false
				// and hides the item.
				SkillMap skill = SkillMap.GetSkill (data.value);
				bool isAtkType = false;
				bool isAttribute = false;
				
				if (skill != null) {

						foreach (S104_UICheckbox _atktype in _atktypeCheckboxs) {
								if(_atktype.isChecked){
										isAtkType |= TDCardUtility.GetAtkTypeCategory ((AtkType)skill.atkType) == _atktype.atkTypeCategory;
								}
						}

						// Attribute codes tested: fire 1, water 2, wind 3, normal 0, healer 9.
						if (fireCheckBox.isChecked) {
								isAttribute |= skill.attribute == 1;
						}
						if (waterCheckBox.isChecked) {
								isAttribute |= skill.attribute == 2;
						}
						if (windCheckBox.isChecked) {
								isAttribute |= skill.attribute == 3;
						}
						if (normalCheckBox.isChecked) {
								isAttribute |= skill.attribute == 0;
						}
						if (healerCheckBox.isChecked) {
								isAttribute |= skill.attribute == 9;
						}
				}
				
				// An item needs a match in both groups: a skill with attribute 2 whose category
				// box is unchecked stays hidden even with the water box checked.
				return (isAtkType && isAttribute);
		}
}
