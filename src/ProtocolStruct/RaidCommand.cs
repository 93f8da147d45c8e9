/*
 * Element of RaidInfo.command: id, name, hide, detail, usePoint and power.
 */
namespace ProtocolStruct {
	public class RaidCommand {
		public int id;
		public string name;
		public int hide;
		public string detail;
		public int usePoint;
		public int power;
	}
}
