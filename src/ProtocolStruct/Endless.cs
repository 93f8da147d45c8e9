/*
 * Record of two integers, numEndless and questType.
 */
namespace ProtocolStruct {
	public class Endless {
		public int numEndless;
		public int questType;
	}
}
