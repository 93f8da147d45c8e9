/*
 * Holds a shopId and cnt; ToString gives, for example, shopId=3 cnt=2.
 */
namespace ProtocolStruct
{
	public class BuyInfo
	{
		public int shopId;
		public int cnt;
		
		public override string ToString ()
		{
			return string.Format ("shopId={0} cnt={1}", shopId, cnt);
		}
	}
}
