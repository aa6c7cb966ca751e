// Stand-in for the services' side of the XOR and AES coding, the same as the game's XORCoroutine and AESEncryption (duplicated,
// the server doesn't reference the game): XOR = UTF-8 bytes XORed with the key's bytes, repeating, as Base64; AES = AES-256-CBC,
// PKCS7, as Base64, key = SHA-256 of the key text, IV = first 16 bytes of the SHA-256 of the IV text; anything else leaves the text as it is.
using System;
using System.Security.Cryptography;
using System.Text;

public class StandInCodec
{
	#region -variables
	private const int _cIvLength = 16;

	private readonly string _encryption;
	private readonly byte[] _key;
	private readonly byte[] _iv;
	#endregion

	#region -construction
	// encryption: XOR or AES
	public StandInCodec(string encryption, string key, string iv)
	{
		_encryption = encryption;
		if (encryption == "AES")
		{
			_key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
			_iv = new byte[_cIvLength];
			Array.Copy(SHA256.HashData(Encoding.UTF8.GetBytes(iv)), _iv, _cIvLength);
		}
		else
		{
			_key = Encoding.UTF8.GetBytes(key ?? string.Empty);
		}
	}
	#endregion

	#region -coding
	public string Encode(string plain)
	{
		switch (_encryption)
		{
			case "AES":
				using (Aes aes = CreateAes())
				{
					return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), _iv));
				}
			case "XOR":
				return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(plain)));
			default:
				return plain;
		}
	}

	// throws FormatException or CryptographicException when the text was not coded so
	public string Decode(string coded)
	{
		switch (_encryption)
		{
			case "AES":
				using (Aes aes = CreateAes())
				{
					return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(coded.Trim()), _iv));
				}
			case "XOR":
				return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(coded.Trim())));
			default:
				return coded;
		}
	}

	private byte[] Xor(byte[] bytes)
	{
		for (int i = 0; _key.Length > 0 && i < bytes.Length; ++i)
		{
			bytes[i] ^= _key[i % _key.Length];
		}
		return bytes;
	}

	private Aes CreateAes()
	{
		Aes aes = Aes.Create();
		aes.Key = _key;
		return aes;
	}
	#endregion
}
