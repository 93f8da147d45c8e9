/*
 * Extends UICheckbox with an attack-type category whose setter also writes that category's display
 * text into label, so label must be assigned before the setter is used.
 */
using UnityEngine;

public class S104_UICheckbox : UICheckbox
{
		[SerializeField]
		public UILabel						label;
		[SerializeField]
		private AtkTypeCategory			_atkTypeCategory;

		#region プロパティ

		//=========================================================
		// 属性カテゴリーアクセサ

		public AtkTypeCategory atkTypeCategory
		{
				set
				{
						_atkTypeCategory = value;
						label.text = TDCardUtility.GetAtkTypeCategoryString(_atkTypeCategory);
				}
				get { return _atkTypeCategory; }
		}
		#endregion
}
