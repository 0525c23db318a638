using System;
using System.Text;
using UnityEngine;

/// <summary>
/// The save-data encoding of the game. Every PlayerPrefs key and value
/// that should not be read or edited in the preferences file goes
/// through here; each call has its exact reverse.
/// </summary>
public static class gEncrypt {

#region fields

	/// <summary>
	/// Mixed into ToDB/FromDB byte by byte; a change makes every stored entry unreadable.
	/// </summary>
	private static readonly byte[] dbKey = Encoding.ASCII.GetBytes("wS7cc9Rk2qLm4Tz");

	/// <summary>
	/// Digits of EncryptINT: no lower case letters, so an encoded int never holds "x0f".
	/// </summary>
	private const string intDigits = "QWERTZUIOPASDFGH";

	/// <summary>
	/// Mixed into every encoded int, so small numbers don't read as small.
	/// </summary>
	private const uint intMask = 0x5A3C96E1;

	private const string rndChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

#endregion

#region strings

	/// <summary>
	/// Encodes a string for storage: its UTF-8 bytes mixed with the key, as Base64.
	/// The same input always gives the same output, so keys can be encoded too.
	/// </summary>
	public static string ToDB(string input) {
		return Convert.ToBase64String(mix(Encoding.UTF8.GetBytes(input ?? string.Empty)));
	}

	/// <summary>
	/// Reverses ToDB. An empty (or missing) entry gives an empty string.
	/// </summary>
	public static string FromDB(string input) {
		if(string.IsNullOrEmpty(input)) { return string.Empty; }
		return Encoding.UTF8.GetString(mix(Convert.FromBase64String(input)));
	}

	private static byte[] mix(byte[] data) {
		for(int i = 0; i < data.Length; i++) {
			data[i] = (byte)(data[i] ^ dbKey[i % dbKey.Length] ^ (byte)(i * 31));
		}
		return data;
	}

	public static string ToB64(string input) {
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
	}

	public static string FromB64(string input) {
		return Encoding.UTF8.GetString(Convert.FromBase64String(input));
	}

#endregion

#region integers

	/// <summary>
	/// Encodes an int as 8 digits of intDigits and one check digit.
	/// </summary>
	public static string EncryptINT(int input) {
		uint v = unchecked((uint)input ^ intMask);
		StringBuilder sb = new StringBuilder(9);
		int check = 0;
		for(int i = 7; i >= 0; i--) {
			int nibble = (int)((v >> (i * 4)) & 0xF);
			check += nibble * (i + 1);
			sb.Append(intDigits[nibble]);
		}
		sb.Append(intDigits[check % 16]);
		return sb.ToString();
	}

	/// <summary>
	/// Reverses EncryptINT; text that is no encoded int throws a FormatException.
	/// </summary>
	public static int DecryptINT(string input) {
		if(input == null || input.Length != 9) { throw new FormatException("[gEncrypt]: No encoded int."); }
		uint v = 0;
		int check = 0;
		for(int i = 0; i < 9; i++) {
			int nibble = intDigits.IndexOf(input[i]);
			if(nibble < 0) { throw new FormatException("[gEncrypt]: No encoded int."); }
			if(i == 8) {
				if(nibble != check % 16) { throw new FormatException("[gEncrypt]: Check digit mismatch."); }
				break;
			}
			check += nibble * (8 - i);
			v = (v << 4) | (uint)nibble;
		}
		return unchecked((int)(v ^ intMask));
	}

#endregion

	/// <summary>
	/// Exactly n random letters and digits.
	/// </summary>
	public static string GetRndChars(int n) {
		StringBuilder sb = new StringBuilder(n);
		for(int i = 0; i < n; i++) {
			sb.Append(rndChars[UnityEngine.Random.Range(0, rndChars.Length)]);
		}
		return sb.ToString();
	}
}
