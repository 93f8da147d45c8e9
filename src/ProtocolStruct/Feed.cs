/*
 * Record of a feedId and type, with title and date strings.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class Feed {
		public int feedId;
		public int type;
		public string	title;
		public string	date;
	}
}
