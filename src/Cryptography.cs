/*
 * Encrypts a JSON string with AES in CBC mode and PKCS7 padding, and returns the ciphertext as
 * Base64 together with a fresh random IV string. Decryption reverses the same steps.
 * EncryptAesBase64 turns the string into UTF-8 bytes, calls EncryptAes, which makes the IV through
 * CreatePassword, and then Base64-encodes the result. DecryptAesBase64 needs that same IV string
 * passed back, so callers must store the IV alongside the Base64 text. Both directions build their
 * cipher from the same static key and settings, so those settings must stay identical.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

namespace TelvaBex {
	/// <summary>
	/// Stateless helper class; every member is static, and the only shared data are read-only
	/// constants.
	/// </summary>
	public class Cryptography
	{
		// AES 暗号化に必要な情報
		static readonly string LogPrefix = "<Cryptography> ";
		/// <summary>
		/// The UTF-8 bytes of this string are the AES key, so it must encode to exactly 32 bytes to
		/// match KeySize 256.
		/// </summary>
		static readonly string EncryptKey = "REPLACE_WITH_32_BYTE_SECRET_KEY!";
		/// <summary>
		/// The IV length in characters. Each character from PasswordChars is one UTF-8 byte, so 16
		/// characters give the 16-byte IV that a 128-bit block needs.
		/// </summary>
		static readonly int    EncryptPasswordCount = 16;

		// JSON データを AES 暗号化して Base64 にして返す
		public static void EncryptAesBase64(string json, out string iv, out string base64)
		{
			// UTF8 でバイト配列に変換
			byte[] src = Encoding.UTF8.GetBytes(json);
			// Example: a 20-byte JSON string pads to 32 bytes of ciphertext, and those 32 bytes
			// become 44 Base64 characters.
			byte[] dst;
			// AES 暗号化
			EncryptAes(src, out iv, out dst);
			// Base64 に変換する
			base64 = Convert.ToBase64String(dst);
		}

		// Base64 から生で呼び出し可能な JSON データを返す
		public static void DecryptAesBase64(string base64, string iv, out string json)
		{
			// Base64 をデコードして AES 暗号化済みデータに戻す
			byte[] src = Convert.FromBase64String(base64);
			// Filled by DecryptAes with a buffer as long as the ciphertext; the bytes past the
			// plaintext stay zero.
			byte[] dst;
			// AES 復号化
			DecryptAes(src, iv, out dst);
			// UTF8 で文字列変換
			json = Encoding.UTF8.GetString(dst).Trim('\0'); // 最後の文字が 0 だったら消す
		}

		/// <summary>
		/// Returns the IV as a string, because the caller must keep it to decrypt later; a
		/// different IV is made on every call.
		/// </summary>
		private static void EncryptAes(byte[] src, out string iv, out byte[] dst)
		{
			// AES/CBC/PKCS7Padding を想定しています
			// 暗号化の際に利用する iv は毎回変えて良いので CreatePassword 関数で作ります
			iv = CreatePassword(EncryptPasswordCount);
			dst = null;
			// The same padding, mode and sizes are set in DecryptAes; a mismatch would make
			// decryption fail or return garbage.
			using (var cryptProv = new RijndaelManaged())
			{
				cryptProv.Padding = PaddingMode.PKCS7;
				cryptProv.Mode = CipherMode.CBC;
				cryptProv.KeySize = 256;
				cryptProv.BlockSize = 128;
				var keyByte = Encoding.UTF8.GetBytes(EncryptKey);
				var initVectorByte = Encoding.UTF8.GetBytes(iv);
				using (var encryptor = cryptProv.CreateEncryptor(keyByte, initVectorByte))
				{
					using (var _out = new MemoryStream())
					{
						using (var _crypt = new CryptoStream(_out, encryptor, CryptoStreamMode.Write))
						{
							_crypt.Write(src, 0, src.Length);
							// Writes the PKCS7 padding block; without it the last partial block
							// would be missing from the output.
							_crypt.FlushFinalBlock();
							// Read while the CryptoStream is still open, after FlushFinalBlock, so
							// the buffer already holds every ciphertext byte.
							dst = _out.ToArray();
						}
					}
				}
			}
		}

		/// <summary>
		/// Expects the IV string returned by the matching EncryptAes call; a different IV garbles
		/// the first block.
		/// </summary>
		private static void DecryptAes(byte[] src, string iv, out byte[] dst)
		{
			// 暗号化済みのデータは元の文字の数よりも少なくなることはないのでデカめの配列確保 
			dst = new byte[src.Length];
			using (var cryptProv = new RijndaelManaged())
			{
				cryptProv.Padding = PaddingMode.PKCS7;
				cryptProv.Mode = CipherMode.CBC;
				cryptProv.KeySize = 256;
				cryptProv.BlockSize = 128;
				var keyByte = Encoding.UTF8.GetBytes(EncryptKey);
				var initVectorByte = Encoding.UTF8.GetBytes(iv);
				using (var decryptor = cryptProv.CreateDecryptor(keyByte, initVectorByte))
				{
					// Wraps the ciphertext in a read stream, so decryption happens as the
					// CryptoStream is read.
					using (var _out = new MemoryStream(src))
					{
						using (var _crypt = new CryptoStream(_out, decryptor, CryptoStreamMode.Read))
						{
							// Reads until the stream ends, since one Read may return part of the
							// data; the unused trailing zeros are trimmed by DecryptAesBase64.
							int len = 0, read;
							while ((read = _crypt.Read(dst, len, dst.Length - len)) > 0) len += read;
						}
					}
				}
			}
		}

		/// <summary>
		/// 62 alphanumeric characters, all single-byte in UTF-8, so the IV byte count equals the
		/// character count.
		/// </summary>
		static readonly string PasswordChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
		static readonly int PasswordCharsLength = PasswordChars.Length;

		/// <summary>
		/// Builds count random characters from a cryptographic RNG, one 4-byte draw per character.
		/// </summary>
		private static string CreatePassword(int count)
		{
			StringBuilder builder = new StringBuilder(count);
			using (var rng = RandomNumberGenerator.Create())
			{
				byte[] randomBytes = new byte[4];
				for (int i = count-1; i >= 0; i--)
				{
					rng.GetBytes(randomBytes);
					uint value = BitConverter.ToUInt32(randomBytes, 0);
					// Maps the 32-bit value onto an index from 0 to 61 by remainder; for example,
					// 125 % 62 gives index 1, the character '1'.
					char c = PasswordChars[(int)(value % (uint)PasswordCharsLength)];
					builder.Append(c);
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Calls to this method are compiled away unless UNITY_EDITOR or DEVELOPMENT_BUILD is
		/// defined.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		private static void LogFormat(string format, params object[] args)
		{
			UnityEngine.Debug.LogFormat(LogPrefix + format, args);
		}
	}
}
