/*
 * Pairs an areaId with enabled and clearRank integers.
 */
namespace ProtocolStruct {
	public class AreaInfo {
		public int areaId;
		public int enabled;
		public int clearRank;
	}
}
