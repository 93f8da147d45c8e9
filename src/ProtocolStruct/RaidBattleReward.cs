/*
 * Plain data holder of four int fields with no logic.
 */
namespace ProtocolStruct
{
    public class RaidBattleReward
    {
        public int category;
        public int type;
        public int value;
        public int count;
    }
}
