/*
 * Holds a seqId and role; ToString gives, for example, seqId=12 role=1.
 */
namespace ProtocolStruct {
	public class DeckCard {
		public int seqId;
		public int role;
		
		public override string ToString() {
			return string.Format ("seqId={0} role={1}", seqId, role);
		}
	}
}
