namespace ProtocolStruct {
	/// <summary>
	/// OtherPlayerInfo.friendState: how the other player stands to the user. Other (0, also a field
	/// never set) is no relation; the result screen offers a friend request only then.
	/// </summary>
	public enum FriendState {
		Other   = 0,
		Friend  = 1,	// フレンド
		Request = 2,	// フレンド申請中
	}
}
