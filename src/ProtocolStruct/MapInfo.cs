/*
 * Record of three strings: timestamp, name and data.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class MapInfo {
		public string timestamp;
		public string name;
		public string data;
	}
}
