/*
 * Player record nested in the Dominion enemy and ranking rows and in RankingInfo. It embeds a
 * CardInfo and a NakamapInfo.
 */
namespace ProtocolStruct {
	public class OtherPlayerInfo {
		public long userId;
		public string nickname;
		public string loginTime;
		public int friendState;
		public int level;
		public int affiliation;
		public int battlePt;
		public int gradeId;
		public string comment;
		public int affliation;
		public CardInfo leaderCard;
		public NakamapInfo nakamapId;
		public string bushiId;
	}
}
