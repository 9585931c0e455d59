/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV derived from a password by
 * PBKDF2 (Rfc2898DeriveBytes). Encode and Decode each create a RijndaelManaged with its default
 * sizes, get the key and IV from GenerateKey, and run one TransformFinalBlock; the ciphertext is
 * carried as Base64. Derivation is deterministic, so the same password gives the same key and IV
 * on both sides. Failures are logged or swallowed and come back as an empty string instead of an
 * exception.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Cryptgraphy
{
	public class Cipher
	{
		internal static class Security
		{
			internal static readonly string SALT = @"SALT_PLACEHOLDER";
			internal static readonly string PASS = @"PASS_PLACEHOLDER";
			internal static readonly int Iteration = 1000;
		}

		internal static void GenerateKey(int keySize, out byte[] key, int blockSize, out byte[] iv, string pass = null)
		{
			var saltByte = Encoding.UTF8.GetBytes(Security.SALT);

			// A null pass falls back to Security.PASS, so Encode and Decode called without a
			// password still agree on the key.
			var rd = new Rfc2898DeriveBytes(pass ?? Security.PASS, saltByte);
			rd.IterationCount = Security.Iteration;

			// With RijndaelManaged defaults (256-bit key, 128-bit block) this takes 32 key bytes,
			// then the next 16 bytes of the same stream as the IV.
			key = rd.GetBytes(keySize / 8);
			iv = rd.GetBytes(blockSize / 8);
		}

		public static string Encode(string source, string pass = null)
		{
			byte[] key = null, iv = null;
            
			var rmCrypto = new RijndaelManaged();

			GenerateKey(rmCrypto.KeySize, out key, rmCrypto.BlockSize, out iv, pass);
            
			rmCrypto.Key = key;
			rmCrypto.IV = iv;
            
			var ascii = Encoding.UTF8.GetBytes(source);
			var encryptor = rmCrypto.CreateEncryptor();

			var encodeText = string.Empty;
            
			try
			{
				var encryptBytes = encryptor.TransformFinalBlock(ascii, 0, ascii.Length);
				encodeText = Convert.ToBase64String(encryptBytes);
			}
			catch(Exception e)
			{
				UnityEngine.Debug.LogWarning("FastPrefs Encode : Encoding failed!! ->\n" + e);
			}
            
			encryptor.Dispose();
            
			return encodeText;
		}

		public static string Decode(string source, string pass = null)
		{
			byte[] key = null, iv = null;

			var rmCrypto = new RijndaelManaged();

			GenerateKey(rmCrypto.KeySize, out key, rmCrypto.BlockSize, out iv, pass);

			rmCrypto.Key = key;
			rmCrypto.IV = iv;

			string decodeText = string.Empty;
			try
			{
				byte[] encryptBytes = Convert.FromBase64String(source);

				using(var decryptor = rmCrypto.CreateDecryptor())
				{
					try
					{
						byte[] decryptBytes = decryptor.TransformFinalBlock(encryptBytes, 0, encryptBytes.Length);

						decodeText = Encoding.UTF8.GetString(decryptBytes);
					}
					catch (Exception e)
					{
						UnityEngine.Debug.LogWarning("FastPrefs Decode : Decoding failed!! ->\n" + e);
					}
				}
			}
			catch
			{
				// Invalid Base64 from FromBase64String lands here and returns an empty string
				// without logging.
				decodeText = string.Empty;
			}

			return decodeText;
		}
	}
}
