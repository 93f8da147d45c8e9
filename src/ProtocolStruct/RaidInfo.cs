/*
 * Raid state carried by several raid replies. It bundles command, next-reward and boss arrays with
 * team-rank and count integers.
 */
namespace ProtocolStruct {
	public class RaidInfo {
		public RaidCommand[] command;
		public int killCount;
		public int isKillByFriend;
		public RaidReward[] nextRewards;
		public RaidBoss[] bosses;
		public int teamRankNo;
		public int teamRankCnt;
		public int teamRankSeq;
		public int numPresent;
		public int rankingCount;
	}
}
