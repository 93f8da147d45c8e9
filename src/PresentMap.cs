/// <summary>
/// Present (reward) master values.
/// </summary>
public class PresentMap
{
	/// <summary>
	/// Values of a stage reward's category. QUEST_SPECIAL_REWARD (0) is the stage clear reward that
	/// the stage clear screen shows; 1 is the S rank reward (TDRewardType.ID_SERVANT).
	/// </summary>
	public enum PresentCategory
	{
		QUEST_SPECIAL_REWARD = 0,
	}
}
