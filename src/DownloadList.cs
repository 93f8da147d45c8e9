/// <summary>
/// ダウンロード時に取得するリスト.
/// </summary>
public class DownloadList
{
	/// <summary>
	/// ダウンロードしたファイルへのパス.
	/// </summary>
	private string _dllistFilePath;

	/// <summary>
	/// DLLリスト.
	/// </summary>
	private System.Collections.Generic.List<TDAssetInfo> _assetInfos;

	/// <summary>
	/// Initializes a new instance of the <see cref="DownloadList"/> class.
	/// </summary>
	/// <param name='dllistpath'>
	/// リストへのパス.
	/// </param>
	public DownloadList (string dllistpath)
	{
		// The list is created before the existence check, so a missing file gives an empty list.
		// GetNeedUpdateAssets treats an empty older list as "everything needs updating".
		_assetInfos = new System.Collections.Generic.List<TDAssetInfo>();
		// The path is kept even when the file is missing, so SaveAssetInfos can create it later.
		_dllistFilePath = dllistpath;
		if (!System.IO.File.Exists(dllistpath)) {
			UnityEngine.Debug.LogWarning("target file (" + dllistpath + ") is Not Found!");
			return;	
		}
		using (System.IO.StreamReader sr = new System.IO.StreamReader(dllistpath,System.Text.Encoding.UTF8)) {
			try {
				while (!sr.EndOfStream){
					// A line is either "name:stamp" or the six-field form SaveAssetInfos writes:
					// name:version:fileTime:metaTime:level,grade:flags. Stamps are in
					// yyyyMMddHHmmss.
					string[] l = sr.ReadLine().Split(new char[] { ':' });
					TDAssetInfo info = null;
					if( l.Length == 2 ) {
						// In the short form the one stamp serves as both file and meta time.
						// Version, level and grade are 1, and there are no list flags, so
						// includeAt is false for every list.
						info = new TDAssetInfo(l[0],
					                 1,
					                 System.DateTime.ParseExact(l[1],"yyyyMMddHHmmss",null),
					                 System.DateTime.ParseExact(l[1],"yyyyMMddHHmmss",null),
					                 1, 1, new int[]{} );
					} else if( l.Length >= 4 ) {
						string[] condition_str = l[4].Split(new char[] { ',' });
						string[] flags_csv = l[5].Split( new char[]{ ',' });
						System.Collections.Generic.List<int> flags = new System.Collections.Generic.List<int>();
						// Flag entries that do not parse as int are skipped and take no index
						// position, so later flags move down one place.
						foreach( string str in flags_csv ) {
							int tmp = 0;
							if( int.TryParse( str, out tmp ) == true ) {
								flags.Add( tmp );
							}
						}
						info = new TDAssetInfo(l[0],
					                 int.Parse(l[1]),
					                 System.DateTime.ParseExact(l[2],"yyyyMMddHHmmss",null),
					                 System.DateTime.ParseExact(l[3],"yyyyMMddHHmmss",null),
					                 int.Parse( condition_str[0] ),
					                 int.Parse( condition_str[1] ),
					                 flags );
					}
					// Lines of any other field count are skipped, including blank lines, which
					// split into one field.
					if( info != null ) {
						_assetInfos.Add( info );
					}
				}
			} catch( System.Exception err ) {
				// Any parse error is logged and rethrown, so one bad line aborts the whole load.
				UnityEngine.Debug.Log(err.ToString());
				throw err;
			}
			sr.Close();			
		}
		UnityEngine.Debug.Log("Loaded [" + dllistpath + "]Count:" + _assetInfos.Count);
	}
	
	/// <summary>
	/// Gets the asset info.
	/// </summary>
	/// <returns>
	/// The asset info.
	/// </returns>
	/// <param name='assetName'>
	/// Asset name.
	/// </param>
	public TDAssetInfo GetAssetInfo(string assetName)
	{
		// Names match exactly. With duplicate names the first entry wins.
		return _assetInfos != null ? _assetInfos.Find( o => o.assetName == assetName ) : null;
	}

	/// <summary>
	/// Saves the current _assetInfos data to file in _dllistFilePath.
	/// </summary>
	public void SaveAssetInfos()
	{
		// Without a path there is nowhere to save, so nothing is written.
		if( _dllistFilePath == null || _dllistFilePath == string.Empty || _dllistFilePath.Length == 0 ) {
			return;	
		}
		if( !System.IO.File.Exists(_dllistFilePath)) {
			// The directory must exist before File.CreateText, otherwise the create fails.
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_dllistFilePath) );
			using( System.IO.StreamWriter sw = System.IO.File.CreateText(_dllistFilePath)) {
				sw.Close();
			}
		}
		using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_dllistFilePath,false,System.Text.Encoding.UTF8)) {
			System.Collections.Generic.List<string> flags = new System.Collections.Generic.List<string>();
			foreach( TDAssetInfo info in _assetInfos ) {
				flags.Clear();
				foreach( int f in info.includeListFlags ) {
					flags.Add( f.ToString() );
				}
				// Writes the six-field form the constructor reads back. Short-form entries are
				// therefore rewritten in long form. Example:
				// "a:3:<fileTime>:<metaTime>:5,2:1,0,1".
				sw.WriteLine(info.assetName + ":" + info.version.ToString() + ":" + info.fileTime.ToString( "yyyyMMddHHmmss" ) + ":" + info.metaTime.ToString( "yyyyMMddHHmmss" ) + ":" + info.levelCondition.ToString() + "," + info.gradeCondition + ":" + string.Join( ",", flags.ToArray() ) );
			}
			sw.Close();
		}
	}
	/// <summary>
	/// Updates the asset info value in list. If target is does not exists in list, added the specified asset value.
	/// </summary>
	/// <param name='info'>
	/// the information .
	/// </param>
	public void UpdateAssetInfo( TDAssetInfo info )
	{
		if( _assetInfos == null ) {
			return;	
		}
		// An existing entry is replaced in place, which keeps the order; otherwise the entry is
		// appended. A clone is stored so later changes to the caller's object do not reach the
		// list.
		int nowIdx = _assetInfos.FindIndex( o => o.assetName == info.assetName );
		if( nowIdx >= 0 ) {
			_assetInfos[nowIdx] = info.Clone();
		}
		else {
			_assetInfos.Add( info.Clone() );
		}
	}
	
	/// <summary>
	/// Ouputs the DLLInfos string.
	/// </summary>
	public void OuputTDAssetInfosString()
	{
		foreach( TDAssetInfo info in _assetInfos) {
			UnityEngine.Debug.Log(info.ToString());
		}
	}
	
	/// <summary>
	/// Gets the include in compatible list only assets.
	/// </summary>
	/// <returns>
	/// The include in compatible only.
	/// </returns>
	public System.Collections.Generic.List<TDAssetInfo> GetIncludeInCompatibleOnly()
	{
		System.Collections.Generic.List<TDAssetInfo> assetDatas = new System.Collections.Generic.List<TDAssetInfo>();
		if( _assetInfos != null ) {
			foreach( TDAssetInfo info in _assetInfos ) {
				// Clones are returned, so callers cannot alter the stored entries.
				if( info.includeAtCompatibleListOnly() == true ) {
					assetDatas.Add( info.Clone() );	
				}
			}
		}
		return assetDatas;
	}
	
	// 新しいリソースで、古いリソースに存在しない or バージョンが違うか、ファイル or メタのリビジョンが古いもの
	/// <summary>
	/// Gets the need update assets.
	/// </summary>
	/// <returns>
	/// The need update assets.
	/// </returns>
	/// <param name='newer'>
	/// Newer.
	/// </param>
	/// <param name='older'>
	/// Older.
	/// </param>
	public static System.Collections.Generic.List<TDAssetInfo> GetNeedUpdateAssets( DownloadList newer, DownloadList older, int listNo, int level, int grade )
	{
		System.Collections.Generic.List<TDAssetInfo> assetDatas = new System.Collections.Generic.List<TDAssetInfo>();
		if( newer._assetInfos != null ) {
			// With no usable older list, every newer entry that passes the filter is returned.
			if( older == null || older._assetInfos == null || older._assetInfos.Count == 0 ) {
				// The filter keeps entries whose flag at listNo is 1 and whose level and grade
				// conditions are at or below the given level and grade.
				assetDatas = newer._assetInfos.FindAll( o => o.includeAt(listNo) == true && o.levelCondition <= level && o.gradeCondition <= grade );
			}
			else {
				System.Collections.Generic.List<TDAssetInfo> newerDatas = newer._assetInfos.FindAll( o => o.includeAt( listNo ) == true && o.levelCondition <= level && o.gradeCondition <= grade );
				foreach (TDAssetInfo info in newerDatas) {
					TDAssetInfo oldInfo = older.GetAssetInfo( info.assetName );
					// 10000 * 1000 ticks is one second (a tick is 100 ns). A time difference under
					// a second, including any negative one, counts as unchanged. The returned
					// entries are not clones.
					if( oldInfo != null && 
						oldInfo.version == info.version &&
						(info.fileTime - oldInfo.fileTime).Ticks < (10000 * 1000) &&
						(info.metaTime - oldInfo.metaTime).Ticks < (10000 * 1000) ) {
						continue;	
					}
					assetDatas.Add( info );
				}
			}
		}
		return assetDatas;
	}

}
