/*
 * Shows a skill's attack-type base icon, its element icon and its grade stars, and redraws them
 * only when the skill id or the scale changes. The skillId and scale setters set _isDirty, and
 * Update clears it before redrawing. Update also runs in edit mode: it looks up the skill, turns
 * the sprites on or off and rescales the transform against a 156-unit base size.
 */
using UnityEngine;

/** 
 * スキルを表示するだけのアイコン
 * スキル詳細と同じ見た目
 * */

[ExecuteInEditMode()]
public class SkillDetailIcon : MonoBehaviour
{
	[SerializeField] UISprite _attackIcon;
	[SerializeField] UISprite _attributeIcon;
	/// <summary>
	/// Star i is shown when i is below the skill grade, so grade 3 lights stars 0 to 2. Update
	/// reads every element.
	/// </summary>
	[SerializeField] UISprite[] _gradeStarIcons = new UISprite[5];

	/// <summary>
	/// A size of 156 maps to localScale 1, so (78, 78) draws the icon at half size.
	/// </summary>
	[SerializeField] Vector2 _scale = new Vector2(156, 156);
	[SerializeField] bool _updateScaleOnlyOnEdit = true;

	/// <summary>
	/// Update sets this: true when the skill exists and its attack type has a category other than
	/// None, false otherwise.
	/// </summary>
	public bool hasIcon;
	
	public Vector2 scale {
		set {
			// Only a real change sets _isDirty, so assigning the same size again does not trigger
			// a redraw.
			if (_scale.x != value.x || _scale.y != value.y) {
				_scale = value;
				_isDirty = true;
			}
		}
		get {
			return _scale;
		}
	}
	
	/// <summary>
	/// Stays -1 until assigned; the first Update still redraws because _isDirty starts true.
	/// </summary>
	int _skillId = -1;
	public int skillId {
		set {
			if (_skillId != value) {
				_skillId = value;
				_isDirty = true;
			}
		}
		get {
			return _skillId;
		}
	}
	
	private bool _isDirty = true;
	
	void Update () {
		if (!_isDirty) {
			return;
		}
		_isDirty = false;
		
		SkillMap skill = SkillMap.GetSkill(_skillId);
		// A missing skill or a None category takes the else branch, which hides every sprite.
		if (skill != null && TDCardUtility.GetAtkTypeCategory((AtkType)skill.atkType) != AtkTypeCategory.None) {
			hasIcon = true;
			// atk
			S201_SkillData s201Skill = new S201_SkillData(skill, Side.Player);
			// The sprite name is "base_" followed by the lower-cased category name.
			string s = TDCardUtility.GetAtkTypeCategory(s201Skill.atkType).ToString().ToLower();
			_attackIcon.spriteName = "base_" + s;
			_attackIcon.enabled = true;
					
			// attribute
			switch (s201Skill.attribute) {
			case Attribute.Fire:
			case Attribute.Water:
			case Attribute.Wind:
				string s2 = s201Skill.attribute.ToString().ToLower();
				_attributeIcon.spriteName = "att_" + s2;
				_attributeIcon.enabled = true;
			break;
			
			default:
				_attributeIcon.enabled = false;
			break;
			}
					
			// grade
			int grade = skill.grade;
			for (int i=0; i<_gradeStarIcons.Length; i++) {
				UISprite star = _gradeStarIcons[i];
				star.enabled = (i < grade);
			}
		} else {
			hasIcon = false;
			_attackIcon.enabled = _attributeIcon.enabled = false;
			foreach (UISprite star in _gradeStarIcons) {
				star.enabled = false;
			}
		}
		// For example, _scale (234, 156) gives localScale (1.5, 1, 1).
		Vector3 scale2 = new Vector3(_scale.x / 156f, _scale.y / 156f, 1f);
		transform.localScale = scale2;
	}
}
