/*
 * Mirrors the given product-items array into productItems, replacing old entries; a null array
 * leaves them as they are.
 */
using System.Collections.Generic;

/// <summary>
/// 商品アイテムデータ
/// </summary>
public class TDProductItemsData
{
	public List<ProtocolStruct.ProductItems>	productItems	= new List<ProtocolStruct.ProductItems>();
	public void SetProductItemsData( ProtocolStruct.ProductItems[] service)
	{
		if (service != null)
		{
			productItems.Clear();
			foreach( var present in service)
			{
				productItems.Add(present);
			}
		}
	}

}
