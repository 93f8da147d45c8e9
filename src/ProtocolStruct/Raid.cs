/*
 * Record of two counts, numRaid and numRelief.
 */
namespace ProtocolStruct {
	public class Raid {
		public int numRaid;
		public int numRelief;
	}
}
