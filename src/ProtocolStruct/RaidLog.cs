/*
 * Element of RaidGetBossLogService's logs; timestamp and userName are strings.
 */
namespace ProtocolStruct {
	public class RaidLog {
		public string timestamp;
		public int command;
		public int value;
		public string userName;
		public int leaderCard;
		public int combo;
	}
}
