/*
 * Encrypts and decrypts files and byte arrays with RijndaelManaged, using a key and IV derived
 * from a password through Rfc2898DeriveBytes with a fixed salt. Every method derives them the same
 * way, so output from EncryptFile decrypts with DecryptFile or DecryptBytes given the same
 * password. Overloads without a password argument use the static Password field. Data moves
 * through a CryptoStream in chunks of up to 1024 bytes.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class TDEncrypt
{
	/// <summary>
	/// A public static field, so assigning it changes the password for every later call to the
	/// short overloads.
	/// </summary>
	public static string Password = "YOUR_ENCRYPTION_PASSWORD";
	
	//----------------------------------------------------------------------
	//パスワードを指定してAESキー型を生成する。string
	//----------------------------------------------------------------------
	private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
	{
		// The salt is the same on every call, and key bytes are drawn before IV bytes from one
		// derivation stream. Equal passwords therefore always give the same key and IV, which
		// decryption relies on.
		byte[] _salt = System.Text.Encoding.UTF8.GetBytes("YOUR_SALT_VALUE");
		//パスワードからキーと初期化ベクタを生成
		Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, _salt);
		//ハッシュ反復回数を1000回に设置
		deriveBytes.IterationCount = 1000;
		//疑似乱数を使ってキーを作成
		key = deriveBytes.GetBytes(keySize / 8);
		//疑似乱数を使って初期化ベクターを作成
		iv = deriveBytes.GetBytes(blockSize / 8);
	}
    public static void EncryptFile(string sourceFile, string destFile)
    {
        EncryptFile(sourceFile, destFile, Password);
    }

	//----------------------------------------------------------------------
	//ファイルのバイナリーを暗号化し、暗号化したファイルを保存する。
	//----------------------------------------------------------------------
	public static void EncryptFile(string sourceFile, string destFile, string password)
	{
		RijndaelManaged aesManaged = new RijndaelManaged();
		
		//暗号化キー取得
		byte[] key, iv;
		// RijndaelManaged defaults to a 256-bit key and a 128-bit block, so this requests 32 key
		// bytes and 16 IV bytes.
		GenerateKeyFromPassword(password, aesManaged.KeySize, out key, aesManaged.BlockSize, out iv);
		aesManaged.Key = key;
		aesManaged.IV = iv;
		
		// FileMode.Create overwrites an existing destination file.
		FileStream destStream = new FileStream(destFile, FileMode.Create, FileAccess.Write);
		
		ICryptoTransform encryptor = aesManaged.CreateEncryptor();
		
		CryptoStream encryptStream = new CryptoStream(destStream, encryptor, CryptoStreamMode.Write);
		
		FileStream source = new FileStream(sourceFile, FileMode.Open, FileAccess.Read);
		
		byte[] buffer = new byte[1024];
		int len;
		// Read returns 0 at end of file, ending the loop; the last chunk can be shorter than 1024,
		// so only len bytes are written.
		while ((len = source.Read(buffer, 0, buffer.Length)) > 0)
		{
			encryptStream.Write(buffer, 0, len);
		}
		source.Close();
		// Closing the CryptoStream writes the final padded block, so it must come before the
		// destination is closed; without it the file ends short and cannot be decrypted.
		encryptStream.Close();
		
		encryptor.Dispose();
		destStream.Close();
	}
	
    public static void DecryptFile(string sourceFile, string destFile)
    {
        DecryptFile(sourceFile, destFile, Password);
    }
	//----------------------------------------------------------------------
	//ファイルのバイナリーを復号化し、復号化したファイルを保存する。
	//----------------------------------------------------------------------
	public static void DecryptFile(string sourceFile, string destFile, string password)
	{
		RijndaelManaged aesManaged = new RijndaelManaged();
		//複合化キー取得
		byte[] key, iv;
		GenerateKeyFromPassword(password, aesManaged.KeySize, out key, aesManaged.BlockSize, out iv);
		aesManaged.Key = key;
		aesManaged.IV = iv;
		
		FileStream sourceStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read);
		ICryptoTransform decryptor = aesManaged.CreateDecryptor();
		// In Read mode, bytes are decrypted as they are pulled from sourceStream.
		CryptoStream decryptStream = new CryptoStream(sourceStream, decryptor, CryptoStreamMode.Read);
		
		FileStream destStream = new FileStream(destFile, FileMode.Create, FileAccess.Write);
		byte[] buffer = new byte[1024];
		int len;
		// Padding is removed on the final read, so the output has the original length; a wrong
		// password or altered input can throw a CryptographicException here.
		while ((len = decryptStream.Read(buffer, 0, buffer.Length)) > 0)
		{
			destStream.Write(buffer, 0, len);
		}
		destStream.Close();
		decryptStream.Close();
		
		decryptor.Dispose();
		sourceStream.Close();
	}

    public static void DecryptBytes(byte[] sourceBytes, out byte[] destBytes)
    {
        DecryptBytes(sourceBytes, out destBytes, Password);
    }
	//----------------------------------------------------------------------
	//テキストを復号化する。
	//----------------------------------------------------------------------
	public static void DecryptBytes(byte[] sourceBytes, out byte[] destBytes, string password)
	{
		RijndaelManaged aesManaged = new RijndaelManaged();
		//複合化キー取得
		byte[] key, iv;
		GenerateKeyFromPassword(password, aesManaged.KeySize, out key, aesManaged.BlockSize, out iv);
		aesManaged.Key = key;
		aesManaged.IV = iv;

        // The encrypted bytes are read through this stream.
        MemoryStream sourceStream = new MemoryStream(sourceBytes);
		ICryptoTransform decryptor = aesManaged.CreateDecryptor();
		CryptoStream decryptStream = new CryptoStream(sourceStream, decryptor, CryptoStreamMode.Read);
		
		MemoryStream decStream = new MemoryStream();
		
		byte[] buffer = new byte[1024];
		int len;
		while ((len = decryptStream.Read(buffer, 0, buffer.Length)) > 0)
		{
			decStream.Write(buffer, 0, len);
		}
		
        // Read before decStream is closed, because ReadFrom needs an open stream; ReadFrom also
        // rewinds, since writing left the position at the end.
        destBytes = ReadFrom(decStream);
		decryptStream.Close();
		
		decryptor.Dispose();
		sourceStream.Close();
		decStream.Close();
	}
	
	//----------------------------------------------------------------------
	//MemoryStreamから読み取る。
	//----------------------------------------------------------------------
	private static byte[] ReadFrom(MemoryStream memStream)
	{
		//先頭に移動
		memStream.Seek(0, SeekOrigin.Begin);
		//バイト配列に読み込む
		byte[] buffer = new byte[memStream.Length];
		// A MemoryStream returns all requested bytes in one Read, so a single call fills the
		// buffer.
		memStream.Read(buffer, 0, buffer.Length);
		return buffer;
	}
}
