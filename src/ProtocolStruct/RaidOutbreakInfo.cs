/*
 * Wraps a single isOutbreak integer, carried by the DominionBattle and TestGenRaid replies.
 */
namespace ProtocolStruct {
	public class RaidOutbreakInfo {
		public int isOutbreak;
	}
}
