/// <summary>
/// チュートリアルステップ
/// </summary>
public enum TDTutorialStep
{
	/// <summary>
	/// Steps run 0 to 10 in order with no gaps; Finished is 10.
	/// </summary>
	None = 0,        //!< チュートリアル未開始
	T01_Gacya = 1,   //!< 初回ガチャ
	T02_QuestBattle_01 = 2,   //!< リザルトまで
	T03_QuestBattle_02 = 3,   //!< 一枚ドロー
	T04_QuestBattle_03 = 4,	  //!< カードを配置
	T05_QuestBattle_04 = 5,	  //!< じーっとする（アイドル開始15秒）
	T06_CardSynthesis = 6,	  //!< カード合成
	T07_QuestBattle_05 = 7,	  //!< ドローとソル獲得
	T08_DominionBattle = 8,	  //!< ドミネーション戦
	T09_DominionBattleResult = 9, //!< ドミネ戦のリザルトまで
	Finished = 10,   //!< チュートリアル完了
}
