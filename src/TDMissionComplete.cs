/*
 * Replaces the stored complete-present list with the given array's entries in order, and also
 * holds type, count and value fields.
 */
using System.Collections.Generic;

/// <summary>
/// コンプリートプレゼント
/// </summary>
public class TDMissionComplete
{
	public List<ProtocolStruct.seetComplete>	seetComplete	= new List<ProtocolStruct.seetComplete>();
	
	public int	type;
	public int	count;
	public int	value;
	
	public void SetseetCompleteData( ProtocolStruct.seetComplete[] complete)
	{
		seetComplete.Clear();
		foreach( var present in complete)
		{
			seetComplete.Add(present);
		}
	}
}
