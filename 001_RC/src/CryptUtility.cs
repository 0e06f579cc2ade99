using System.Security.Cryptography;
using System.Text;
using System;

/// <summary>
/// Crypt utility.
/// </summary>
public static class CryptUtility
{
	/// <summary>
	/// Encypts the original string and returns a string with MD5 format.
	/// </summary>
	/// <returns>The string in md5.</returns>
	/// <param name="strToEncrypt">String to encrypt.</param>
	public static string Md5Sum (string strToEncrypt)
	{
		
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (strToEncrypt);

		MD5CryptoServiceProvider cryptService = new MD5CryptoServiceProvider ();
		byte[] hash = cryptService.ComputeHash (bytes);
		string md5 = string.Empty;
		for (int i = 0; i < hash.Length; i++) {
			// Each byte becomes two lowercase hex digits; 0x0a turns into "0a" thanks to the pad.
			md5 += Convert.ToString (hash [i], 16).PadLeft (2, '0');
		}
		// Sixteen bytes already give 32 characters, so this final pad never adds anything.
		return md5.PadLeft (32, '0');
	}

	/// <summary>
	/// Returns an Int32 value built from the first four UTF-8 bytes of a string
	/// </summary>
	/// <returns>The Int32 value.</returns>
	/// <param name="strToEncrypt">String to encrypt.</param>
	public static int Md5IntByString (string strToEncrypt)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (strToEncrypt);
		// Fewer than four encoded bytes, such as "abc", are padded with zeros.
		if (bytes.Length < 4) {
			Array.Resize (ref bytes, 4);
		}
		return BitConverter.ToInt32 (bytes, 0);
	}
}
