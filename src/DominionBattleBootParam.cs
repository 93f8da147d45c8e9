/// <summary>
/// Holds the battle id and, for each side, the user id, deck id, affiliation, nickname, grade, deck
/// cards and formation arrays; ToString summarises the enemy ids and the ally card ids.
/// </summary>
public class DominionBattleBootParam
{
	public int battleId;

	// 味方
	public long allyUserId;
	public int allyDeckId;
	public TDAffiliationCode allyAffliation;
	public string allyNickname;
	public int allyGrade;

	// 敵
	public long enemyUserId;
	public int enemyDeckId;
	public TDAffiliationCode enemyAffliation;
	public string enemyNickname;
	public int enemyGrade;

	public TDCardData[] allyDeck;
	public TDCardData[] enemyDeck;
	public int[][] allyFormation;
	public int[][] enemyFormation;

	public override string ToString()
	{
		string allyString = string.Empty;
		// A null allyDeck makes this foreach throw; an empty deck leaves the list blank, and each
		// id is followed by a comma, so "3,7," is the result for two cards.
		foreach (var item in this.allyDeck)
		{
			allyString += string.Format("{0},", item.cardId);
		}
		return string.Format("enemyUserId:{0}/ enemyDeckId:{1}\n/playerDeck:{2}", this.enemyUserId, this.enemyDeckId, allyString);
	}
}
