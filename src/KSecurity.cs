/*
 * Provides UTF-8 conversions and a repeating-key XOR over byte arrays, using a key table built
 * once in the static constructor. EncryptBytes XORs each byte from startIndex onward with the
 * table, cycling through the key. DecryptText runs the same XOR, because applying it twice
 * restores the input. The text helpers convert to UTF-8 before the XOR.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Description of File encryption .
/// </summary>
public static class KSecurity
{
	private static int _CryptLength;
	private static string _CryptCode;
	private static byte[] _CryptTable;
	private static byte[] _CryptBuffer;
	
	static KSecurity()
	{
		_CryptTable = KSecurity.StringToBytes("CRYPT_KEY_PLACEHOLDER");
		// The key length is cached for the modulo that wraps the key index.
		_CryptLength = _CryptTable.Length;
		_CryptBuffer = new byte[2048];
		_CryptCode = "crypto_code=";
	}
	
	public static string BytesToString(byte[] bytes)
	{
		return Encoding.UTF8.GetString(bytes);
	}
	
	public static byte[] BytesToSha1(byte[] bytes)
	{
		return bytes;
	}
	
	public static byte[] BytesToMD5(byte[] bytes)
	{
		return bytes;
	}
	
	public static byte[] StringToBytes(string txt)
	{
		return Encoding.UTF8.GetBytes(txt);
	}
	
	public static byte[] StringToMD5(string txt)
	{
		return BytesToMD5(StringToBytes(txt));
	}
	
	public static byte[] StringToSha1(string txt)
	{
		return BytesToSha1(StringToBytes(txt));
	}
	
	public static string MakeSha1(byte[] bytes)
	{
		return BytesToString(BytesToSha1(bytes));
	}
	
	public static string MakeMD5(byte[] bytes)
	{
		return BytesToString(BytesToMD5(bytes));
	}
	
	public static byte[] EncryptBytes(byte[] bytes)
	{
		return EncryptBytes(bytes, 0);
	}
	
	public static byte[] EncryptBytes(byte[] bytes, int startIndex)
	{
		int keyIndex = 0;
		// Works in place: the caller's array is changed and the same array is returned. The key
		// index starts at 0 at startIndex, not at position 0; with a 3-byte key and startIndex 2,
		// bytes 2, 3, 4 and 5 use key bytes 0, 1, 2 and 0.
		for (int i = startIndex; i < bytes.Length; i++)
		{
			bytes[i] ^= _CryptTable[keyIndex];
			keyIndex = (keyIndex + 1) % _CryptLength;
		}
		return bytes;
	}
	
	/// <summary>
	/// 加密，为了跟PC同步
	/// </summary>
	public static byte[] EncryptText(string txt)
	{
		return EncryptBytes(StringToBytes(txt));
	}
	
	public static byte[] EncryptText(string txt, int startIndex)
	{
		return EncryptBytes(StringToBytes(txt), startIndex);
	}
	
	public static byte[] EncryptTextUrlencode(string txt)
	{
		// Only prefixes the marker and encodes the text as UTF-8; no XOR is applied.
		string urlcode = _CryptCode + txt;
		return StringToBytes(urlcode);
	}
	
	/// <summary>
	/// 解密，为了跟PC同步
	/// </summary>
	public static string DecryptText(string txt)
	{
		return BytesToString(EncryptBytes(StringToBytes(txt)));
	}
}
