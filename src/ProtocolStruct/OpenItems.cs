/*
 * Plain data holder with four public fields and no logic.
 */
namespace ProtocolStruct
{
    public class OpenItems
    {
		public int		itemId;			
		public string 	itemName;		
		public int		beforeItemNum;		
		public int		afterItemNum;		
	}
}
