/// <summary>
/// プロトコルID
/// </summary>
public enum ProtocolId{
	/// <summary>
	/// Only None and HeartBeat are numbered explicitly; every later entry is one above the one
	/// before, so inserting or removing an entry renumbers everything after it. For example
	/// LoginService is 2 and LearnCardSkill is 24.
	/// </summary>
	None = 0,
	Null = None,	//!< None の別名
	
	HeartBeat = 1,
	
	// ユーザー管理
	LoginService,					//!< ログインサービス
	RegistryUser,					//!< ユーザ登録
	UpdateTutorialStep,				//!< チュートリアル更新

	// ホーム画面
	GetMyPageInfo,					//!< マイページ情報
	GetPresentList,					//!< プレゼントリスト
	ReceivePresent,					//!< プレゼント受取
	LinkTwitter,					//!< twitterアカウント紐づけ処理
	UnlinkTwitter,					//!< twiiterアカウント紐づけ解除処理
	LinkFacebook,					//!< facebookアカウント紐づけ処理
	UnlinkFacebook,					//!< facebookアカウント紐づけ解除処理
	
	// ステージ
	GetQuestStageInfo,				//!< 　絞込み情報取得API：ステージ選択においての絞込み情報を取得する				
	GetGameStageInfo,				//!< ゲームステージ情報取得API：該当ステージクリアのためのいわゆるクエストの開始情報等
	GetGuestUser,					//!< ゲストユーザー情報取得API：絞込み情報を元にステージ情報と。クエストに対するステージは、プレイヤーがクリアするたびに変更されるため、共通となっている

	// クエスト
	StartQuest,						//!< クエスト開始
	UpdateQuestInfo,				//!< クエスト情報更新
	ContinueQuest,					//!< クエスト続行
	FinishQuest,					//!< クエスト終了
	
	// 編集
	CreateDeck,						//!< デッキ作成
	GetCards,						//!< カードリスト取得
	MixingCard,						//!< カード合成
	EvolutionCard,					//!< カード進化
	SellCard,						//!< カード売却
	LearnCardSkill,					//!< カードスキル習得
	
	// ショップ
	BuyShopItem,					//!< ショップアイテム購入
	BuyShopItemOne,					//!< ショップアイテム購入
	BuyImmediateEffect,				//!< 即時効果アイテム購入
	GetGacyaPrice,					//!< 単発・複数回ガチャ価格取得
	PlayFriendshipGacya,			//!< フレンドシップ無料ガチャ演出
	PlayPayGacya,					//!< 有料ガチャ演出
	PlayEventGacya,					//!< イベントガチャ演出
	GetPaymentItems,				//!< ストア　商品リスト取得API(仮)
	PaymentStart,					//!< 課金前リクエスト
	PaymentCancel,					//!< 購入キャンセルイベント発生を通知(ユーザ購入キャンセ)
	PaymentComplete,				//!< 課金完了通知

	// 交流
	GetFriendList,					//!< フレンドリスト取得
	GetFriendMsgList,				//!< フレンドメッセージリスト取得
	FriendRelease,					//!< フレンド解消
	FriendSearch,					//!< フレ友リクエスト検索
	FriendRequest,					//!< フレ友リクエスト申請
	GetMyFriendRequestList,			//!< 自分のフレ友リクエスト申請リスト取得
	GetOtherFriendRequestList,		//!< 他プレイヤによるフレ友リクエスト申請リスト取得
	FriendRequestAnswer,			//!< フレ友リクエスト回答
	GetFriendMsgHistory,			//!< フレンドメッセージ履歴リスト取得
	FriendMsgSend,					//!< フレンドメッセージ送信
	FriendMsgDelete,				//!< フレンドメッセージ削除
	FriendAssist,					//!< フレンドお手伝い更新
	UpdateComment,					//!< プレイヤコメント更新
	
	// Present
	SendGift,						//!< プレゼント贈答
	
	GetItemList,					//!< アイテムリスト取得
	GetCardList,					//!< カードリスト取得
	ItemUse,    					//!< アイテム使用
	GetCardLibrary,					//!< カードライブラリ情報取得
	
	// 登録
	InviteEntry,					//!< 招待コード登録

    ChangeName,                     //!<ユーザー名変更

	// chain
	GetScenarioList,			//!< シナリオリスト
	FinishReadingScenario,		//!< シナリオリード完了

    //ドミネーション
    DominionTopInfo,                //!< 
    DominionRankingList,            //!< 
    DominionDailyResult,            //!< 
    DominionWeeklyResult,           //!< 
    DominionEnemyList,              //!< 
    DominionAutoPlacement,          //!< 
    DominionBattle,                 //!< 
	
	GetAffiliationInfo,				//!< 所属情報
	
	//Serialcode
	UseSerialCode,					//!< serialコード使用API
	
	//chain
	RalbenorChain,					//!< 武士団チェーン
	
	//chain
	NakamapChain,					//!< 仲間コレクトチェーン
	ChangeAffiliation,				//!< 所属変更
	
	// info
	GetInfoMessage,					//!< info
	
	GetRandomUserName,				//!< ランダムユーザー名会得
	
	MixingCardGetExp,				//!< 経験値、ゴールド取得
	GetMapData,						//!< マップデータ取得

	
	OpenReview,						//!< レビューオープン申請
	
	UpdateNotifySetting,			//!< プッシュ通知設定
	
	PaymentRecovery,				//!< 課金リカバー
	
	GetEndlessQuestInfo,			//!< 永続クエスト情報取得
	GetEndlessRanking,				//!< 永続クエスト用ランキング情報取得
	StartEndlessQuest,				//!< 永続クエスト開始
	FinishEndlessQuest,				//!< 永続クエスト終了
	
	RegistAppserial,				//<! 台湾向けシリアル登録

	UseAppserial,					//<! 台湾向けシリアル使用

	RaidGetInfo,					//<! レイド情報

	RaidReliefRequest,				//<! レイドリリーフ依頼

	RaidGetBossLog,					//<! レイドボスレイド参加ログ取得

	RaidGetMemberRanking,			//<! レイド参加者ランキング

	RaidGetTeamRanking,				//<! レイド所属陣営ランキング

	RaidBattle,						//<! レイドバトル実行

	RaidGetRewards,					//<! レイド報酬取得	

	OptionUpdateSettings,			//<! オプション設定変更

	GetScript,						//<! ダウンロードスクリプト

	TestGenRaid,					//<! レイド用

	GetShopInfo,					//!< ショップ商品情報

	GetCollaboInfo,					//!< コラボ情報
	CollaboSerialCode,				//!< コラボシリアルコード

	GetMissionInfo,					//!< 初心者用ミッション情報
	GetMissionReward,				//!< ミッション完了報酬

	TransformCard,					//!< カード変身

	BuyProductsItems,				//!< 商品アイテム購入

	GetPossessedItems,				//!< 所持アイテム情報を取得

	UsePossessedItems,				//!< 所持アイテムを使用

	OpenSetItems,					//!< セットアイテムを開封

	/// <summary>
	/// Spelled Gacha here and Gacya in ProtocolPostId, so the names do not match between the two
	/// enums.
	/// </summary>
	PlayStepupGacha,					//!< STEP UPガチャ演出
}
