/// <summary>
/// RewardType
/// </summary>
public enum RewardType
{
	/// <summary>
	/// Reward kinds stop at 9 and Exp is 99; 100 to 103 are screen actions, not reward kinds.
	/// </summary>
	None       = 0,
	/** 魔貨 */         VM = 1,
	/** 報酬種別アイテム */ Item = 2,
	/** オーブ */       Orb = 3,
	/** カード */       Card = 4,
	/** カードスキル */ Skill = 5,
	/** フレンドポイント */ FriendPt = 6,
	/** イベントポイント */ EventPoint = 7,
	/** ライブポイント */ LivePoint = 8,
	/** 無料オーブ */   FreeOrb = 9,
	/** Exp */          Exp = 99,
	/** 別名 (S501_RewardDialog) */ FP = FriendPt, EP = EventPoint, LP = LivePoint,
	
	
	/**すべてを受け取る*/
	ALL = 100,
	
	/**クエストへ戻る*/
	RETURN = 101,
	
	/**すべて受け取られました***/
	RESULT = 102,
	
	EXIT = 103,
}
