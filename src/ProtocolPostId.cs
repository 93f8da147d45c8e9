/// <summary>
/// プロトコルID
/// </summary>
public enum ProtocolPostId{
	/// <summary>
	/// Numbering starts at LoginService = 1 with no HeartBeat entry, so each shared name is one
	/// lower than in ProtocolId up to LearnCardSkill (23 here, 24 there).
	/// </summary>
	None = 0,
	
	// ユーザー管理
	LoginService = 1,			//!< ログインサービス
	RegistryUser,				//!< ユーザ登録
	UpdateTutorialStep,			//!< チュートリアル更新

	// ホーム画面
	GetMyPageInfo				//!< マイページ情報
	,GetPresentList				//!< プレゼントリスト
	,ReceivePresent				//!< プレゼント受取
	,LinkTwitter				//!< twitterアカウント紐づけ処理
	,UnlinkTwitter				//!< twiiterアカウント紐づけ解除処理
	,LinkFacebook				//!< facebookアカウント紐づけ処理
	,UnlinkFacebook				//!< facebookアカウント紐づけ解除処理
	
	// ステージ
	,GetQuestStageInfo			//!< 　絞込み情報取得API：ステージ選択においての絞込み情報を取得する				
	,GetGameStageInfo			//!< ゲームステージ情報取得API：該当ステージクリアのためのいわゆるクエストの開始情報等
	,GetGuestUser				//!< ゲストユーザー情報取得API：絞込み情報を元にステージ情報と。クエストに対するステージは、プレイヤーがクリアするたびに変更されるため、共通となっている

	// クエスト
	,StartQuest					//!< クエスト開始
	,UpdateQuestInfo			//!< クエスト情報更新
	,ContinueQuest				//!< クエスト続行
	,FinishQuest				//!< クエスト終了
	
	// 編集
	,CreateDeck					//!< デッキ作成
	,GetCards					//!< カードリスト取得
	,MixingCard					//!< カード合成
	,EvolutionCard				//!< カード進化
	,SellCard					//!< カード売却
	,LearnCardSkill				//!< カードスキル習得
	
	// ショップ
	,BuyOrb						//!< オーブ購入
	,ExtendStorage				//!< 保管数拡張
	,BuyShopItem				//!< ショップアイテム購入
	,RecoverActionPoint			//!< 行動力回復
	,PlayFriendshipGacya		//!< フレンドシップ無料ガチャ演出
	,PlayPayGacya				//!< 有料ガチャ演出
	,PlayEventGacya				//!< イベントガチャ演出
	
	// 交流
	,GetFriendList				//!< フレンドリスト取得
	,GetFriendMsgList			//!< フレンドメッセージリスト取得
	,FriendRelease				//!< フレンド解消
	,FriendSearch				//!< フレ友リクエスト検索
	,FriendRequest				//!< フレ友リクエスト申請
	,GetMyFriendRequestList		//!< 自分のフレ友リクエスト申請リスト取得
	,GetOtherFriendRequestList	//!< 他プレイヤによるフレ友リクエスト申請リスト取得
	,FriendRequestAnswer		//!< フレ友リクエスト回答
	,GetFriendMsgHistory		//!< フレンドメッセージ履歴リスト取得
	,FriendMsgSend				//!< フレンドメッセージ送信
	,FriendMsgDelete			//!< フレンドメッセージ削除
	,SendGift					//!< プレゼント贈答
	
	,GetItemList				//!< アイテムリスト取得
	,GetCardList				//!< カードリスト取得
	,ItemUse    				//!< アイテム使用
	,GetCardLibrary				//!< カードライブラリ情報取得
	
	// 登録
	,InviteEntry				//!< 招待コード登録

	,ChangeName                 //!<ユーザー名変更

	,GetMissionInfo				//!< 初心者用ミッション情報

	,PlayStepupGacya			//!< STEP UPガチャ演出
};
