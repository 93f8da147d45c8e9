/*
 * A FAQ list entry. Its name and description store their text and mirror it into labels when the
 * labels are set, and a tap shows or hides the description and asks the owning table to lay out
 * again.
 */
using UnityEngine;

public class S127_FAQListItem : MonoBehaviour 
{
	public S127_Help.HelpCategory category;
	private string _name;
	private string _description;
	public UITable Owner;
	public UILabel _ui_name;
	public UILabel _ui_description;
	
	/// <summary>
	/// This property hides the inherited Object name, so setting it changes only the label and not
	/// the GameObject's name.
	/// </summary>
	public string name{
		get{
			return this._name;
		}
		set{
			this._name = value;
			if(this._ui_name !=null)
			{
				this._ui_name.text = value;
			}
		}
	}
	
	public string description{
		get{
			return this._description;
		}
		set{
			this._description = value;
			if(this._ui_description != null)
			{
				this._ui_description.text = value;
			}
		}
	}
	
	public void OnTapItem()
	{
		if(Owner !=null)
		{
			// Toggles the description and sets repositionNow so the table can account for the
			// changed row height.
			this._ui_description.gameObject.SetActiveRecursively(!this._ui_description.gameObject.active); 
			Owner.repositionNow = true;
		}
	}
}
