/*
 * Boss record listed in RaidInfo.bosses. Its hp and maxHp are long, so values past Int32.MaxValue
 * fit. Its comboCloseTime and endDate stay strings.
 */
namespace ProtocolStruct {
	public class RaidBoss {
		public int eventId;
		public int bossId;
		public int seqId;
		public int unitId;
		public string bossName;
		public int backgroundId;
		public int level;
		public long hp;
		public long maxHp;
		public int attack;
		public int attribute;
		public string friendName;
		public int enterNum;
		public int isFirstAttack;
		public int isRelief;
		public int combo;
		public int comboBonus;
		public string comboCloseTime;
		public string endDate;
	}
}
