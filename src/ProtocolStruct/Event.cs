/*
 * Record of an eventId and type, with title, text and link strings and start and end date strings.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class Event {
		public int eventId;
		public int type;
		public string title;
		public string subTitle;
		public string text;
		public string link;
		public string linkTitle;
		public string startDate;
		public string endDate;
	}
}
