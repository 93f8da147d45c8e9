/*
 * A single-instance MonoBehaviour that keeps the client's copy of game state and fills it from
 * server responses. Awake registers the first instance and creates the sub-data objects, and any
 * later instance destroys itself. The login response reloads map files through a temporary
 * TDMapLoader, which writes each map's timestamp back here. The stored timestamps are later sent
 * out again through the getMapTimestamps methods. The app-serial flow is a coroutine that calls a
 * native plugin and waits on fields shared with a native callback. It then sends the completed
 * serials to the server and reports the reply to a caller-supplied target through SendMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TDDataManager : MonoBehaviour
{
	// 遅延させたいプロトコルイベント処理を持っているクラスに付加する優先度のオフセット
	public static readonly int ProtocolMessagePriority = 1000;

	public static readonly long NextAssistDisableDuration = 10800L;	// three hours

	/// <summary>
	/// Set by the first Awake and cleared by that same object's OnDestroy. Null before Awake runs
	/// or after the object is gone.
	/// </summary>
	public static TDDataManager instance {
		get;
		private set;
	}
	
	private bool _isInitialized = false;

	//ユーザーデータ
	private TDUserData _userData = null;

	private List<TDFeedData> _feedData = new List<TDFeedData>();
	private List<TDEventData> _eventData = new List<TDEventData>();
	private List<ProtocolStruct.StageInfo> _stagesMaster = new List<ProtocolStruct.StageInfo>();
	private List<ProtocolStruct.AppserialInfo> _appserialData = new List<ProtocolStruct.AppserialInfo>();
	/// <summary>
	/// Maps a map file name to the last timestamp written by TDMapLoader.UpdateMapFiles through
	/// UpdateTimestamp.
	/// </summary>
	private Dictionary<string, string> _timestamps = new Dictionary<string, string>();

	public Dictionary<string, string> appSerialQuery = new Dictionary<string, string>();
	private GameObject appSerialTarget;
	private string appSerialMethodName = string.Empty;
	/// <summary>
	/// waitforResponse, resultCode and response are shared between the UpdateAppserialStatus
	/// coroutine and the OnReceiveUseserial native callback, so only one serial can be in flight at
	/// a time.
	/// </summary>
	private bool waitforResponse;
	private int resultCode;
	private string response = string.Empty;

	//マイページ情報
	public int numPresent = 0;
	public int shoshinsya = 0;					//始めた日からのログイン回数
	public int loginBonus = 0;
	public int friendReq = 0;
	public int numScenario = 0;
	public int numRaid = 0;
	public int numRelief = 0;
	public int numCollabo = 0;
	public string copySerialCode;	//コピーしてきた引継ぎパスワード
	public int numMission = 0;	//ミッション
	public int numPossessItem = 0;	//アイテムもってスキル
	public int topEventId = 0;

	private List<ProtocolStruct.missionPanel> _missionPanel = new List<ProtocolStruct.missionPanel>();
	public List<ProtocolStruct.missionPanel> _missionMaster{
		get { return _missionPanel; } }
	public int numInfomation { get; set; }
	public int numEndlessQuest { get; set; }
	public EndlessQuestType currentEndlessType { get; set; }

	public List<TDEndlessData> endlessData{ get; set; }
	public TDEndlessData currentEndlessData{ get; set; }
	public DateTime endlessDateTime { get; set; }

	public string currentserverVer{ get; set; }

	private bool _isPending = false;
	
	private bool _isPlayedStartUpVoice = false;

	//オプション
	public ProtocolService.OptionUpdateSettingsService.OptionSetting optionSetting;


	/// <summary>
	/// マイページ情報からタイムスタンプ情報を更新する
	/// </summary>
	public void UpdateTimestamp(string name, string timestamp)
	{
		// Works as an upsert: a second call with the same name replaces the earlier timestamp.
		if(_timestamps == null)
		{
			_timestamps = new Dictionary<string, string>();
		}

		if(!_timestamps.ContainsKey(name))
		{
			_timestamps.Add(name, timestamp);
		}
		else
		{
			_timestamps[name] = timestamp;
		}
	}

	/// <summary>
	/// 何も読まずに全マップを取得する場合
	/// </summary>
	public ProtocolStruct.MapInfo[] getAllMapTimestamps()
	{
		// Adds a loader component only to read its table of known map names, then removes it.
		// Every known map is listed, with an empty timestamp where none was recorded, and data is
		// always empty.
		TDMapLoader loader = gameObject.AddComponent<TDMapLoader>();
		Dictionary<string, TDMapLoader.MapFileFormat> dic = loader.formats;
		
		ProtocolStruct.MapInfo[] mapInfo = new ProtocolStruct.MapInfo[dic.Count];
		int index = 0;
		foreach(KeyValuePair<string, TDMapLoader.MapFileFormat> items in dic)
		{
			if(dic != null) {
				mapInfo[index] = new ProtocolStruct.MapInfo();
				mapInfo[index].name = items.Key;
				if(_timestamps.ContainsKey(items.Key))
				{
					mapInfo[index].timestamp = _timestamps[items.Key];
				}
				else
				{
					mapInfo[index].timestamp = string.Empty;
				}
				mapInfo[index].data = string.Empty;
			}
			index++;
		}
		Destroy(loader);
		return mapInfo;
	}

	/// <summary>
	/// データマネージャーが保持する必要なマップのタイムスタンプ情報を取得する
	/// </summary>
	/// <returns>The map timestamps.</returns>
	/// <param name="names">Names.</param>
	public ProtocolStruct.MapInfo[] getMapTimestamps(params string[] names)
	{
		// Output keeps the order of names, including duplicates. An empty argument list gives an
		// empty array.
		ProtocolStruct.MapInfo[] mapInfo = new ProtocolStruct.MapInfo[names.Length];
		
		for(int i = 0; i < names.Length; ++i)
		{
			mapInfo[i] = new ProtocolStruct.MapInfo();
			mapInfo[i].name = names[i];
			if(_timestamps.ContainsKey(names[i]))
			{
				mapInfo[i].timestamp = _timestamps[names[i]];
			}
			else
			{
				mapInfo[i].timestamp = string.Empty;
			}
			mapInfo[i].data = string.Empty;
		}
		return mapInfo;
	}

	/// <summary>
	/// 読み込み中か
	/// </summary>
	public bool isLoading {
		get;
		private set;
	}

	/// <summary>
	/// ロード完了
	/// </summary>
	public bool isInitialized {
		get { return _isInitialized; }
	}

	/// <summary>
	/// ユーザーデータを参照
	/// </summary>
	public TDUserData userData {
		get { return _userData; }
	}

	/// <summary>
	/// お知らせデータを参照
	/// </summary>
	public List<TDFeedData> feedData {
		get { return _feedData; }
	}

	/// <summary>
	/// イベントデータを参照
	/// </summary>
	public List<TDEventData> eventData {
		get { return _eventData; }
	}

	public List<ProtocolStruct.StageInfo> stagesMaster {
		get { return _stagesMaster; }
	}

	public List<ProtocolStruct.AppserialInfo> appserialData {
		get { return _appserialData; }
	}

	/// <summary>
	/// システムデータを参照
	/// </summary>
	public TDSystemData systemData {
		get;
		private set;
	}

	public TDRaidData raidData {
		get;
		private set;
	}

	public TDGachaData gachaData {
		get;
		private set;
	}
	
	public TDShopData shopData {
		get;
		private set;
	}
	
	public TDPossessedItemsData possessedItemsData {
		get;
		private set;
	}

	public TDSceneId callerItemSceneId {
		get;
		set;
	}
	
	public TDProductItemsData productItemsData {
		get;
		private set;
	}

	public TDMissionData missionData {
		get;
		private set;
	}

	public TDMissionComplete missionComplete {
		get;
		private set;
	}

	public TDCardTransform cardTransform {
		get;
		private set;
	}
	
	public TDRewardData rewardData {
		get;
		private set;
	}


	public bool isPending
	{
		get { return _isPending; }
		set { _isPending = value; }
	}

	public bool isPlayedStartUpVoice {
		get { return _isPlayedStartUpVoice; }
		set { _isPlayedStartUpVoice = value; }
	}


	void Awake()
	{
		// A second manager destroys its whole GameObject and returns, so the first instance and
		// its data stay in place.
		if(instance == null)
		{
			instance = this;

			isLoading = false;
			systemData = new TDSystemData();
			_userData = new TDUserData();
			raidData = new TDRaidData();
			gachaData = new TDGachaData();
			shopData = new TDShopData();
			missionData = new TDMissionData();
			missionComplete = new TDMissionComplete();
			cardTransform = new TDCardTransform();
			possessedItemsData = new TDPossessedItemsData();
			productItemsData = new TDProductItemsData();
			callerItemSceneId = TDSceneId.None;
			currentEndlessData = null;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
	}

	void OnDestroy()
	{
		// The check stops a destroyed duplicate from clearing the live instance.
		if(instance == this)
		{
			instance = null;
		}
	}

	void Start()
	{
		CommonDebug.Log("データマネージャーの初期化を開始します");
		CommonDebug.Log("データマネージャーの初期化が完了しました");
	}

	/// <summary>
	/// Returns the Coroutine so a caller can yield on it until the application map has loaded.
	/// </summary>
	public Coroutine BeginPreload()
	{
		return StartCoroutine(CoBeginPreLoad());
	}

	IEnumerator CoBeginPreLoad()
	{	
		// ここでは、アプリケーションマップの読み込みを行います。
		//　他の用途でマップの読み込みを行う場合は処理を追加して
		// いくとよいでしょう。

		TDMapLoader loader = gameObject.AddComponent<TDMapLoader>();

		// ロードスタート。
		yield return loader.BeginPreload();

		// The error code is concatenated after a literal "1", so loader code 2004 shows as
		// "ErrorCode:12004". The loader is still destroyed after the dialog.
		if(loader.isError) {
			Debug.Log("CoBeginPreLoad()");
			var errorMessage = "更新數據發生問題。\n遊戲中斷返次登入畫面。\nErrorCode:1" + loader.errorCode + "\n" + loader.errorString;
			TDSceneManager.instance.ShowErrorDialog(errorMessage, "錯誤");
		}

		Destroy(loader);
	}

	/// <summary>
	/// Runs synchronously: each supplied map is parsed before this returns.
	/// </summary>
	public void UpdateMapFiles(ProtocolStruct.MapInfo[] maps)
	{
		TDMapLoader loader = gameObject.AddComponent<TDMapLoader>();
		loader.UpdateMapFiles(maps);

		// On failure this returns before _isInitialized is set, so isInitialized stays false. Here
		// the prefix is "2", so parse error 2001 shows as "ErrorCode:22001".
		if(loader.isError) {
			var errorMessage = "更新數據發生問題。\n遊戲中斷返次登入畫面。\nErrorCode:2" + loader.errorCode + "\n" + loader.errorString;
			TDSceneManager.instance.ShowErrorDialog(errorMessage, "錯誤");
			
			isLoading = false;
			return;
		}
		
		isLoading = false;
		_isInitialized = true;

		Destroy(loader);
	}

	/// <summary>
	/// ログインサービスからレスポンスデータをセット
	/// </summary>
	public void SetLoginResponse(ProtocolService.LoginService service)
	{
		// Drops any endless quest selected before this login.
		currentEndlessData = null;

		// マップロード
		UpdateMapFiles(service.response.maps);

		//システムデータ取得
		var d = systemData.date;
		userData.UpdateChainLoginCount(d);

		//お知らせ
		gMNoticeMessage = service.response.message;

		//Localnotificationの情報セット
		if(service.response.notify != null)
		{
			userData.SetLocalNotification(service.response.notify);
		}

		//ログインボーナス
		loginBonus = service.response.loginBonus;
		
		//ユーザ情報
		userData.SetLoginResponse(service);
				
		//optionSetting
		optionSetting = (ProtocolService.OptionUpdateSettingsService.OptionSetting)service.response.optionSetting;
	}

	/// <summary>
	/// マイページ情報からレスポンスデータをセット
	/// </summary>
	public void SetMyPageInfoResponse(ProtocolService.GetMyPageInfo service)
	{
		// お知らせデータ取得
		ProtocolStruct.Feed[] feeds = service.response.feeds;
		// Feeds and events are rebuilt from scratch each time, so entries the server no longer
		// sends disappear. Both arrays are iterated directly, so a null array throws.
		_feedData.Clear();
		foreach(ProtocolStruct.Feed feed in feeds)
		{
			_feedData.Add(new TDFeedData(feed));
		}

		// イベントデータ取得
		ProtocolStruct.Event[] events = service.response.events;
		_eventData.Clear();
		foreach(ProtocolStruct.Event evt in events)
		{
			_eventData.Add(new TDEventData(evt));
		}

		//ログインボーナス
		loginBonus = service.response.loginBonus;

		numPresent = service.response.numPresent;
		
		//マイページ
		friendReq = service.response.friendReq;

		//シナリオ
		numScenario = service.response.numScenario;
		
		//ユーザ情報
		_userData.SetUserInfo(service.response.userInfo);
		
		//トップのイベントID
		topEventId = service.response.topEventId;
		
		//app連動情報
		_appserialData.Clear();
		ProtocolStruct.AppserialInfo[] appserialInfo = service.response.appserials;
		// Unlike feeds and events, a null serial array is allowed and leaves the list empty.
		if (appserialInfo != null){
			foreach(ProtocolStruct.AppserialInfo info in appserialInfo)
			{
				_appserialData.Add(info);
			}
		}

		//インフォメーション
		numInfomation = service.response.numInfo;

		//ENDLESSQUEST
		if(service.response.endless != null)
		{
			// A missing endless block resets the count to 0 and the type to Endless, so values
			// from an earlier response do not linger.
			numEndlessQuest = service.response.endless.numEndless;
			currentEndlessType = (EndlessQuestType)service.response.endless.questType;
		}
		else
		{
			numEndlessQuest = 0;
			currentEndlessType = EndlessQuestType.Endless;
		}
		
		//RAID情報
		if(service.response.raid != null)
		{
			// A missing raid block resets both counters to 0.
			numRaid = service.response.raid.numRaid;
			numRelief = service.response.raid.numRelief;
		}
		else
		{
			numRaid = 0;
			numRelief = 0;
		}

		//c合作情報
		numCollabo = service.response.numCollabo;
		
		//ミッション情報
		numMission = service.response.numMission;
		
		//アイテムもってスキル情報
		numPossessItem = service.response.numPossessItem;
	}

	// APP連動情報を利用する処理を行う
	public IEnumerator UpdateAppserialStatus(GameObject target, string methodName)
	{
		// Only serials in the Cleared state are sent to the native plugin. They go one at a time
		// because the reply comes back through shared fields.
		List<ProtocolStruct.AppserialData> sendData = new List<ProtocolStruct.AppserialData>();
		foreach(ProtocolStruct.AppserialInfo info in _appserialData)
		{
			if(info != null && info.serialStatus == (int)AppserialStatus.Cleared)
			{
				waitforResponse = true;
				// Passes this object's name so the native side can call OnReceiveUseserial on it.
				// The loop below yields one frame at a time until that callback clears
				// waitforResponse.
				TDNativePlugin.useSerial(info.campKey, info.appSerial, gameObject.name);
				while(waitforResponse)
				{
					yield return 0;
				}

				switch(resultCode)
				{
				case 0:
					// Result 0 with a non-empty reply queues the serial as Complete. Codes 1 and 2
					// and unknown codes show an alert and are not queued.
					if(response != null && response.Length > 0) {
						ProtocolStruct.AppserialData data = new ProtocolStruct.AppserialData();
						data.campKey = info.campKey;
						data.appSerial = info.appSerial;
						data.serialStatus = (int)AppserialStatus.Complete;
						sendData.Add(data);
					}
					break;
				case 1:
					TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動更新失敗。\n" + response, "APP連動");
					break;
				case 2:
					TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動更新失敗。\n" + response, "APP連動");
					break;
				default:
					TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動更新錯誤。\nError Code:1" + response, "APP連動");
					break;
				}
			}
		}

		// When something was queued, the target and method are stored for OnReceiveUseAppserial.
		// Otherwise the target is told at once with a null argument, and a missing receiver is
		// ignored.
		if(sendData.Count > 0) {
			var svc = new ProtocolService.UseAppserial();
			svc.request.appserials = sendData.ToArray();
			appSerialTarget = target;
			appSerialMethodName = methodName;
			TDProtocolManager.AddProtocolListener(svc.protocolId, gameObject, "OnReceiveUseAppserial");
			TDProtocolManager.Request(svc);
		} else {
			if(target != null) {
				target.SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
			}
		}

		yield return 0;
	}

	// BEGIN PROTOCOL RESPONSE METHODS

	void OnReceiveUseAppserial(CommonProtocolEvent prt_event)
	{
		TDProtocolManager.RemoveProtocolListener(gameObject);

		var svc = prt_event.protocolService as ProtocolService.UseAppserial;
		userData.setUseAppserialResponse(svc);

		// Passes the protocol event to the method name saved by UpdateAppserialStatus.
		appSerialTarget.SendMessage(appSerialMethodName, prt_event);
	}

	/// <summary>
	/// Splits the plugin reply by its prefix. For example, "OK success:ABC" gives resultCode 0 and
	/// response "ABC". A fail reply gives 1 with the text after "fail:". An error reply gives 2 and
	/// keeps the whole string. Anything else gives -1.
	/// </summary>
	public void OnReceiveUseserial(string result)
	{
		CommonDebug.Log("OnReceiveUseserial result: " + result);
		// Re-enables user input before the reply is parsed.
		TDSceneManager.instance.BlockControl(false);

		var idx = result.IndexOf("success:");
		if(idx > 0) {
			resultCode = 0;
			response = result.Substring(idx + "success:".Length);
		} else {
			idx = result.IndexOf("fail:");
			if(idx > 0) {
				resultCode = 1;
				response = result.Substring(idx + "fail:".Length);
			} else {
				idx = result.IndexOf("error:");
				if(idx > 0) {
					resultCode = 2;
					response = result;
				} else {
					// An unrecognised reply is reported through the default error case.
					resultCode = -1;
					response = "不明的response";
					Debug.Log("不明的response");
				}
			}
		}
		// Clearing this flag releases the wait loop in UpdateAppserialStatus, which then reads
		// resultCode and response.
		waitforResponse = false;
	}

	/// <summary>
	/// エンドレスクエスト情報ステータスチェック
	/// </summary>
	public void SetEndlessQuestInfoResponse(ProtocolService.GetEndlessQuestInfo service)
	{
		var arg = service.response;

		// A new list replaces the old one on every response.
		endlessData = new List<TDEndlessData>(); 
		
		foreach(ProtocolStruct.EndlessQuestInfo prtcl in arg.questInfo){

			TDEndlessData dat = new TDEndlessData();
			
			dat = new TDEndlessData();			
			dat.questId = prtcl.questId;
			dat.name = prtcl.name;
			dat.roundCount = prtcl.roundCount;
			dat.progressMod = prtcl.progressMod;
			dat.rankingCount = prtcl.rankingCount;
			dat.end_d = prtcl.end_d;
			dat.questType = (EndlessQuestType)prtcl.questType;
			dat.targetID = prtcl.targetID;
			dat.playable = prtcl.playable;	//trueの時のみプレイ可能

			//ユーザ情報
			dat.UpdateEndlessUserInfo(prtcl.endlessUserInfo);

			//クエストに挑戦している合作情報
			if(dat.campaignInfo != null){
				dat.campaignInfo.Clear();
				dat.campaignInfo = null;
			}
			// Copies the protocol arrays into new lists. new List<T> throws if the array is null.
			dat.campaignInfo =  new List<ProtocolStruct.CampaignInfo>(prtcl.campaignInfo);

			//クエストに挑戦している報酬情報
			if(dat.rewardInfo != null){
				dat.rewardInfo.Clear();
				dat.rewardInfo = null;
			}
			dat.rewardInfo =  new List<ProtocolStruct.RewardInfo>(prtcl.rewardInfo);
			dat.UpdateNextReward();

			endlessData.Add(dat);									
		}

		//エンドレスデータmasterチェック
		if(endlessData.Count > 0){
			// The first quest in server order becomes current. With no quests, the previous
			// currentEndlessData is kept.
			currentEndlessData = endlessData[0];	
		}
	}

	public void SetRaidBattleResponse(ProtocolService.RaidBattleService service)
	{
		// Both raid responses update user data first, then refresh raid info against the current
		// system date.
		_userData.SetRaidBattleResponse(service);
		raidData.SetRaidInfo(systemData.date, service.response.raidInfo);
	}

	public void SetRaidGetRewardResponse(ProtocolService.RaidGetRewardsService service)
	{
		_userData.SetRaidGetRewardResponse(service);
		raidData.SetRaidInfo(systemData.date, service.response.raidInfo);
	}

	/// <summary>
	/// Assist needs at least one friend. With no stored date it is enabled. Otherwise it is enabled
	/// once the current system date reaches the stored date: equal ticks give 0 and count as
	/// enabled. An unparsable stored date disables it.
	/// </summary>
	public bool CheckAssistEnabled()
	{
		if(userData != null && userData.friends > 0){
			string nextAssistDate = PlayerPrefs.GetString(TDPlayerPrefKey.assistDate, string.Empty);
			if(nextAssistDate != string.Empty){
				DateTime endDt;
				if(DateTime.TryParse(nextAssistDate, out endDt)){
					long ticks = TDDataManager.instance.systemData.currentSystemDate.Ticks - endDt.Ticks;
					return ticks >= 0;
				}
			}else{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the stored assist date as "yyyy/MM/dd HH:mm:ss", or an empty string if nothing is
	/// stored or it cannot be parsed.
	/// </summary>
	public string GetNextAssistTimeString()
	{
		string nextAssistDate = PlayerPrefs.GetString(TDPlayerPrefKey.assistDate, string.Empty);
		DateTime endDt;
		if(nextAssistDate != string.Empty){
			if(DateTime.TryParse(nextAssistDate, out endDt)){
				return endDt.ToString ("yyyy/MM/dd HH:mm:ss");
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// GMからのお知らせメッセージ
	/// </summary>
	public string gMNoticeMessage{ get; set; }
	/// <summary>
	/// Set by OnReceiveInfoMessage to end the wait in CoGetGMNoticeMessage.
	/// </summary>
	bool isGetGMNoticeMessage = false;

	public Coroutine GetGMNoticeMessage()
	{
		return StartCoroutine(CoGetGMNoticeMessage());
	}

	IEnumerator CoGetGMNoticeMessage()
	{
		// Reset before the request so a flag left true from a previous call does not end the wait
		// early.
		isGetGMNoticeMessage = false;

		
		var svc = new ProtocolService.GetInfoMessage();
		TDProtocolManager.AddProtocolListener(svc.protocolId, gameObject, "OnReceiveInfoMessage");
		TDProtocolManager.Request(svc);
		
		while(!isGetGMNoticeMessage) {
			yield return 0;
		}
	}

	void OnReceiveInfoMessage(CommonProtocolEvent ev)
	{
		var svc = ev.protocolService as ProtocolService.GetInfoMessage;
		TDProtocolManager.RemoveProtocolListener(svc.protocolId, gameObject, "OnReceiveInfoMessage");

		// A non-zero status leaves the message and notifications unchanged, but the flag below is
		// still set so the waiting coroutine finishes.
		if(svc.response.status == 0)
		{
			//GMメッセージ
			gMNoticeMessage = svc.response.message;

			//Localnotificationの情報セット
			if(svc.response.notify != null)
			{
				userData.SetLocalNotification(svc.response.notify);
			}
		}

		isGetGMNoticeMessage = true;
	}
}
