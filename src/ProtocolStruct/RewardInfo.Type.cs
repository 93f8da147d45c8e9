namespace ProtocolStruct {
	public partial class RewardInfo {
		/// <summary>
		/// Values of cond: what the player must reach for the reward; progress is the level, the
		/// ranking place or the number of monsters.
		/// </summary>
		public static class Type {
			public const int LEVEL_UP     = 1;	// レベル到達
			public const int RANKING      = 2;	// ランキング順位以内
			public const int MONSTER_KILL = 3;	// 討伐数到達
		}
	}
}
