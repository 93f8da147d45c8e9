/*
 * Runs the app-link screen. It fills a table with the data manager's app-link entries, launches
 * linked apps by URL scheme, and drives the serial round trips through the native plugin and the
 * server. Each flow keeps the entry being worked on in currentInfo, because the results arrive
 * later in separate callbacks. On launch, BootAppURLScheme may issue a serial,
 * OnReceiveIssueSerial registers it with the server, and OnReceiveRegistAppserial builds the URL
 * and boots the app. On reward, CheckReward asks the plugin to read the serial, OnReceiveRefSerial
 * sends a Used update, and OnReceiveUseAppserial stores the result and releases currentInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class S134_Appserial : MonoBehaviour
{
	/// <summary>
	/// 起動中のアプリ情報
	/// </summary>
	ProtocolStruct.AppserialInfo currentInfo;
	
	/// <summary>
	/// Table filled in OnStartScene with one row per app-link entry.
	/// </summary>
	public TDUITableContainer	container;
	
	/// <summary>
	/// Clears currentInfo so that no entry is in progress when the scene starts.
	/// </summary>
	void OnStartScene()
	{
		TDDataManager manager = TDDataManager.instance;
		container.SetContents( manager.appserialData.ToArray() );
		currentInfo = null;
	}
	
	void Update ()
	{
	
	}
	
	/// <summary>
	/// アプリ連動ボタンから起動する場合
	/// </summary>
	/// <param name="info">アプリ情報</param>
	public void BootAppURLScheme( ProtocolStruct.AppserialInfo info )
	{
		Debug.Log("BootApplication");
		// Stored before branching because the issue and registration callbacks read the entry from
		// here rather than receiving it back.
		currentInfo = info;
		
		string url = string.Empty;
		if( info.type == (int)AppserialType.Access )
		{
			// アクセス連動は連動先に飛ばすだけ
			url = getURL(info);
			BootApplication(url);
		}
		else
		{
			// シリアル
			if( info.appSerial == null || info.appSerial.Equals(string.Empty) )
			{
				// シリアルが未発行の場合は新規シリアルを発行
				Debug.Log("TDNativePlugin.issueSerial");
				// Nothing is launched here; the launch waits for the issue result in
				// OnReceiveIssueSerial and then for the server registration.
				TDNativePlugin.issueSerial( info.campKey, name );
			}
			else
			{
				// すでにシリアルがある場合は連動先を起動
				url = getURL(info);
				BootApplication(url);
			}
		}
	}
	
	/// <summary>
	/// 新規シリアル発行が完了したタイミングで呼ばれるDelegate.
	/// 連動先を起動する.
	/// </summary>
	/// <param name="result">処理結果</param>
	public void OnReceiveIssueSerial( string result )
	{
		// The result is classified by marker. Any 'success:' gives code 0, with the text after it
		// as the new serial. 'fail:' gives 1 with the text after it, and 'error:' gives 2 with the
		// whole string. Anything else keeps code 3. For example, 'success:AB12' gives code 0 and
		// message 'AB12'. 'fail:' and 'error:' count only when they do not start the string,
		// because those checks use index > 0.
		int code = 3;
		string message = string.Empty;
		
		Debug.Log ("OnReceiveIssueSerial result: " + result);
		// Called on every path, before any alert or request.
		TDSceneManager.instance.BlockControl(false);
		int index = result.IndexOf("success:");
		if (index >= 0){
			code = 0;
			message = result.Substring(index + "success:".Length);
		}
		else{
			index = result.IndexOf("fail:");
			if (index > 0){
				code = 1;
				message = result.Substring(index + "fail:".Length);
			}
			else{
				index = result.IndexOf("error:");
				if (index > 0){
					code = 2;
					message = result;
				}
				else{
					message = "不明的回應返回";
					Debug.Log ("不明なレスポンスが返却されました");
				}
			}
		}
		switch( code )
		{
		case 0:
			{
				// シリアルをもとに連動先を起動を作る
				currentInfo.appSerial = message;
				// Registered before the request is sent and removed again in
				// OnReceiveRegistAppserial.
				TDProtocolManager.AddProtocolListener( ProtocolId.RegistAppserial, gameObject, "OnReceiveRegistAppserial" );
				var protocol = new ProtocolService.RegistAppserial();
				protocol.request.appSerial = message;
				protocol.request.campKey = currentInfo.campKey;
				protocol.request.serialStatus = (int)AppserialStatus.Regist;
				TDProtocolManager.Request( protocol, IndicatorPosition.Center );
			}
			break;
		case 1:
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動更新失敗。\n" + message, "APP連動");
			break;
		case 2:
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動更新失敗。\n" + message, "APP連動");
			break;
		default:
			// Code 3 arrives here, and the fallback message is appended after the code text.
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動處理發生錯誤。\nError Code:2" + message, "APP連動");
			break;
		}
	}
	
	/// <summary>
	/// シリアル登録結果受信時に呼ばれるコールバック.
	/// 連動先を起動する.
	/// 起動結果がNGの場合はストアに遷移させる.
	/// </summary>
	/// <param name="prt_event">Event.</param>
	public void OnReceiveRegistAppserial( CommonProtocolEvent prt_event )
	{
		// 情報をもとにURLを作成して連動先を起動
		TDProtocolManager.RemoveProtocolListener( gameObject );
		var protocol = prt_event.protocolService as ProtocolService.RegistAppserial;
		currentInfo.serialStatus = protocol.request.serialStatus;
		string url = getURL(currentInfo);
		BootApplication(url);
	}
	
	/// <summary>
	/// アプリ起動URLスキームを取得する
	/// </summary>
	/// <returns>文字列</returns>
	/// <param name="info">Info.</param>
	string getURL( ProtocolStruct.AppserialInfo info )
	{
		string url = info.URLScheme + "://bsmo_serial?";
		url += "serial_key=" + info.appSerial + "&camp_key=" + info.campKey;
		return url;
	}
	
	/// <summary>
	/// アプリ起動
	/// </summary>
	/// <param name="url">URLスキーム</param>
	public void BootApplication( string url )
	{
		// A false return is taken as the app being absent, so a yes/no dialog offers the store,
		// and the answer comes back through OnCloseAlertDialog.
		bool result = TDNativePlugin.BootApplication(url);
		// 起動に失敗したので対応ストアに飛ばす
		if( !result )
		{
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.YesNoDialog, "OnCloseAlertDialog", gameObject, "尚未下載連動的APP程式。\n是否去商店下載？\n※下載後請重新啟動遊戲點選連動。", "連動APP未下載");
		}
	}
	
	void OnCloseAlertDialog( Dialog dialog )
	{
		if( dialog == Dialog.YES )
		{
			// Reads the store link from whichever entry currentInfo holds when the dialog closes.
			Application.OpenURL(currentInfo.androidURL);
		}
	}
	
	/// <summary>
	/// シリアル使用達成を試みる.
	/// シリアルをAPPから読み取った際に呼ばれる.
	/// </summary>
	/// <param name="info">アプリ情報</param>
	public void CheckReward( ProtocolStruct.AppserialInfo info )
	{
		// Only a Regist entry with a non-empty serial reaches the plugin read call. Every other
		// case only logs and leaves currentInfo unchanged.
		Debug.Log("CheckReward");
		if( info.serialStatus == (int)AppserialStatus.Regist )
		{
			if( info.appSerial != null)
			{
				if( !info.appSerial.Equals(string.Empty))
				{
					Debug.Log("TDNativePlugin.refSerial");
					currentInfo = info;
					TDNativePlugin.refSerial( info.campKey, info.appSerial, name );
				}
				else
				{
					Debug.Log("Serial is Empty");
				}
			}
			else
			{
				Debug.Log("Serial is NULL");
			}
		}
		else
		{
			Debug.Log("StatusError:"+info.serialStatus);
		}
	}
	
	/// <summary>
	/// シリアル読み込み処理が行われたときに呼ばれる
	/// シリアルをもとに合言葉であっているかサーバで確認
	/// </summary>
	/// <param name="result">処理結果</param>
	public void OnReceiveRefSerial( string result )
	{
		// Uses the same marker rules as OnReceiveIssueSerial. A success with no text after
		// 'success:' sends nothing and shows no alert.
		int code = 3;
		string message = string.Empty;
		
		Debug.Log ("OnReceiveRefSerial result: " + result);
		TDSceneManager.instance.BlockControl(false);
		int index = result.IndexOf("success:");
		if (index >= 0){
			code = 0;
			message = result.Substring(index + "success:".Length);
		}
		else{
			index = result.IndexOf("fail:");
			if (index > 0){
				code = 1;
				message = result.Substring(index + "fail:".Length);
			}
			else{
				index = result.IndexOf("error:");
				if (index > 0){
					code = 2;
					message = result;
				}
				else{
					message = "不明的回應返回";
					Debug.Log ("不明なレスポンスが返却されました");
				}
			}
		}
		switch( code )
		{
		case 0:
			{
				// シリアルからユーザーデータを取得を作る
				if( message != null && !message.Equals(string.Empty) && message.Length > 0)
				{
					Debug.Log("シリアル使用済み:"+message);
					TDProtocolManager.AddProtocolListener( ProtocolId.UseAppserial, gameObject, "OnReceiveUseAppserial" );
					var protocol = new ProtocolService.UseAppserial();

					// The one-element request is built from currentInfo, not from the plugin's
					// message, and marks that serial as Used.
					var apsList = new List<ProtocolStruct.AppserialData>();
					apsList.Add( new ProtocolStruct.AppserialData() );
					apsList[0].campKey = currentInfo.campKey;
					apsList[0].appSerial = currentInfo.appSerial;
					apsList[0].serialStatus = (int)AppserialStatus.Used;
					protocol.request.appserials = apsList.ToArray();

					protocol.request.accessToken = TDNativePlugin.getAccessToken();
                

					TDProtocolManager.Request( protocol, IndicatorPosition.Center );
				}
			}
			break;
		case 1:
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動更新失敗。\n" + message, "APP連動");
			break;
		case 2:
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動更新失敗。\n" + message, "APP連動");
			break;
		default:
			TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "APP連動處理發生錯誤。\nError Code:3" + message, "APP連動");
			break;
		}
	}
	
	/// <summary>
	/// シリアル使用時の更新結果を受信する
	/// </summary>
	/// <param name="prt_event">Event.</param>
	public void OnReceiveUseAppserial( CommonProtocolEvent prt_event )
	{
		TDProtocolManager.RemoveProtocolListener( gameObject );
		var protocol = prt_event.protocolService as ProtocolService.UseAppserial;
		// 抽選結果の情報を保存
		string detail = TDDataManager.instance.userData.setUseAppserialResponse( protocol );
		// The shared entry is set to Pay before it is released. The row widget shows the stamp and
		// disables its left button for Pay.
		currentInfo.serialStatus = (int)AppserialStatus.Pay;
		currentInfo = null;
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, gameObject, detail, "APP連動", true);
	}
}
