/*
 * Holds the signed-in player's state on the client: profile counters, owned cards, the current
 * deck and leader, items and timed effects. Each Set...Response method takes a server reply and
 * acts only when the reply exists and, in most of them, its status is 0. It then copies or merges
 * the reply into these fields. Several of them route through SetUserInfo, which overwrites profile
 * fields and raises onUpdateUserInfo. Cards built from a reply go into cardData and, when in a
 * deck, also into leaderCard or deckData, so deck membership is held twice. The player id, the
 * consecutive-login count and the last login date persist in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


// ユーザーデータ
public class TDUserData
{
    // カードデータ リストが上書きされないように「new List~」はしない
    public List<TDCardData> cardData;
    /// <summary>
    /// Non-leader cards of the current deck; the leader is kept apart in leaderCard, and the deck
    /// routing below also puts both into cardData.
    /// </summary>
    public List<TDCardData> deckData;
    /// <summary>
    /// Null when no leader is set, in which case currentDeckCost counts only deckData.
    /// </summary>
    public TDCardData leaderCard;
    /// <summary>
    /// GetItem keeps one entry per itemId by adding counts into an existing entry instead of
    /// appending a second one.
    /// </summary>
    public List<TDItemData> itemData;
    
    // ハート情報 start
    public DateTime actRecoveryTime = TDTimeUtil.ParseExact("1980-01-01 12:00:00");
    // ハート情報 end

    public long userId
    {
        get;
        set;
    }
    public string nickname
    {
        get;
        set;
    }
    // vm
    public int vm
    {
        get;
        set;
    }
    // アクトポイント
    public int actPt
    {
        get;
        set;
    }
    // ツモワカの玉
    public int friendPt
    {
        get;
        set;
    }
    // ユーザーランク
    public int level
    {
        get;
        set;
    }
    // 経験値
    public int exp
    {
        get;
        set;
    }
    public int deckCost
    {
        get;
        set;
    }
    public string twitterName
    {
        get;
        set;
    }
    public string facebookName
    {
        get;
        set;
    }
    public int storageCnt
    {
        get;
        set;
    }
    public int orbCnt
    {
        get;
        set;
    }
    public string inviteId
    {
        get;
        set;
    }
    public int hp
    {
        get;
        set;
    }
    public int mp
    {
        get;
        set;
    }
    public int nextExp
    {
        get;
        set;
    }
    public int friends
    {
        get;
        set;
    }
    public int maxFriends
    {
        get;
        set;
    }
    public int maxActPt
    {
        get;
        set;
    }
    public int gradeId;
    public int affiliation;
    /// <summary>
    /// Sums deckCost over deckData and adds the leader's; e.g. deck cards costing 4 and 6 with a
    /// leader costing 10 give 20, or 10 with no leader. A null deckData counts as 0 rather than
    /// throwing.
    /// </summary>
    public int currentDeckCost
    {
        get
        {
            int cost = 0;
            if (this.deckData != null)
            {
                foreach (TDCardData card in this.deckData)
                {
                    cost += card.deckCost;
                }
            }
            return (this.leaderCard != null) ? cost + this.leaderCard.deckCost : cost;
        }
    }
    public int battlePt;
    public int winCnt;
    public int loseCnt;
    public int eventPt;
    public int livePt;
    public string userCode;
    public string comment;
    public DateTime nextBtTime;
    public TDTutorialStep tutorialStep;
    /// <summary>
    /// Set from userinfo; the login and migration handlers pass its param0 and param1 to
    /// registLobi, and SetReceiveNakamapChain sets its chain.
    /// </summary>
    public ProtocolStruct.NakamapInfo nakamapId;
    public int bribetor;
    public bool isAffiliationChanged;
    /// <summary>
    /// SetUserInfo replaces this list wholesale whenever a reply carries an effects array; a reply
    /// without one leaves these entries in place.
    /// </summary>
    public List<TDUserEffectData> effects = new List<TDUserEffectData>();
    public bool isReviewed
    {
        get;
        set;
    }
    public string registrationId;
    // ルル
    public int ruru
    {
        get;
        set;
    }
    
    public bool isRemote;
    public int f;
    
    // ハート情報更新
    public event Action onUpdateUserInfo;
    
    /// <summary>
    /// Lets outside code raise onUpdateUserInfo after changing fields directly; the null check
    /// skips the call when nothing has subscribed.
    /// </summary>
    public void dispatchUpdateUserInfo()
    {
        if (this.onUpdateUserInfo != null)
        {
            this.onUpdateUserInfo();
        }
    }    
    
    /// <summary>
    /// Starts with empty card, deck and item lists so the lookups and loops below start from empty
    /// lists rather than null; leaderCard stays null until a reply sets it.
    /// </summary>
    public TDUserData()
    {
        this.cardData = new List<TDCardData>();
        this.deckData = new List<TDCardData>();
        this.itemData = new List<TDItemData>();
    }
    
    /// <summary>
    /// Linear search of cardData by seqId; returns the first match, or null when no owned card has
    /// that id.
    /// </summary>
    public TDCardData GetCard(int seqId)
    {
        TDCardData result = null;
        foreach (TDCardData current in this.cardData)
        {
            if (current.seqId == seqId)
            {
                result = current;
                break;
            }
        }
        return result;
    }
    
    /// <summary>
    /// Adds count to the stack rather than only reading it: an existing itemId gains count, e.g. 3
    /// owned plus count 2 gives 5, and an unknown id gets a new entry holding count. A reply that
    /// lists the same itemId twice is therefore summed.
    /// </summary>
    public TDItemData GetItem(int itemId, int count)
    {
        TDItemData tDItemData = this.itemData.Find((TDItemData o) => o.itemId == itemId);
        if (tDItemData != null)
        {
            tDItemData.itemCnt += count;
        }
        else
        {
            tDItemData = new TDItemData(itemId, count);
            this.itemData.Add(tDItemData);
        }
        return tDItemData;
    }
    
    /// <summary>
    /// Maps affiliation to a background id for four affiliations; any other value, including one
    /// outside TDAffiliationCode, falls back to 7.
    /// </summary>
    public int GetMypageBackgroundId()
    {
        int result = 7;
        switch ((TDAffiliationCode)this.affiliation)
        {
        case TDAffiliationCode.Ferarudo:
            result = 1;
            break;
        case TDAffiliationCode.Randim:
            result = 18;
            break;
        case TDAffiliationCode.Gritennia:
            result = 19;
            break;
        case TDAffiliationCode.Murakumo:
            result = 33;
            break;
        }
        return result;
    }
    
    /// <summary>
    /// Release builds read the id only from PlayerPrefs, while debug builds start from
    /// TDSystemSetting and fall back to the stored id when that is 0.
    /// </summary>
    public void LoadPlayerPrefs()
    {
        if (!Debug.isDebugBuild)
        {
            if (PlayerPrefs.HasKey(TDPlayerPrefKey.userId))
            {
                // A stored string that Convert.ToInt64 cannot parse, or that overflows long,
                // resets the id to 0 instead of throwing.
                try
                {
                    this.userId = Convert.ToInt64(PlayerPrefs.GetString(TDPlayerPrefKey.userId));
                }
                catch (Exception)
                {
                    this.userId = 0L;
                }
            }
            else
            {
                // The older prevUserId key is read only when the userId key is absent; its value
                // is moved to the userId key and the old key is deleted, so later loads take the
                // first branch.
                if (PlayerPrefs.HasKey(TDPlayerPrefKey.prevUserId))
                {
                    try
                    {
                        this.userId = Convert.ToInt64(PlayerPrefs.GetString(TDPlayerPrefKey.prevUserId));
                    }
                    catch (Exception)
                    {
                        this.userId = 0L;
                    }
                    PlayerPrefs.DeleteKey(TDPlayerPrefKey.prevUserId);
                    PlayerPrefs.SetString(TDPlayerPrefKey.userId, this.userId.ToString());
                    // Save writes the migration to disk now rather than waiting for Unity to save
                    // PlayerPrefs on quit.
                    PlayerPrefs.Save();
                }
                else
                {
                    // With neither key present the id is 0, the same value DeleteUserId sets.
                    this.userId = 0L;
                }
            }
        }
        else
        {
            this.userId = TDSystemSetting.instance.userId;
            if (this.userId == 0L && PlayerPrefs.HasKey(TDPlayerPrefKey.userId))
            {
                this.userId = Convert.ToInt64(PlayerPrefs.GetString(TDPlayerPrefKey.userId));
            }
        }
    }
    
    /// <summary>
    /// Clears the id in memory and in PlayerPrefs together, so the next release-build
    /// LoadPlayerPrefs finds no userId key.
    /// </summary>
    public void DeleteUserId()
    {
        this.userId = 0L;
        PlayerPrefs.DeleteKey(TDPlayerPrefKey.userId);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// エフェクト情報削除.
    /// </summary>
    /// <param name="type">エフェクトタイプ.</param>
    public void DeleteUserEffect(UserEffectType type)
    {
        // Removes only the first effect of that type; if effects holds two of the same type, one
        // of them remains.
        TDUserEffectData tDUserEffectData = this.effects.Find((TDUserEffectData o) => o.effectType == type);
        if (tDUserEffectData != null)
        {
            this.effects.Remove(tDUserEffectData);
        }
    }
    
    /// <summary>
    /// Reads the stored streak without updating it, giving 0 when nothing has been stored yet.
    /// </summary>
    public int GetChainLoginCount()
    {
        return PlayerPrefs.GetInt(TDPlayerPrefKey.chainLoginCount, 0);
    }
    
    /// <summary>
    /// Compares calendar dates only, ignoring time of day. With a stored last date of the 2nd,
    /// today the 3rd is a one-day gap and the streak rises by one. Today the 5th is a three-day gap
    /// and resets it to 0. Today the 2nd again, or an earlier date, leaves it unchanged.
    /// </summary>
    public int UpdateChainLoginCount(DateTime today)
    {
        // With no stored date, today is compared with itself, so the count stays as stored (0 if
        // absent). The stored date is written below by DateTime.ToString and read back by
        // DateTime.Parse, both using the current culture.
        DateTime dateTime = (!PlayerPrefs.HasKey(TDPlayerPrefKey.lastLoginDate)) ? today : DateTime.Parse(PlayerPrefs.GetString(TDPlayerPrefKey.lastLoginDate));
        int num = (!PlayerPrefs.HasKey(TDPlayerPrefKey.chainLoginCount)) ? 0 : PlayerPrefs.GetInt(TDPlayerPrefKey.chainLoginCount);
        TimeSpan timeSpan = today.Date - dateTime.Date;
        if (timeSpan.Days > 0)
        {
            if (timeSpan.Days == 1)
            {
                num++;
            }
            else
            {
                if (timeSpan.Days > 1)
                {
                    num = 0;
                }
            }
        }
        // Both keys are written on every call, even when the count is unchanged, so the stored
        // last date moves to today each time.
        PlayerPrefs.SetInt(TDPlayerPrefKey.chainLoginCount, num);
        PlayerPrefs.SetString(TDPlayerPrefKey.lastLoginDate, today.ToString());
        return num;
    }
    
    /// <summary>
    /// ユーザ情報を更新する
    /// </summary>
    /// <param name="userinfo">userinfo.</param>
    public void SetUserInfo(ProtocolStruct.UserInfo userinfo)
    {
        // A null reply leaves every field as it was and raises no event.
        if (userinfo == null)
        {
            return;
        }
        // The fields below are overwritten with the server's values, not added to them;
        // SetReceivePresentResponse, by contrast, adds.
        this.nickname = userinfo.nickname;
        this.vm = userinfo.vm;
        this.actPt = userinfo.actPt;
        this.friendPt = userinfo.friendPt;
        this.livePt = userinfo.livePt;
        this.level = userinfo.level;
        this.exp = userinfo.exp;
        this.deckCost = userinfo.deckCost;
        this.twitterName = userinfo.twitterName;
        this.facebookName = userinfo.facebookName;
        this.storageCnt = userinfo.storageCnt;
        this.orbCnt = userinfo.orbCnt;
        this.inviteId = userinfo.inviteId;
        this.hp = userinfo.hp;
        this.mp = userinfo.mp;
        this.nextExp = userinfo.nextExp;
        this.friends = userinfo.friends;
        this.maxFriends = userinfo.maxFriends;
        this.maxActPt = userinfo.maxActPt;
        this.gradeId = userinfo.gradeId;
        this.affiliation = userinfo.affiliation;
        this.eventPt = userinfo.eventPt;
        this.userCode = userinfo.userCode;
        this.comment = userinfo.comment;
        // Parsed here, but replaced further down when act points are full.
        this.actRecoveryTime = TDTimeUtil.ParseExact(userinfo.actRecoveryTime);
        this.nextBtTime = TDTimeUtil.ParseExact(userinfo.nextBtTime);
        this.battlePt = userinfo.battlePt;
        this.ruru = userinfo.ruru;
        this.nakamapId = userinfo.nakamapId;
        this.bribetor = userinfo.bribetor;
        // Server flags are ints: affiliationChange counts as changed only when it is exactly 1,
        // while any nonzero reviewFlag counts as reviewed.
        this.isAffiliationChanged = (userinfo.affiliationChange == 1);
        this.isReviewed = (userinfo.reviewFlag != 0);
        
        // Effects
        if (userinfo.effects != null)
        {
            // Clearing before adding makes the list mirror the reply: an empty array removes all
            // effects, while a null array keeps the current ones.
            effects.Clear ();
            foreach (ProtocolStruct.UserEffect e in userinfo.effects)
            {
                effects.Add (new TDUserEffectData (e));
            }
        }

        // チュートリアル進捗度（ 10が最終 ）
        if (TDSystemSetting.instance.passTutorial)
        {
            // The passTutorial setting forces the tutorial to count as finished, whatever the
            // server sent.
            this.tutorialStep = TDTutorialStep.Finished;
        }
        else
        {
            // A server step at or past Finished is clamped to Finished, so this path never stores
            // a value beyond it; smaller values are cast as they are.
            this.tutorialStep = (TDTutorialStep)((userinfo.tutorialStep >= (int)TDTutorialStep.Finished) ? (int)TDTutorialStep.Finished : userinfo.tutorialStep);
        }

        // アクトが全快だったらリセットする
        if (this.actPt >= this.maxActPt)
        {
            // When act points are at or above the maximum, the recovery time becomes the current
            // system date, overriding the value parsed above.
            this.actRecoveryTime = TDDataManager.instance.systemData.currentSystemDate;
        }
        // レイド情報をセット
        if (userinfo.raidPointData != null)
        {
            // Raid points are handed to the shared raid data along with the system date.
            TDDataManager.instance.raidData.SetPointData (TDDataManager.instance.systemData.date, userinfo.raidPointData);
        }
        
        // Raised last, after every field including tutorialStep and effects is set, so listeners
        // read the finished profile; this method does not touch cards or items.
        if (this.onUpdateUserInfo != null)
        {
            this.onUpdateUserInfo();
        }
    }
    
    /// <summary>
    /// ログインレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetLoginResponse(ProtocolService.LoginService service)
    {
        // A null response changes nothing; otherwise the whole card and item inventory is rebuilt
        // from the reply.
        if (service.response != null)
        {
            ProtocolStruct.UserInfo userInfo = service.response.userInfo;
            // SetUserInfo raises onUpdateUserInfo at its end, which happens before the card and
            // item lists below are rebuilt. The act recovery time it sets is later overwritten
            // from the response itself.
            this.SetUserInfo (userInfo);
            // Clearing cards, deck and leader first lets the loop recreate deck membership from
            // scratch; a card with no deck flag ends up only in cardData.
            this.cardData.Clear ();
            this.deckData.Clear ();
            this.leaderCard = null;
            // Each card goes into cardData; if isInDeck, it also becomes leaderCard when isLeader,
            // or joins deckData otherwise. If several cards are leaders, the last one wins.
            foreach (ProtocolStruct.CardInfo current in service.response.cards)
            {
                TDCardData tDCardData = new TDCardData (current);
                if (tDCardData.isInDeck ())
                {
                    if (tDCardData.isLeader ())
                    {
                        this.leaderCard = tDCardData;
                    }
                    else
                    {
                        this.deckData.Add (tDCardData);
                    }
                }
                this.cardData.Add (tDCardData);
            }
            // Emptying itemData before GetItem makes the counts equal the reply's totals; without
            // it GetItem would add them to the old counts.
            this.itemData.Clear ();
            foreach (ProtocolStruct.ItemInfo current2 in service.response.items)
            {
                this.GetItem (current2.itemId, current2.itemCnt);
            }
            // ハート情報
            this.actRecoveryTime = TDTimeUtil.ParseExact(service.response.actRecoveryTime);
            // Registration needs both nakamap values non-empty; param1 is passed first and param0
            // second.
            if (nakamapId != null && !(string.IsNullOrEmpty(nakamapId.param0)) && !(string.IsNullOrEmpty(nakamapId.param1)))
            {
                TDNativePlugin.registLobi(nakamapId.param1, nakamapId.param0);
            }
            // cancelAllNotification runs on every login reply, before the reply's own
            // notifications are scheduled.
            TDNativePlugin.cancelAllNotification("Cancel Notification");
            if (service.response.notify != null)
            {
                SetLocalNotification (service.response.notify);
            }
        }
    }
    
    /// <summary>
    /// Schedules each entry in order through the single-entry overload; SetLoginResponse checks the
    /// array for null before calling.
    /// </summary>
    public void SetLocalNotification(ProtocolStruct.NotifyInfo[] infos)
    {
        foreach (var info in infos)
        {
            SetLocalNotification(info);
        }
    }

    /// <summary>
    /// Passes the message and date strings unchanged to the native plugin.
    /// </summary>
    public void SetLocalNotification(ProtocolStruct.NotifyInfo info)
    {
        TDNativePlugin.localNotification(info.message, info.date);
    }
    
    /// <summary>
    /// 鯖移行レスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetRegistryUserResponse(ProtocolService.RegistryUser service)
    {
        Debug.LogWarning("SetRegistryUserResponse");
        if (service.response != null)
        {
            // Only status 0 applies the reply; any other status leaves all data and the stored id
            // unchanged.
            if (service.response.status == 0)
            {
                //　ユーザー情報セット
                ProtocolStruct.UserInfo userInfo = service.response.userInfo;
                this.SetUserInfo (userInfo);
                
                // カード情報の取得
                this.cardData.Clear ();
                this.deckData.Clear ();
                this.leaderCard = null;
                foreach (ProtocolStruct.CardInfo current in service.response.cards)
                {
                    TDCardData tDCardData = new TDCardData (current);
                    if (tDCardData.isInDeck ())
                    {
                        if (tDCardData.isLeader ())
                        {
                            this.leaderCard = tDCardData;
                        }
                        else
                        {
                            this.deckData.Add (tDCardData);
                        }
                    }
                    this.cardData.Add (tDCardData);
                }
                // アイテム情報の取得
                foreach (ProtocolStruct.ItemInfo current2 in service.response.items)
                {
                    // itemData is not cleared before this loop, so each count is added to whatever
                    // the matching entry already holds.
                    this.GetItem (current2.itemId, current2.itemCnt);
                }
                // ユーザーID取得
                this.userId = service.userId;
                // The id comes from the service object rather than its response, and is saved to
                // PlayerPrefs at once so the next LoadPlayerPrefs picks it up.
                PlayerPrefs.SetString (TDPlayerPrefKey.userId, this.userId.ToString ());
                PlayerPrefs.Save ();
                // nakamap
                if (nakamapId != null && !(string.IsNullOrEmpty(nakamapId.param0)) && !(string.IsNullOrEmpty(nakamapId.param1)))
                {
                    TDNativePlugin.registLobi(nakamapId.param1, nakamapId.param0);
                }
            }
        }
    }
    
    /// <summary>
    /// チェインのレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetRalbenorChainResponse(ProtocolService.RalbenorChain service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // The new id is taken from the response and written to PlayerPrefs immediately;
                // nothing else in the user data changes.
                this.userId = service.response.userId;
                PlayerPrefs.SetString (TDPlayerPrefKey.userId, this.userId.ToString ());
                PlayerPrefs.Save ();
            }
        }
    }
    
    /// <summary>
    /// デッキ作成のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetCreateDeckResponse(ProtocolService.CreateDeck service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // 以前のデッキのカードを除去する
                if (this.leaderCard != null)
                {
                    // The current leader loses its role and deck, whatever deck id the reply
                    // names.
                    this.leaderCard.role = 0;
                    this.leaderCard.deckId = 0;
                }
                
                // Only deck members whose deckId matches the reply's are reset; the others keep
                // their role and deckId but still leave deckData when it is cleared below.
                foreach (TDCardData tDCardData in this.deckData)
                {
                    if (tDCardData.deckId == service.response.deckId)
                    {
                        tDCardData.role = 0;
                        tDCardData.deckId = 0;
                    }
                }
                // デッキクリア
                this.deckData.Clear ();
                
                // 新しいデッキを登録する
                foreach (ProtocolStruct.DeckCard deckCard in service.response.cards)
                {
                    // Each listed seqId is looked up in cardData, so deck entries are the same
                    // objects as the owned cards. Role 1 makes the card the leader; any other role
                    // puts it in deckData.
                    TDCardData tDCardData2 = this.cardData.Find((TDCardData o) => o.seqId == deckCard.seqId);
                    tDCardData2.role = deckCard.role;
                    if (deckCard.role == 1)
                    {
                        this.leaderCard = tDCardData2;
                    }
                    else
                    {
                        this.deckData.Add (tDCardData2);
                    }
                    // Every listed card, leader included, gets the reply's deckId.
                    tDCardData2.deckId = service.response.deckId;
                }
            }
        }
    }
    
    /// <summary>
    /// カード合成のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetMixingCardResponse(ProtocolService.MixingCard service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // vm is replaced with the server's remaining amount.
                this.vm = service.response.vm;
                // The fused card arrives as a new object and replaces the old one, matched by
                // seqId, in deckData and cardData.
                TDCardData tDCardData = new TDCardData (service.response.card);
                if (tDCardData.isInDeck ())
                {
                    if (tDCardData.isLeader ())
                    {
                        // A leader result only replaces leaderCard; deckData is not searched,
                        // because the leader is kept out of it.
                        this.leaderCard = tDCardData;
                    }
                    else
                    {
                        // Removing by seqId before adding keeps one deck entry per card.
                        TDCardData item = this.deckData.Find((TDCardData o) => o.seqId == tDCardData.seqId);
                        this.deckData.Remove (item);
                        this.deckData.Add (tDCardData);
                    }
                }
                TDCardData item2 = this.cardData.Find((TDCardData o) => o.seqId == tDCardData.seqId);
                this.cardData.Remove (item2);
                this.cardData.Add (tDCardData);
                // Each material seqId is removed from cardData; deckData and leaderCard are not
                // checked for materials.
                foreach (int id in service.response.matIds)
                {
                    item2 = this.cardData.Find((TDCardData o) => o.seqId == id);
                    this.cardData.Remove (item2);
                }
            }
        }
    }
    
    /// <summary>
    /// カード進化のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetRevolutionCardResponse(ProtocolService.EvolutionCard service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // The card is replaced as in SetMixingCardResponse, but vm is left alone and only
                // the one material matId is removed.
                TDCardData tDCardData = new TDCardData (service.response.card);
                if (tDCardData.isInDeck ())
                {
                    if (tDCardData.isLeader ())
                    {
                        this.leaderCard = tDCardData;
                    }
                    else
                    {
                        TDCardData item = this.deckData.Find((TDCardData o) => o.seqId == tDCardData.seqId);
                        this.deckData.Remove (item);
                        this.deckData.Add (tDCardData);
                    }
                }
                TDCardData item2 = this.cardData.Find((TDCardData o) => o.seqId == tDCardData.seqId);
                this.cardData.Remove (item2);
                this.cardData.Add (tDCardData);
                item2 = this.cardData.Find((TDCardData o) => o.seqId == service.response.matId);
                this.cardData.Remove (item2);
            }
        }
    }
    
    // カードスキル習得セット
    public void SetLearnCardSkillResponse(ProtocolService.LearnCardSkill service)
    {
        // Spends one of the used item: its count drops by one, and the entry is removed at 0 or
        // below, so this path leaves no empty stacks.
        if (service.response != null && service.response.status == 0)
        {
            var item = this.itemData.Find((TDItemData o) => o.itemId == service.response.itemId);
            if (item != null)
            {
                item.itemCnt--;
                if (item.itemCnt <= 0)
                {
                    this.itemData.Remove (item);
                }
            }
            var card = this.cardData.Find((TDCardData o) => o.seqId == service.response.seqId);
            if (card != null)
            {
                // A seqId that is not owned is skipped.
                card.learnSkill (service.response.skillId);
            }
        }
    }
    
    /// <summary>
    /// ルル加算のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetAddRuruResponse(ProtocolService.TransformCard service)
    {
        // Adds f to the reply's ruru and stores the sum both back into the reply and into ruru.
        // This method checks neither a null response nor the status.
        ruru = service.response.ruru += f;
        
        // Listed cards are removed from cardData only.
        foreach (int id in service.response.cards)
        {
            var item = this.cardData.Find((TDCardData o) => o.seqId == id);
            this.cardData.Remove (item);
        }
    }
    
    /// <summary>
    /// ルル変換（カード消去）のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetTransformCardResponse(ProtocolService.TransformCard service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // ruru is replaced with the server's total, then each listed card leaves cardData;
                // deckData and leaderCard are not updated here.
                ruru = service.response.ruru;
                
                foreach (int id in service.response.cards)
                {
                    var item = this.cardData.Find((TDCardData o) => o.seqId == id);
                    this.cardData.Remove (item);
                }
            }
        }
    }
    /// <summary>
    /// カード売却のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetSellCardResponse(ProtocolService.SellCard service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // vm is replaced with the server's amount; sold cards leave cardData only.
                this.vm = service.response.vm;
                foreach (int id in service.response.cards)
                {
                    var item = this.cardData.Find((TDCardData o) => o.seqId == id);
                    this.cardData.Remove (item);
                }
            }
        }
    }
    
    /// <summary>
    /// クエスト開始のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetStartQuestResponse(ProtocolService.StartQuestService service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // Only the recovery time is refreshed here.
                this.actRecoveryTime = TDTimeUtil.ParseExact(service.response.actRecoveryTime);
            }
        }
    }
    
    /// <summary>
    /// クエスト終了のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void setFinishQuestResponse(ProtocolService.FinishQuestService service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                ProtocolStruct.UserInfo userInfo = service.response.userInfo;
                // SetUserInfo raises onUpdateUserInfo here, before the cards and items below are
                // added.
                this.SetUserInfo (userInfo);
                
                // Cards are appended to the existing lists without clearing them or checking
                // seqId, with the same deck routing as at login.
                foreach (ProtocolStruct.CardInfo current in service.response.cards)
                {
                    TDCardData tDCardData = new TDCardData (current);
                    if (tDCardData.isInDeck ())
                    {
                        if (tDCardData.isLeader ())
                        {
                            this.leaderCard = tDCardData;
                        }
                        else
                        {
                            this.deckData.Add (tDCardData);
                        }
                    }
                    this.cardData.Add (tDCardData);
                }
                
                foreach (ProtocolStruct.ItemInfo current2 in service.response.getItems)
                {
                    this.GetItem (current2.itemId, current2.itemCnt);
                }

                // Only item rewards from stageRewards are applied; other reward types are skipped
                // here.
                if (service.response.stageRewards != null)
                {
                    foreach (ProtocolStruct.stageRewards current3 in service.response.stageRewards)
                    {
                        RewardType rewardType = (RewardType)current3.type;
                        if (rewardType == RewardType.Item)
                        {
                            this.GetItem (current3.reward, current3.count);
                        }
                    }
                }

                // Reward cards go through the same deck routing as above.
                if (service.response.stageRewardCards != null)
                {
                    foreach (ProtocolStruct.CardInfo current4 in service.response.stageRewardCards)
                    {
                        TDCardData tDCardData2 = new TDCardData (current4);
                        if (tDCardData2.isInDeck ())
                        {
                            if (tDCardData2.isLeader ())
                            {
                                this.leaderCard = tDCardData2;
                            }
                            else
                            {
                                this.deckData.Add (tDCardData2);
                            }
                        }
                        this.cardData.Add (tDCardData2);
                    }
                }
                // Raid outbreak info is passed to the shared raid data as received.
                TDDataManager.instance.raidData.SetOutbreakInfo (service.response.raidOutbreakInfo);
            }
        }
    }
    
    /// <summary>
    /// クエスト終了のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void setFinishEndlessQuestResponse(ProtocolService.FinishEndlessQuest service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                ProtocolStruct.UserInfo userInfo = service.response.userInfo;
                this.SetUserInfo (userInfo);

                // Card and item handling matches setFinishQuestResponse.
                foreach (ProtocolStruct.CardInfo current in service.response.cards)
                {
                    TDCardData tDCardData = new TDCardData (current);
                    if (tDCardData.isInDeck ())
                    {
                        if (tDCardData.isLeader ())
                        {
                            this.leaderCard = tDCardData;
                        }
                        else
                        {
                            this.deckData.Add (tDCardData);
                        }
                    }
                    this.cardData.Add (tDCardData);
                }
                
                foreach (ProtocolStruct.ItemInfo current2 in service.response.getItems)
                {
                    this.GetItem (current2.itemId, current2.itemCnt);
                }

                // Progress rewards are applied only when an endless session is current; without
                // one, item rewards in the list are not added either.
                if (service.response.progressRewards != null)
                {
                    var currentEndless = TDDataManager.instance.currentEndlessData;
                    if (currentEndless != null)
                    {
                        foreach (ProtocolStruct.ProgressRewards current3 in service.response.progressRewards)
                        {
                            RewardType rewardType = (RewardType)current3.type;
                            if (rewardType == RewardType.Item)
                            {
                                this.GetItem (current3.reward, current3.count);
                            }

                            // Each reward id is reported to the current endless data, whatever its
                            // type.
                            currentEndless.GetReward(current3.rewardId);
                        }
                    }
                }
                
                if (service.response.progressRewardCards != null)
                {
                    foreach (ProtocolStruct.CardInfo current4 in service.response.progressRewardCards)
                    {
                        TDCardData tDCardData2 = new TDCardData (current4);
                        if (tDCardData2.isInDeck ())
                        {
                            if (tDCardData2.isLeader ())
                            {
                                this.leaderCard = tDCardData2;
                            }
                            else
                            {
                                this.deckData.Add (tDCardData2);
                            }
                        }
                        this.cardData.Add (tDCardData2);
                    }
                }
                TDDataManager.instance.raidData.SetOutbreakInfo (service.response.raidOutbreakInfo);
            }
        }
    }
    
    /// <summary>
    /// カオスチャレンジスタートのレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetStartEndlessQuestResponse(ProtocolService.StartEndlessQuest service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // Only the recovery time is refreshed, as when a normal quest starts.
                this.actRecoveryTime = TDTimeUtil.ParseExact(service.response.actRecoveryTime);
            }
        }
    }

    /// <summary>
    /// レイドバトルのレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetRaidBattleResponse(ProtocolService.RaidBattleService service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                ProtocolService.RaidBattleService.Response res = service.response;
                // A raid battle reply updates profile fields through SetUserInfo, which also
                // passes any raid points on.
                SetUserInfo(res.userInfo);
            }
        }
    }
    
    /// <summary>
    /// レイド報酬受け取りのレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetRaidGetRewardResponse(ProtocolService.RaidGetRewardsService service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                ProtocolService.RaidGetRewardsService.Response res = service.response;
                // Reward collection likewise updates only what SetUserInfo covers.
                SetUserInfo(res.userInfo);
            }
        }
    }
    
    /// <summary>
    /// 訓練戦のレスポンスセット.
    /// </summary>
    /// <param name="response">Response.</param>
    public void SetDominionBattleResponse(ProtocolService.DominionBattle.Response response)
    {
        // Takes the response directly, with no status check; vm grows by getVm while nextBtTime is
        // replaced.
        this.vm += response.getVm;
        this.nextBtTime = TDTimeUtil.ParseExact(response.nextBtTime);
        TDDataManager.instance.raidData.SetOutbreakInfo(response.raidOutbreakInfo);
    }
    
    public void SetPaymentCompleteResponse(ProtocolService.PaymentComplete service)
    {
        if (service != null)
        {
            if (service.response != null)
            {
                if (service.response.status == 0)
                {
                    // orbCnt becomes the absolute total; the event is raised here because this
                    // method does not go through SetUserInfo.
                    this.orbCnt = service.response.orb;
                    if (this.onUpdateUserInfo != null)
                    {
                        this.onUpdateUserInfo();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// 即時効果所持済み状態に遷移する時のレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetBuyImmediateEffectResponse(ProtocolService.BuyImmediateEffect service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                if (service.response.userInfo != null)
                {
                    this.SetUserInfo(service.response.userInfo);
                }
            }
        }
    }
    
    /// <summary>
    /// アイテム購入
    /// </summary>
    /// <param name="service">Service.</param>
    /// <param name="itemMap">Item map.</param>
    public TDItemData SetBuyShopItemOneResponse(ProtocolService.BuyShopItemOne service, ItemMap itemMap)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // buyType 0 spends vm and 1 spends orbs; any other type charges nothing locally.
                // The price is cast to int and charged to TDDataManager.instance.userData, which
                // need not be this object.
                if (itemMap.buyType == 0)   // vm払い
                {
                    TDDataManager.instance.userData.vm -= (int)itemMap.buyPrice;
                }
                else if (itemMap.buyType == 1)  // 玉払い
                {
                    TDDataManager.instance.userData.orbCnt -= (int)itemMap.buyPrice;
                }
                // The bought item is keyed by the reply's shopId and cnt and merged into itemData
                // by GetItem.
                var item = GetItem(service.response.buyInfo.shopId, service.response.buyInfo.cnt);
                if (onUpdateUserInfo != null)
                {
                    onUpdateUserInfo ();
                }
                return item;
            }
        }
        // Returns null on a null response or nonzero status, with nothing charged.
        return null;
    }
    
    public void UpdateByRemainCash(ProtocolService.RemainCash cash)
    {
        // The cash value replaces the current total: type 1 sets friendPt, 2 orbCnt, 3 eventPt and
        // 4 livePt; other types change nothing.
        switch (cash.type)
        {
        case 1:
            this.friendPt = cash.cash;
            break;
        case 2:
            this.orbCnt = cash.cash;
            break;
        case 3:
            this.eventPt = cash.cash;
            break;
        case 4:
            this.livePt = cash.cash;
            break;
        }
    }
    
    /// <summary>
    /// ツモワカガチャレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetPlayFriendshipGacyaResponse(ProtocolService.PlayFriendshipGacya service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // Drawn cards are added to cardData only, without deck routing; the remaining
                // currency is then set from the reply and listeners are notified.
                foreach (ProtocolStruct.CardInfo current in service.response.cardInfo)
                {
                    TDCardData data = new TDCardData (current);
                    cardData.Add (data);
                }
                UpdateByRemainCash(service.response.remainCash);
                if (this.onUpdateUserInfo != null)
                {
                    onUpdateUserInfo ();
                }
            }
        }
    }
    
    /// <summary>
    /// 玉ガチャレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetPlayPayGacyaResponse(ProtocolService.PlayPayGacya service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // Same steps as the friendship gacha.
                foreach (ProtocolStruct.CardInfo current in service.response.cardInfo)
                {
                    TDCardData data = new TDCardData (current);
                    cardData.Add (data);
                }
                UpdateByRemainCash(service.response.remainCash);
                if (this.onUpdateUserInfo != null)
                {
                    onUpdateUserInfo ();
                }
            }
        }
    }
    
    /// <summary>
    /// ステップアップガチャレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetPlayStepupGacyaResponse(ProtocolService.PlayStepupGacha service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // Same steps as the friendship gacha.
                foreach (ProtocolStruct.CardInfo current in service.response.cardInfo)
                {
                    TDCardData data = new TDCardData (current);
                    cardData.Add (data);
                }
                UpdateByRemainCash(service.response.remainCash);
                if (this.onUpdateUserInfo != null)
                {
                    onUpdateUserInfo ();
                }
            }
        }
    }

    /// <summary>
    /// イベントガチャレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetPlayEventGacyaResponse(ProtocolService.PlayEventGacya service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // Same steps as the friendship gacha.
                foreach (ProtocolStruct.CardInfo current in service.response.cardInfo)
                {
                    TDCardData data = new TDCardData (current);
                    cardData.Add (data);
                }
                UpdateByRemainCash(service.response.remainCash);
                if (this.onUpdateUserInfo != null)
                {
                    onUpdateUserInfo ();
                }
            }
        }
    }
    
    /// <summary>
    /// プレゼント受け取りレスポンスセット
    /// </summary>
    /// <param name="service">Service.</param>
    public void SetReceivePresentResponse(ProtocolService.ReceivePresent service)
    {
        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                // Present amounts are added to the current totals, not assigned. livePt is added
                // only when positive, while the other amounts are added even when zero or
                // negative.
                this.vm += service.response.vm;
                this.orbCnt += service.response.orbCnt;
                this.friendPt += service.response.friendPt;
                this.eventPt += service.response.eventPt;
                if (service.response.livePt > 0)
                {
                    this.livePt += service.response.livePt;
                }
                // Cards go to cardData without deck routing; items merge through GetItem.
                foreach (ProtocolStruct.CardInfo current in service.response.cardInfo)
                {
                    TDCardData item = new TDCardData (current);
                    this.cardData.Add (item);
                }
                foreach (ProtocolStruct.ItemInfo current2 in service.response.itemInfo)
                {
                    this.GetItem (current2.itemId, current2.itemCnt);
                }
                if (this.onUpdateUserInfo != null)
                {
                    onUpdateUserInfo ();
                }
            }
        }
    }
    
    public void SetReceiveNakamapChain(ProtocolService.NakamapChain service)
    {
        if (service != null)
        {
            if (service.response != null)
            {
                if (service.response.status == 0)
                {
                    // Sets chain to 1 on the current nakamapId.
                    nakamapId.chain = 1;
                }
            }
        }
    }

    /// <summary>
    /// アプシリ使用レスポンスセット.
    /// </summary>
    /// <param name="service">Service.</param>
    public string setUseAppserialResponse(ProtocolService.UseAppserial service)
    {
        // Stays empty when the reply is missing, has failed, or carries no rewards.
        string resultString = string.Empty;

        if (service.response != null)
        {
            if (service.response.status == 0)
            {
                if (service.response.rewards != null)
                {
                    foreach (ProtocolStruct.stageRewards current in service.response.rewards)
                    {
                        TDRewardData rewardData = new TDRewardData((RewardType)current.type, current.reward, current.count);
                        if(rewardData != null)
                        {
                            // One line per reward: its full name followed by a fixed suffix and a
                            // newline, so two rewards give two lines.
                            resultString += (rewardData.GetFullName() + "を獲得しました\n");
                        }

                        RewardType rewardType = (RewardType)current.type;
                        // Only item rewards change local data here; the text line is written for
                        // every type.
                        if (rewardType == RewardType.Item)
                        {
                            TDItemData item = this.GetItem(current.reward, current.count);
                        }
                    }
                }

                if (service.response.rewardCards != null)
                {
                    foreach (ProtocolStruct.CardInfo current in service.response.rewardCards)
                    {
                        var card = new TDCardData(current);
                        if (card != null)
                        {
                            // Reward cards use the same deck routing as the quest handlers.
                            if (card.isInDeck ())
                            {
                                if (card.isLeader ())
                                {
                                    this.leaderCard = card;
                                }
                                else
                                {
                                    this.deckData.Add (card);
                                }
                            }
                            this.cardData.Add (card);
                        }
                    }
                }
            }
        }
        return resultString;
    }
}
