/*
 * Record of productId and name strings with price and num integers.
 */
namespace ProtocolStruct {
	public class PaymentItem {
		public string productId;
		public string name;
		public int price;
		public int num;
	}
}
