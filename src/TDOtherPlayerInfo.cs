/*
 * Client-side copy of a server player record that adds an avatarUrl slot, filled later from avatar
 * lookups.
 */
using UnityEngine;

/// <summary>
/// 現在はクライアントでのみ使用.
/// </summary>
public class TDOtherPlayerInfo : ProtocolStruct.OtherPlayerInfo
{
	/// <summary>
	/// Copies each listed field from the protocol struct; avatarUrl starts empty.
	/// </summary>
	public TDOtherPlayerInfo(ProtocolStruct.OtherPlayerInfo info)
	{
		this.userId = info.userId;
		this.nickname = info.nickname;
		this.loginTime = info.loginTime;
		this.friendState = info.friendState;
		this.level = info.level;
		this.battlePt = info.battlePt;
		this.gradeId = info.gradeId;
		this.comment = info.comment;
		this.leaderCard = info.leaderCard;
		this.nakamapId = info.nakamapId;
		this.bushiId = info.bushiId;
	}
	
	/// <summary>
	/// アバター画像のURL
	/// </summary>
	public string avatarUrl = string.Empty;
}
