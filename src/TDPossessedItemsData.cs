/*
 * Stores the possessed-items array as a list; a null array keeps the old list, and any other array
 * replaces it entirely.
 */
using System.Collections.Generic;

/// <summary>
/// 所持アイテムデータ
/// </summary>
public class TDPossessedItemsData
{
	public List<ProtocolStruct.PossessedItems>	possessedItems	= new List<ProtocolStruct.PossessedItems>();
	public void SetPossessedItemsData( ProtocolStruct.PossessedItems[] service)
	{
		if (service != null)
		{
			possessedItems.Clear();
			foreach( var present in service)
			{
				possessedItems.Add(present);
			}
		}
	}

}
