/*
 * Record of an effectId and param with a long userId.
 */
namespace ProtocolStruct {
	public class Effect {
		public int effectId;
		public int param;
		public long userId;
	}
}
