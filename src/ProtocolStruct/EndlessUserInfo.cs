/*
 * Six integers, nested in EndlessQuestInfo as endlessUserInfo.
 */
namespace ProtocolStruct {
	public class EndlessUserInfo {
		public int round;
		public int progress;
		public int reach;
		public int stamina;
		public int myRankNo;
		public int myRankSeq;
	}
}
