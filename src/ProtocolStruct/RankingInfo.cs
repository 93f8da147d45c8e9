/*
 * Ranking row of rank, progress, round and seqId around an OtherPlayerInfo.
 */
namespace ProtocolStruct {
	public class RankingInfo {
		public int rank;
		public int progress;
		public int round;
		public OtherPlayerInfo userInfo;
		public int seqId;
	}
}
