/*
 * Plain data holder of three int fields with no logic.
 */
namespace ProtocolStruct
{
    public class shopPresents
    {
        public int type;
        public int value;
        public int count;
	}
}
