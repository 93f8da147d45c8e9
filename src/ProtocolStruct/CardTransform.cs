/*
 * Record of four integers: status, ruru, cards and ruruTransform.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class CardTransform {
		public int status;
		public int ruru;
		public int cards;
		public int ruruTransform;
	}
}
