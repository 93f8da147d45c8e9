/*
 * Record of a stageId with numComp and enabled integers.
 */
namespace ProtocolStruct {
	public class StageInfo {
		public int stageId;
		public int numComp;
		public int enabled;
	}
}
