/*
 * When the scene starts, moves an ally or enemy status panel to height 400, fills it with
 * affiliation, grade and nickname from the battle boot data, then hides it.
 */
using UnityEngine;

public class DominionAffliationStatus : MonoBehaviour {
	public enum Type {
		None,
		Ally,
		Enemy,
	}
	
	[SerializeField] private Type _type;
	[SerializeField] private GameObject[] _lines;
	[SerializeField] private UILabel _label_Country;
	[SerializeField] private UILabel _label_Grade;
	[SerializeField] private UILabel _label_Nickname;
	
	public void OnStartScene(TDSceneEvent ev){
		var p = transform.localPosition;
		p.y = 400.0f;
		transform.localPosition = p;
		
		var param = ev.data as DominionBattleBootParam;
		// Without boot data the panel is neither filled nor hidden; the None type fills nothing
		// but is still hidden.
		if (param == null) return;
		switch(_type)
		{
		case Type.Ally:
			_label_Country.text = TDWording.GetAffiliationFull(param.allyAffliation);
			_label_Grade.text = TDWording.GetGrade(param.allyGrade);
			_label_Nickname.text = param.allyNickname;
			break;
		case Type.Enemy:
			_label_Country.text = TDWording.GetAffiliationFull(param.enemyAffliation);
			_label_Grade.text =  TDWording.GetGrade(param.enemyGrade);
			_label_Nickname.text = param.enemyNickname;
			break;
		}
		
		gameObject.SetActiveRecursively(false);
	}
}
