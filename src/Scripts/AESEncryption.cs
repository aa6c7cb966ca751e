using System;
using System.Security.Cryptography;
using System.Text;

// The services' AES coding: AES-256-CBC with PKCS7 padding over the UTF-8 text, given as Base64. The key is the SHA-256 of the
// key text, the IV the first 16 bytes of the SHA-256 of the IV text (a LUFConfig's key and iv_ID).
public class AESEncryption
{
	#region -variables
	private const int _cIvLength = 16;

	private byte[] _key;
	private byte[] _iv;
	#endregion

	#region -construction
	public AESEncryption(string key, string iv)
	{
		_key = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
		_iv = new byte[_cIvLength];
		Array.Copy(SHA256.HashData(Encoding.UTF8.GetBytes(iv ?? string.Empty)), _iv, _cIvLength);
	}
	#endregion

	#region -coding
	public string Encrypt(string plain)
	{
		using (Aes aes = CreateAes())
		{
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain ?? string.Empty), _iv));
		}
	}

	public string Decrypt(string coded)
	{
		using (Aes aes = CreateAes())
		{
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(coded.Trim()), _iv));
		}
	}

	private Aes CreateAes()
	{
		Aes aes = Aes.Create();
		aes.Key = _key;
		return aes;
	}
	#endregion
}
