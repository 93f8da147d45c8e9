/*
 * Element of GetMissionInfo's seetComplete array: type, value and count.
 */
using UnityEngine;
namespace ProtocolStruct {
	public class seetComplete {
		public int type;
		public int value;
		public int count;
	}
}
