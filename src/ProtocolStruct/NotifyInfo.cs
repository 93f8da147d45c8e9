/*
 * Record of a message string and a date string.
 */
namespace ProtocolStruct {
	public class NotifyInfo {
		public string message;
		public string date;
	}
}
