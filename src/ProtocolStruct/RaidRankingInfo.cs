/*
 * Plain data holder for one ranking row: int fields plus a userName string, with no logic.
 */
namespace ProtocolStruct
{
    public class RaidRankingInfo
    {
        public int rank;
        public int seqId;
        public int rankingPoint;
        public int killCount;
        public int totalDamage;
        public string userName;
        public int leaderCard;
    }
}
