/// <summary>
/// One end condition of a quest (AreaMap.endInfo, StartEndlessQuest.Response.endInfo). type is an
/// EndType, triggerType an EndTriggerType; value is the trigger's count and text the line shown to
/// the player.
/// </summary>
public class EndInfo {
	public int type;
	public int triggerType;
	public int value;
	public string text;
}
