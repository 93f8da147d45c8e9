/*
 * Holds AppserialData's three fields plus a banner id, a type, a detail string and per-platform
 * URL strings.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class AppserialInfo {
		public string campKey;
		public int banner_id;
		public int type;
		public string URLScheme;
		public int serialStatus;
		public string appSerial;
		public string detail;
		public string iPhoneURL;
		public string androidURL;
	}
}
