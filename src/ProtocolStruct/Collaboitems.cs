/*
 * Element of CollaboSerialCodeService's items, with the same six integers as SerialInfo.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class Collaboitems {
		public int vm;
		public int cardId;
		public int itemId;
		public int skillId;
		public int friendPt;
		public int orb;
	}
}
