/*
 * Pairs an itemId with its itemCnt.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class ItemInfo {
		public int itemId;
		public int itemCnt;
	}
}
