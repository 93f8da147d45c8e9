/// <summary>
/// 購入手段
/// </summary>
public enum BuyType {
	/// <summary>
	/// NONE is -1 so that zero stays a real method, VM.
	/// </summary>
	NONE        = -1,
	VM          =  0,
	FriendPt    =  1,
	Orb         =  2,
	EventPt     =  3,
	LivePt	    =  4,
}
