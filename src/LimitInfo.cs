/// <summary>
/// One limit condition of a quest (AreaMap.limitInfo, StartEndlessQuest.Response.limitInfo). type is
/// a LimitType; rates in value are in hundredths of a percent (5000 is 50%).
/// </summary>
public class LimitInfo {
	public int type;
	public int value;
}
