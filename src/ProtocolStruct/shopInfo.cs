/*
 * Plain data holder of six int fields with no logic.
 */
namespace ProtocolStruct
{
    public class shopInfo
    {
        public int level;
        public int shopExp;
        public int shopBeforeExp;
        public int shopNextExp;
        public int backgroundNo;
        public int firstShop;
    }
}
