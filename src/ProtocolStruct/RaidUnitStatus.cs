/*
 * Plain data holders with no logic; RaidUnitStatus keeps hp and atk as int while RaidDirection
 * keeps hp, maxHp and totalDamage as long, so copying between them needs a range check.
 */
namespace ProtocolStruct
{
    public class RaidUnitStatus
    {
        public int seqId;
        public int x;
        public int y;
        public int hp;
        public int atk;
        public int isFavoritBossType;
        public int isAttrubuteBonus;
    }

    public class RaidDirection
    {
        public long hp;
        public long maxHp;
        public long totalDamage;
        public int isKilled;
    }
}
