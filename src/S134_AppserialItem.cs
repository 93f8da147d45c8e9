/*
 * Table item that renames its GameObject from the banner id of an app-link entry content; for
 * example, id 42 becomes "00042_reward".
 */
using UnityEngine;

public class S134_AppserialItem : TDUITableItem
{
	public override object content 
	{ 
		get
		{ 
			return base.content; 
		} 
		set
		{ 
			base.content = value;
			if( value != null )
			{
				var temp = content as ProtocolStruct.AppserialInfo;
				if( temp != null )
				{
					name = string.Format("{0:D5}_reward",temp.banner_id);
				}
			}
		}
	}
}
