/*
 * Record of eight integers: vm, ep, lp, fp and four ids.
 */
namespace ProtocolStruct {
	public class QuestGetItemInfo {
		public int vm;
		public int ep;
		public int lp;
		public int fp;
		public int cardId;
		public int itemId;
		public int skillId;
		public int groupId;
	}
}
