/*
 * Point record of pt, maxPt and recoveryTimePerPoint, with a recoveryTime string.
 */
namespace ProtocolStruct {
	public class RaidPointData {
		public int pt;
		public int maxPt;
		public int recoveryTimePerPoint;
		public string recoveryTime;
	}
}
