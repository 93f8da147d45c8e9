/*
 * Button bound to one raid command. SetCommand shows the command's name and detail, and a tap
 * sends OnTapCommand with that command to the nearest Raid among the parents.
 */
using UnityEngine;

public class RaidCommandButton : MonoBehaviour 
{
	public UILabel commandName;
	public UILabel usedCost;
	public UISprite background;
	public UIButton button;
	public ProtocolStruct.RaidCommand command;

	public void SetCommand(ProtocolStruct.RaidCommand command)
	{
		this.command = command;
		commandName.text = command.name;
		usedCost.text = command.detail;
	}

	void OnTap()
	{
		Raid raid = NGUITools.FindInParents<Raid>(gameObject);
		// SendMessage calls the method by name on the Raid's game object.
		raid.SendMessage("OnTapCommand", command);
	}
}
