/*
 * A MonoBehaviour that is added for one job and then destroyed, and that turns map file text into
 * loaded master data. The formats table ties each map file name to its parse function.
 * BeginPreload downloads and decodes the application map over HTTP, while UpdateMapFiles parses
 * map text delivered inline and stores each timestamp in TDDataManager. Failures do not throw:
 * they are written to isError, errorCode and errorString, which the caller reads afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TDMapLoader : MonoBehaviour
{
	/// <summary>
	/// With isEncoded true, which is the default, downloaded text goes through TDFileUtility.Decode
	/// before parsing.
	/// </summary>
	public class MapFileFormat
	{
		public ReadTDMapFile readTdMapFile;
		public string fileName;
		public bool isEncoded;

		public MapFileFormat(string fileName, ReadTDMapFile readTdMapFile, bool isEncoded = true)
		{
			this.fileName = fileName;
			this.readTdMapFile = readTdMapFile;
			this.isEncoded = isEncoded;
		}
	}

	public bool isDone = false;
	public bool isError = false;
	public int errorCode = 0;
	public string errorString = string.Empty;

	private Dictionary<string, MapFileFormat> _formats = null;
	/// <summary>
	/// Built on first access, so each loader component gets its own table.
	/// </summary>
	public Dictionary<string, MapFileFormat> formats {
		get {
			if(_formats == null) {
				CreateFormats();
			}
			return _formats;
		}
	}

	/// <summary>
	/// Keys are each map's own FileName, so two maps with the same name would make Dictionary.Add
	/// throw. The application map is not in this table and is loaded only by BeginPreload.
	/// </summary>
	public void CreateFormats()
	{
		_formats = new Dictionary<string, MapFileFormat>();
		formats.Add(CardMap.FileName, new MapFileFormat(CardMap.FileName, CardMap.ReadMapFile));
		formats.Add(SkillMap.FileName, new MapFileFormat(SkillMap.FileName, SkillMap.ReadMapFile));
		formats.Add(StageMap.FileName, new MapFileFormat(StageMap.FileName, StageMap.ReadMapFile));
		formats.Add(AreaMap.FileName, new MapFileFormat(AreaMap.FileName, AreaMap.ReadMapFile));
		formats.Add(ScenarioMap.FileName, new MapFileFormat(ScenarioMap.FileName, ScenarioMap.ReadMapFile));
		formats.Add(EnemyMap.FileName, new MapFileFormat(EnemyMap.FileName, EnemyMap.ReadMapFile));
		formats.Add(EffectMap.FileName, new MapFileFormat(EffectMap.FileName, EffectMap.ReadMapFile));
		formats.Add(ItemMap.FileName, new MapFileFormat(ItemMap.FileName, ItemMap.ReadMapFile));
		formats.Add(UserLevelMap.FileName, new MapFileFormat(UserLevelMap.FileName, UserLevelMap.ReadMapFile));
		formats.Add(LoginRewardMap.FileName, new MapFileFormat(LoginRewardMap.FileName, LoginRewardMap.ReadMapFile));
		formats.Add(LanguageMap.FileName, new MapFileFormat(LanguageMap.FileName, LanguageMap.ReadMapFile));
		formats.Add(HelpMap.FileName, new MapFileFormat(HelpMap.FileName, HelpMap.ReadMapFile));
		formats.Add(FavorableQuestMap.FileName, new MapFileFormat(FavorableQuestMap.FileName, FavorableQuestMap.ReadMapFile));
	}

	public Coroutine BeginPreload()
	{
		// 最初はアプリケーションマップだけ読む
		var mfs = new MapFileFormat[]{
			new MapFileFormat("application.map", ApplicationMap.ReadMapFile),
		};
		return StartCoroutine(CoLoadMaps(mfs));
	}

	public void UpdateMapFiles(ProtocolStruct.MapInfo[] maps)
	{
		if(maps != null) {
			foreach(var map in maps) {
				// Entries with empty data or an unknown name are skipped, and their stored
				// timestamps are left as they were.
				if(map.data.Length > 0) {
					if(formats.ContainsKey(map.name)) {
						var f = formats[map.name];
						try {
							f.readTdMapFile(map.data);
						} catch(System.Exception e) {
							// Error 2001 means the parse function threw. The loop keeps going, so
							// errorString names the last map that failed.
							isError = true;
							errorCode = 2001;
							errorString = e.Message + "[" + map.name + "]";
							CommonDebug.LogError(e.Message);
						}
						TDDataManager.instance.UpdateTimestamp(map.name, map.timestamp);
					}
				}
			}
		} else {
			Debug.LogError("Maps Is Null");
			TDSceneManager.instance.ShowErrorDialog("更新資料取得失敗", "錯誤");
		}
	}

	private IEnumerator CoLoadMaps(MapFileFormat[] formats, IndicatorPosition indicatorPos = IndicatorPosition.LeftBottom)
	{
		// Reset only at the start, so one failure leaves isError true for the rest of the run.
		isError = false;

		string url = TDSystemSetting.instance.mapFildURL;
		WWW www = null;
		TDSceneManager.instance.indicator.ShowIndicator(Indicator.Mode.Loading, indicatorPos, IndicatorProgressType.Percentage, true, false);

		int index = 0;

		foreach(MapFileFormat format in formats) {
			TDSceneManager.instance.indicator.progress = ++index / formats.Length;

			try {
				//プロトコルリクエスト開始（非同期）
				www = new WWW(url + format.fileName + "?" + System.DateTime.Now.ToString("yyMMddHHmmss"));
			} catch(System.Exception e) {
				CommonDebug.LogError("マップファイルのロード開始に失敗しました:" + e.ToString());
				isError = true;
				errorCode = 2002;
				errorString = format.fileName;
				continue;
			}

			//プロトコルレスポンス待ち
			yield return www;

			// The error codes are 2002 when the request could not start, 2004 when the download
			// failed, 2003 when decoding returned null and 2001 when parsing threw.
			if(www.error == null) {

				//
				// WWW送信結果 成功
				//

				//マップファイルをデコードする
				string json = format.isEncoded ? TDFileUtility.Decode(www.text, null) : www.text;

				//マップファイルを読み込む
				if(json != null) {
					//変換成功
					try {
						format.readTdMapFile(json);
					} catch(System.Exception e) {
						isError = true;
						errorCode = 2001;
						errorString = e.Message + "[" + format.fileName + "]";
						CommonDebug.LogError(e.Message);
					}
				} else {
					//変換失敗
					isError = true;
					errorCode = 2003;
					errorString = format.fileName;
					CommonDebug.LogError("マップファイルのデコードに失敗しました");
				}
			} else {
				//
				// WWW送信結果 失敗
				//
				CommonDebug.LogError("マップファイルのロードに失敗しました:" + www.error);
				isError = true;
				errorCode = 2004;
				errorString = format.fileName;
				// The raw download error is added to the message only when system info display is
				// on.
				if(TDSystemSetting.instance.isShowSystemInfo) {
					errorString += "\n" + www.error;
				}
				continue;
			}

			yield return 0;
		}

		// Waits for the progress indicator to finish before hiding it.
		yield return TDSceneManager.instance.indicator.WaitForProgressComplete();
		TDSceneManager.instance.indicator.HideIndicator();
	}

}
