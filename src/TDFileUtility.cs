/*
 * Reads and writes game data files. XML is turned into objects and back, Base64 payloads are
 * unscrambled and zlib-inflated into text, and raw bytes or UTF-8 text are saved and loaded under
 * the persistent data folder, with some reads from streaming assets. Most file helpers build their
 * path as cachePath, a slash and the file name. Most of them also catch every exception, log it
 * and return false, null or an empty string instead of throwing, so callers must check what they
 * get back.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using Ionic.Zlib;

/// <summary>
/// ファイルの保存と読み込み
/// </summary>
public class TDFileUtility
{
	/// <summary>
	/// スクランブル
	/// </summary>
	public static readonly byte[] DefaultScranbleArray
		= new byte[] { 0x00, 0x00, 0x00 };

	/// <summary>
	/// XML文字列を解析します
	/// </summary>
	public static T SerializeXML<T>( string xml ) where T : class
	{
		// Despite its name, this method turns an XML string into a T: the text is encoded as UTF-8
		// into a memory stream and read by an XmlSerializer for T.
		var serializer
			= new XmlSerializer(typeof(T));
		T result;
		using (MemoryStream ms
			= new MemoryStream(Encoding.UTF8.GetBytes(xml)))
		{
			try
			{
				// The as cast yields null if the root object is not a T, and a parse error is
				// logged and also yields null, so null is the only failure signal.
				result = serializer.Deserialize(ms) as T;
			}
			catch( Exception ex )
			{
				CommonDebug.LogError(
					"XMLのパースに失敗しました:"
						+ ex.ToString());
				result = null;
			}
		}
		return result;
	}
	
	public static readonly string xmlHeader
		= "<?xml version=\"1.0\"?>";
	
	/// <summary>
	/// XML文字列をシリアライズします
	/// </summary>
	public static void DeserializeXML<T>( T obj, string fileName )
		where T : class
	{
		// XML
		var path = Application.streamingAssetsPath
			+ "/" + fileName;
		// Despite its name, this method writes obj as indented UTF-8 XML to the named file under
		// streaming assets. FileMode.Create truncates any existing file, and IO or serialization
		// exceptions are not caught here, so they reach the caller.
		var serializer = new XmlSerializer(typeof(T));
		var settings = new XmlWriterSettings();
		settings.Indent = true;
		settings.Encoding = Encoding.UTF8;
		using (FileStream fileStream
			= new FileStream(path, FileMode.Create ))
		{
			// The writer is disposed before the file stream, so its buffered output is flushed
			// into the file first.
			using (XmlWriter xmlWriter
				= XmlWriter.Create(fileStream, settings))
			{
				serializer.Serialize(xmlWriter, obj);
			}
		}
	}
	
	/// <summary>
	/// スクランブルを解除します
	/// </summary>
	public static string Decode( string encodedText, byte[] scranbleArray = null)
	{
		byte[] bytes = null;
		try {
			// A malformed Base64 string is logged and returns an empty string, while a
			// decompression failure below returns null instead.
			bytes = Convert.FromBase64String(encodedText);
		} catch(Exception ex){
			CommonDebug.LogError(
				"Base64Decodeに失敗しました:"
					+ encodedText
					+ ":"
					+ ex.ToString());
			return string.Empty;
		}
		if (scranbleArray == null )
		{
			scranbleArray = DefaultScranbleArray;
		}

		// ScranbleArrayと先頭から1バイトずつXOR
		for (int i = 0, j = 0;
			i < bytes.Length && i < scranbleArray.Length; ++i)
		{
			// The key index j cycles 0, 1, 2, but the loop stops at whichever of the data or the
			// key ends first. With a three-byte key, a 10-byte input has only bytes 0 to 2
			// changed, and bytes 3 to 9 stay as Base64 produced them.
			bytes[i] = (byte)(bytes[i] ^ scranbleArray[j]);
			j = (j + 1) % 3;
		}
		
		string result = null;
		// unzip
		try 
		{
			using (MemoryStream buffer = new MemoryStream(bytes))
			{
				using (MemoryStream deflated = new MemoryStream())
				{
					// The unscrambled bytes are read as a zlib stream and inflated 1024 bytes at a
					// time into a growing memory stream until Read returns 0.
					using (ZlibStream gz
						= new ZlibStream(buffer, CompressionMode.Decompress))
					{
						byte[] bytes2 = new byte[1024];
						int n = 0;
						int size = 0;
						while ((n = gz.Read(bytes2, 0, 1024)) != 0) {
							deflated.Write (bytes2, 0, n);
							size += n;
						}
					}
					// GetBuffer can return a backing array longer than the data, so only Length
					// bytes are decoded as UTF-8; a corrupt stream is logged and leaves result
					// null.
					result = Encoding.UTF8.GetString(deflated.GetBuffer(), 0, (int)deflated.Length);
				}
			}
		} 
		catch( Exception ex )
		{
			CommonDebug.LogError(
				"ファイルのデコードに失敗しました:" 
					+ ex.ToString()
				);
		}
		return result;
	}
	
	/// <summary>
	/// デバイスのドキュメントへのパスを取得します
	/// </summary>
	/// <value>
	/// The documents path.
	/// デバイスのドキュメントへのパス
	/// </value>
	public static string documentsPath
	{
		// Returns the persistent data folder, the same value that cachePath returns.
		get
		{
			string path = string.Empty;
			path = Application.persistentDataPath;
			return path;
		}
	}
	
	public static string cachePath
	{
		get
		{
			string path = string.Empty;
			path = Application.persistentDataPath;
			return path;
		}
	}
	
	/// <summary>
	/// キャッシュファイルへのフルパスを取得する
	/// </summary>
	/// <returns>
	/// The cache file path.
	/// </returns>
	/// <param name='fileName'>
	/// File name.
	/// </param>
	public static string GetCasheFilePath( string fileName )
	{
		// Builds a file URL for loaders that take a URL; the other cache helpers use the plain
		// path instead.
		string path = "file://" + cachePath + "/" + fileName;
		return path;
	}
	
	public static bool HasCashFile( string fileName )
	{
		// Path.Combine picks the separator here, while the other helpers append a literal slash;
		// both point into the same folder.
		return File.Exists(Path.Combine(cachePath, fileName));
	}
	
	/// <summary>
	/// ファイルをローカルに保存する
	/// </summary>
	/// <returns>
	/// The cache file.
	/// </returns>
	/// <param name='fileName'>
	/// File name.
	/// </param>
	/// <param name='bytes'>
	/// Bytes.
	/// </param>
	public static bool SaveCacheFile( string fileName, byte[] bytes )
	{
		try
		{
			string path = cachePath + "/" + fileName;
			// WriteAllBytes creates or overwrites the file, and a missing folder or IO error is
			// logged and reported as false.
			File.WriteAllBytes( path, bytes );
			return true;
		}
		catch( Exception ex )
		{
			Debug.LogError(
				"ファイルのキャッシュに失敗しました：" + ex.ToString() );
			return false;
		}
	}
	
	/// <summary>
	/// キャッシュしてあるファイルを読み込む
	/// </summary>
	/// <returns>
	/// The cache file.
	/// </returns>
	/// <param name='fileName'>
	/// File name.
	/// </param>
	public static byte[] LoadCacheFile( string fileName )
	{
		try
		{
			string path = cachePath + "/" + fileName;
			// Returns null when the file is missing or unreadable, so null marks any failure.
			return File.ReadAllBytes( path );
		}
		catch( Exception ex )
		{
			Debug.LogError(
				"キャッシュの読み込みに失敗しました：" + ex.ToString() );
			return null;
		}
	}
	
	public static byte[] LoadStreamFile( string fileName )
	{
		try
		{
			// Reads from the streaming assets folder, not the cache, although on failure it logs
			// the same message as the cache readers.
			string path = Application.streamingAssetsPath 
				+ "/" + fileName;
			return File.ReadAllBytes( path );
		}
		catch( Exception ex )
		{
			Debug.LogError(
				"キャッシュの読み込みに失敗しました：" + ex.ToString() );
			return null;
		}
	}
	/// <summary>
	/// ファイルが存在するかどうか調べる
	/// </summary>
	/// <returns>
/// The cache file.
/// </returns>
/// <param name='fileName'>
/// File name.
	/// </param>
	public static bool ExistCacheFile( string fileName )
	{
		try
		{
			string path = cachePath + "/" + fileName;
			return File.Exists( path );
		}
		catch( Exception ex )
		{
			Debug.LogError(
				"キャッシュの読み込みに失敗しました：" + ex.ToString() );
			return false;
		}
	}
	/// <summary>
/// Wwwのデータから文字列を取得します
/// </summary>
/// <returns>
/// The string from byte.
/// Bytesから読み取った文字列
		/// </returns>
/// <param name='bytes'>
/// Bytes.
/// 取得したバイト配列
		/// </param>
	public static string GetStringFromByte( byte[] bytes )
	{
		return System.Text.Encoding.UTF8.GetString( bytes );
	}
	
	public static bool SaveTextFile( string fileName, string text )
	{
		// Stamps the file with the current local time.
		return SaveTextFileWithTimeStamp(
			fileName, text, System.DateTime.Now );
	}
	
	public static bool SaveTextFileWithTimeStamp(
		string fileName, string text, string timestamp )
	{
		// The string is converted by TDTimeUtil.ParseExact before the try block below, so an
		// exception from that conversion reaches the caller.
		return SaveTextFileWithTimeStamp(
			fileName, text, TDTimeUtil.ParseExact(timestamp));
	}
	
	public static bool SaveTextFileWithTimeStamp(
		string fileName, string text, System.DateTime date )
	{
		var path = cachePath + "/" + fileName;
		try
		{
			File.WriteAllText(
				path, text, Encoding.UTF8 );
			// The native plugin then sets the file's last-modified value to the date as yyyy-MM-dd
			// HH:mm:ss. If this call throws, the method returns false even though the text was
			// already written.
			TDNativePlugin.SetLastModified(
				path, date.ToString("yyyy-MM-dd HH:mm:ss") );
			// Debug builds show an alert with the stamped date, while other builds only return the
			// result.
			if ( Debug.isDebugBuild )
			{
				TDSceneManager.instance.ShowAlertDialog(
					DialogStyle.AlertDialog,
					null, null,
					"資料成功更新",
					date.ToString("yyyy-MM-dd HH:mm:ss"),
					false );
			}
			return true;
		}
		catch( Exception ex )
		{
			Debug.LogError(
				"ファイルのキャッシュに失敗しました："
				+ ex.ToString() );
			
			// In debug builds the failure alert shows the path and the exception text.
			if ( Debug.isDebugBuild )
			{
				TDSceneManager.instance.ShowAlertDialog(
					DialogStyle.AlertDialog,
					null, null,
					path
					+ "\n\n"
					+ ex.ToString(),
					"ファイルのキャッシュに失敗:"
					+ date.ToString("yyyy-MM-dd HH:mm:ss"),
					false );
			}
			return false;
		}
	}
	
	public static string LoadTextFile( string fileName )
	{
		try
		{
			string path = cachePath + "/" + fileName;
			return File.ReadAllText( path );
		}
		catch( Exception ex )
		{
			Debug.LogError(
				"キャッシュの読み込みに失敗しました：" + ex.ToString() );
			return null;
		}
	}
	
	public static string GetTimeStamp( string fileName )
	{
		try
		{
			string path = cachePath + "/" + fileName;
			// Uses the file's creation time, not its last-modified value, turned into a string by
			// TDTimeUtil.ParseExact; any error gives an empty string.
			return TDTimeUtil.ParseExact(File.GetCreationTime( path ));
		}
		catch( Exception ex )
		{
			Debug.LogError(
				"キャッシュの読み込みに失敗しました：" + ex.ToString() );
			return string.Empty;
		}
	}
	
	public static string GetLastModified( string fileName )
	{
		try
		{
			string path = cachePath + "/" + fileName;
			// Reads through the native plugin for the same path that SaveTextFileWithTimeStamp
			// passes to SetLastModified; any error gives an empty string.
			return TDNativePlugin.GetLastModified( path );
		}
		catch( Exception ex )
		{
			Debug.LogError(
				"キャッシュの読み込みに失敗しました：" + ex.ToString() );
			return string.Empty;
		}
	}
}
