/*
 * Record of a campKey string, a serialStatus integer and an appSerial string.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class AppserialData {
		public string campKey;
		public int serialStatus;
		public string appSerial;
	}
}
