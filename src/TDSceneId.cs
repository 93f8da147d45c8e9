/// <summary>
/// Td scene identifier.
/// </summary>
public enum TDSceneId{
	/// <summary>
	/// Values are explicit, so reordering entries is harmless, but renumbering one changes what
	/// that id means wherever it is stored or compared.
	/// </summary>
	None                        = 0,
	/// <summary>
	/// Boot-time scenes keep their bare numbers 1 to 11, well below the 10000 range.
	/// </summary>
	S001_Boot                   = 1,
	S002_AssetLoad              = 2,
	S003_SceneCache             = 3,
	S010_AlertDialog            = 10,
	S011_Loading                = 11,					//!< ローディング
	
	/// <summary>
	/// Menu screens use scene number x 100, with sub-screens counting up from it: S102 is 10200 and
	/// S102_NewArrival 10201; S104_Card_Transform is 10408.
	/// </summary>
	S100_Title                  = 10000,
	S100_Title_Account          = 10001,
	
	/// <summary>
	/// Root breaks that rule at 10010, after the title ids 10000 and 10001 and before MyPage 10200.
	/// </summary>
	S101_Root                   = 10010,				//!< Root.cs
	
	S102_MyPage                 = 10200,				//!< s102_mypage.cs		マイページ
	S102_NewArrival             = 10201,				//!< s102_newarrival.cs 新着画面

	S103_QuestStage             = 10300,				//!< s103_queststage.cs		ステージ(ステージ選択	ポップアップボタン有)
	S103_QuestStage_001_SelectStage = 10301,			//!< s103_queststage_001_selcetstage.cs	ステージ(ステージ選択)
	S103_QuestStage_002_SelectArea  = 10302,			//!< s103_queststage_002_selectarea.cs	ステージ(エリア選択)
	S103_QuestStage_003_SelectGuest = 10303,			//!< s103_queststage_003_selectguest.cs	ステージ(ゲストユーザー選択)
	S103_QuestDetailDialog          = 10304,			//!< s103QuestDetailDialog.cs			クエスト詳細ダイアログ
	S103_QuestStage_004_StageClear  = 10305,			//!< s103_queststage_004_stageclear.cs	ステージ(クエストクリア演出)

	S104_Card                   = 10400,				//!< s104_card.cs			カード編集
	S104_Card_Build             = 10401,				//!< s104_card_build.cs		カード編集時デッキ構築
	S104_Card_Synthesis         = 10402,				//!< s104_card_synthesis.cs カード編集時統合
	S104_Card_Class             = 10403,				//!< s104_card_class.cs		カード編集時クラス表示
	S104_Card_Skill             = 10404,				//!< s104_card_skill.cs		カード編集時スキル表示
	S104_Card_Sell              = 10405,				//!< s104_card_cell.cs		カード編集時売却画面表示
	S104_Card_Catalog           = 10406,				//!< s104_card_catalog.cs	カード図鑑
    S104_Card_List              = 10407,                //!< s104_card_list.cs      カードリスト
    S104_Card_Transform         = 10408,                 //!< s104_card_transform.cs カード変身 

	/// <summary>
	/// Shop and gacha share the 10500 group; S105_PossessedItems is 10503.
	/// </summary>
	S105_Shop                   = 10500,				//!< s105_shop.cs, s157_gacha.cs
	S105_Gacha                  = 10501,				//!< s105_gacha.cs
	S105_Shop_Orb               = 10502,				//!< s105_shop_orb.cs		オーブ購入
	S105_PossessedItems         = 10503,                //!< s105_possesseditems.cs 交換所

	S106_Friend                 = 10600,
	
	/// <summary>
	/// Dominion sub-screens 001 to 005 take 10700 to 10704, one below their suffix.
	/// </summary>
	S107_Dominion_001_Menu			= 10700,					//!< S107_Dominion_001_Menu.cs	ドミネーション(メニュー)
	S107_Dominion_002_Ranking		= 10701,					//!< S107_Dominion_002_Ranking.cs	ドミネーション(ランキング表示)
	S107_Dominion_003_Daily			= 10702,					//!< S107_Dominion_003_Daily.cs	ドミネーション(デイリー)
	S107_Dominion_004_Weekly		= 10703,					//!< S107_Dominion_004_Weekly.cs	ドミネーション(ウィークリー)
	S107_Dominion_005_SelectEnemy	= 10704,					//!< S107_Dominion_005_SelectEnemy.cs	ドミネーション(敵選択)

	S108_LoginBonus             = 10800,				//!< s108_loginbonus.cs		ログインボーナス
	S108_BonusDetailDialog      = 10801,				//!< s108_bonusdetaildialog.cs	ボーナス詳細ダイアログ

	S109_Present                = 10900,				//!< s109_present.cs		プレゼントBOX
	
	S110_Chain                  = 11000,				//!< s110_chain.cs			チェーン（シナリオ、info）

	S120_Menu                   = 12000,				//!< s120_menu.cs			左カラム「メニュー」
	S121_Scenario               = 12100,				//!< s121_scenario.cs		左カラム「ストーリー再生」
	S122_Item                   = 12200,				//!< s122_item.cs			左カラム「アイテム」
														
	S123_CardLibrary            = 12300,				//!< s123_cardLibrary.cs	左カラム「カードライブラリー」

    S124_Friend                 = 12400,				//!< s124_friend.cs			左カラム「フレンド」
    S125_SearchFriend           = 12500,				//!< s125_searchfriend.cs	左カラム「フレンド」検索

	S126_Option                 = 12600,				//!< s126_option.cs			左カラム「オプション」
    S127_Help                   = 12700,                //!< s127_credit.cs         左カラム「ヘルプ」    
    S128_Credit                 = 12800,                //!< s128_credit.cs         左カラム「クレジット」
    S129_Movie                  = 12900,                //!< s129_movie.cs          左カラム「kke11」
    S130_Incentive              = 13000,                //!< s130_incentive.cs
    S131_EventCode              = 13100,                //!< s131_eventcode.cs
    S132_ChangeCountry          = 13200,                //!< s132_changecountry.cs
    S133_ChangeName             = 13300,                //!< s133_changename.cs
    S134_Appserial              = 13400,                //!< s134_appserial.cs
    
    /// <summary>
    /// Battle scenes follow the same rule from 20100; S203_Raid_TestClient is 20301.
    /// </summary>
    S201_Quest                  = 20100,				//!< s201_quest.cs			クエスト
    
    /// <summary>
    /// S202_DominionBattleResult is 20201, the sub-screen of 20200.
    /// </summary>
    S202_DominionBattle         = 20200,				//!< s202DominionBattle.cs		ドミネーションバトル 	バトルモデル：ドミネーション戦
    S202_DominionBattleResult		= 20201,				//!< s202_DominionBattleResult.cs ドミネーションバトル結果
    
    S203_Raid                   = 20300,    // レイド戦
    S203_Raid_TestClient        = 20301,    // レイド戦確認用クライアント
    
    S204_Collabo                = 20400,    // コラボ
    S204_SerialCode             = 20401,

    /// <summary>
    /// Adventure is 30001, not 30100, while ShoshinsyaMission at 50100 follows the x100 rule.
    /// </summary>
    S301_Adventure              = 30001,    // アドベンチャー

    S501_ShoshinsyaMission      = 50100,    // 初心者支援

    /// <summary>
    /// Tutorial ids are 40000 plus the last two digits of the name: S4041_Tutorial_CardSynthesis is
    /// 40041.
    /// </summary>
    S4000_Tutorial_Step                 = 40000,    // s4D00_Tutorial_step.cs   チュートリアル

    S4001_Tutorial_Gacya                = 40001,    // s4D01_Tutorial_gacya.cs  チュートリアル・初回ガチャ

    S4010_Tutorial_Root                 = 40010,    // s4D10_Tutorial_Root.cs   チュートリアル
    S4011_Tutorial_Mypage               = 40011,    // s4D11_Tutorial_Mypage.cs 

    S4020_Tutorial_QuestSelect          = 40020,    // s4D20_Tutorial_QuestSelect.cs    チュートリアル・ステージ選択画面

    S4021_Tutorial_QuestSelect_Stage    = 40021,    // s4D21_Tutorial_QuestSelect_Stage.cs  チュートリアル・ステージ選択：ステージ選択画面

    S4022_Tutorial_QuestSelect_Area     = 40022,    // s4D22_Tutorial_QuestSelect_Area.cs   チュートリアル・ステージ選択：エリア選択画面

    S4023_Tutorial_QuestSelect_Guest    = 40023,    // s4D23_Tutorial_QuestSelect_Guest.cs   チュートリアル・ステージ選択：ゲスト選択画面

    S4024_Tutorial_QuestSelect_Detail   = 40024,    // s4D24_Tutorial_QuestSelect_Detail.cs  チュートリアル・クエスト詳細ダイアログ

    S4030_Tutorial_QuestBattle          = 40030,    // s4D30_Tutorial_QuestBattle.cs    チュートリアル・クエストバトル

    S4040_Tutorial_CardMenu             = 40040,    // s4D40_Tutorial_CardMenu.cs       チュートリアル・編成

    S4041_Tutorial_CardSynthesis        = 40041,    // s4D41_Tutorial_CardSynthesis.cs  チュートリアル・編成・合成：

    S4050_Tutorial_DominionMenu         = 40050,    // s4D50_Tutorial_DominionMenu.cs    チュートリアル・ドミネーションメニュー

    S4051_Tutorial_DominionSelectEnemy  = 40051,    // s4D51_Tutorial_DominionSelectEnemy.cs    チュートリアル・ドミネーション敵選択画面

    S4060_Tutorial_DominionBattle       = 40060,    // s4D60_Tutorial_DominionBattle.cs     チュートリアル・ドミネーションバトル

    S4061_Tutorial_DominionBattleResult = 40061,    // s4D61_Tutorial_DominionBattleResult.cs    チュートリアル・ドミネーションバトルリザルト
}
