/*
 * Element of UseSerialCodeService's items, with the same six integers as Collaboitems.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class SerialInfo {
		public int vm;
		public int cardId;
		public int itemId;
		public int skillId;
		public int friendPt;
		public int orb;
	}
}
