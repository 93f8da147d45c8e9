/*
 * Record of three integers: type, value and count.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class GachaPresent {
		public int type;
		public int value;
		public int count;
	}
}
