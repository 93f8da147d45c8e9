/*
 * Holds one help row's texts and category and forwards a tap to its owner as an OnTapItem message
 * carrying this item.
 */
using UnityEngine;

public class S127_HelpListItem : MonoBehaviour 
{
	public S127_Help.HelpCategory category;
	public GameObject	Owner;

	public UILabel		_ui_name;
	public UILabel		_ui_description;
	
	//Accessors
	private string _name;
	/// <summary>
	/// Hides the inherited Object.name, so assigning it through this type sets the label, not the
	/// GameObject name.
	/// </summary>
	public string name {
		get { return _name; }
		set {
			_name = value;
			if(_ui_name != null) _ui_name.text = value;
		}
	}

	private string _description;
	public string description {
		get { return _description; }
		set { 
			_description = value;
			if(_ui_description != null) _ui_description.text = value;
		}
	}

	public void OnTapItem()
	{
		if(Owner != null)
			Owner.SendMessage("OnTapItem", this);
	}
}
