/// <summary>
/// Carries the battle totals and ranked outcome to the result screen; isWin is true for Win and
/// WinPerfect only.
/// </summary>
public class DominionBattleResultBootParam
{
	public enum ResultCode
	{
		Win,			// 大勝
		WinPerfect,		// 完全勝利
		Lose,			// 大敗
		LosePerfect,	// 完全敗北
	}
	
	public int winCnt;
	public int loseCnt;
	public int getBpToday;
	public int getBpNow;
	public int totalBP;
	public int getVM;
	public ResultCode resultCode;
	
	public bool isWin	{ get { return(resultCode == ResultCode.WinPerfect || resultCode == ResultCode.Win); } }
}
