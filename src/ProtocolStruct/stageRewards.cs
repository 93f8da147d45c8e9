/*
 * Four integers, type, reward, count and category, that ProgressRewards inherits.
 */
namespace ProtocolStruct {
	public class stageRewards {
		public int type;
		public int reward;
		public int count;
		public int category;
	}
}
