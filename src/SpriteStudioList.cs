using System.Collections.Generic;

/// <summary>
/// SpriteStudioで作成したCSVを管理します.
/// </summary>
public class SpriteStudioList
{
	/// <summary>
	/// SSファイルへのパス
	/// </summary>
	private string _ssFilePath;
	
	/// <summary>
	/// SSリスト.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, SSUnitInfo> _ssUnitMap;

	/// <summary>
	/// Initializes a new instance of the <see cref="SpriteStudioList"/> class.
	/// </summary>
	/// <param name='ssPath'>
	/// リストへのパス.
	/// </param>
	public SpriteStudioList(string ssPath)
	{
		_ssUnitMap = new Dictionary<string, SSUnitInfo>();
		_ssFilePath = ssPath;
		if (!System.IO.File.Exists(ssPath)) {
			UnityEngine.Debug.LogWarning("target file (" + ssPath + ") is Not Found!");
			return;	
		}
		using (System.IO.StreamReader sr = new System.IO.StreamReader(ssPath,System.Text.Encoding.UTF8)) {
			try {
				while (!sr.EndOfStream){
					// A line holds the unit name followed by motion-name / trigger-frame pairs.
					string[] csvdata = sr.ReadLine().Split(new char[] { ',' });
					SSUnitInfo info = null;
					info = new SSUnitInfo();
					// The loop stops before the last field, so an unpaired trailing name is
					// dropped. Example: 6 fields read pairs (1,2) and (3,4); field 5 is ignored.
					int length = csvdata.Length;
					// 2つずつ(モーション名,モーショントリガーフレーム数)で渡す
					for(int i = 1; i < length - 1; i+=2) {
						try {
							if( csvdata[i].Length > 0 && csvdata[i+1].Length > 0 ) {
								info.AddTriggerFrame(csvdata[i], float.Parse(csvdata[i+1]));
							}
						}
						catch (System.Exception)
						{
							// A frame that fails to parse logs and skips only that pair. The rest
							// of the line still loads.
							UnityEngine.Debug.LogError("undefined csvparams");
						}
					}
					if( info != null ) {
						// A duplicate unit name makes Add throw. The outer catch logs and rethrows
						// it, which aborts the whole load.
						_ssUnitMap.Add(csvdata[0], info);
					}
				}
			} catch( System.Exception err ) {
				UnityEngine.Debug.Log(err.ToString());
				throw err;
			}
			sr.Close();			
		}
		UnityEngine.Debug.Log("Loaded [" + ssPath + "]Count:" + _ssUnitMap.Count);
	}
	
	/// <summary>
	/// Gets the Unit information.
	/// </summary>
	/// <returns>
	/// SSUnitInfo.
	/// </returns>
	/// <param name='unitName'>
	/// Unit name.
	/// </param>
	public SSUnitInfo GetInfo(string unitName)
	{
		// Returns null for an unknown unit, so callers must check.
		if(_ssUnitMap != null && _ssUnitMap.ContainsKey(unitName)) {
			return _ssUnitMap[unitName];
		} else {
			return null;
		}
	}
}
