using System;
using System.Collections;
using System.Text;
using UnityEngine;

// The state service's XOR coding: the UTF-8 bytes of the text XORed with those of the key (repeating), given as Base64.
// Encrypting a long text is spread over frames on a hidden object; decrypting is done at once.
public class XORCoroutine : MonoBehaviour
{
	#region -variables
	private const int _cBytesPerFrame = 16384;

	private static XORCoroutine _instance = null;
	#endregion

	#region -properties
	public static XORCoroutine Instance
	{
		get
		{
			// Made on first use, hidden and kept across scene loads, so coroutines started through
			// it outlive the scene that asked.
			if (_instance == null)
			{
				GameObject go = new GameObject("XORCoroutine");
				go.hideFlags = HideFlags.HideInHierarchy;
				UnityEngine.Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<XORCoroutine>();
			}
			return _instance;
		}
	}
	#endregion

	#region -coding
	// done gets the coded text, at once for a short text, frames later for a long one
	public void encrypt(string plain, string key, Action<string> done)
	{
		// The first block is XORed before StartCoroutine returns, so text of up to 16384 bytes
		// reaches done before encrypt returns. A null text is coded as empty.
		StartCoroutine(EncryptOverFrames(Encoding.UTF8.GetBytes(plain ?? string.Empty), KeyBytes(key), done));
	}

	public static string decrypt(string coded, string key)
	{
		// Whitespace around the Base64 is dropped first; text that still isn't Base64 makes
		// FromBase64String throw.
		byte[] bytes = Convert.FromBase64String(coded.Trim());
		Xor(bytes, KeyBytes(key), 0, bytes.Length);
		return Encoding.UTF8.GetString(bytes);
	}

	private IEnumerator EncryptOverFrames(byte[] bytes, byte[] key, Action<string> done)
	{
		// One block per frame: 40000 bytes are done as 16384, 16384 and 7232, and done is called
		// two frames later.
		for (int start = 0; start < bytes.Length; start += _cBytesPerFrame)
		{
			if (start > 0)
			{
				yield return null;
			}
			Xor(bytes, key, start, Math.Min(bytes.Length, start + _cBytesPerFrame));
		}
		done(Convert.ToBase64String(bytes));
	}

	private static byte[] KeyBytes(string key)
	{
		return Encoding.UTF8.GetBytes(key ?? string.Empty);
	}

	// an empty key leaves the bytes as they are
	private static void Xor(byte[] bytes, byte[] key, int start, int end)
	{
		if (key.Length == 0)
		{
			return;
		}
		for (int i = start; i < end; ++i)
		{
			// The key is indexed by the absolute position, so coding in blocks matches a single
			// pass, and running it again restores the bytes.
			bytes[i] ^= key[i % key.Length];
		}
	}
	#endregion
}
