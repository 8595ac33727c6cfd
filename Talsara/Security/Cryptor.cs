/*
 * Encrypts and decrypts byte arrays, strings, files and streams with Rijndael under a key and IV.
 * Password overloads derive the key and IV with Rfc2898DeriveBytes over the password and a salt,
 * falling back to a shared default salt when none is given. Decryption therefore needs the same
 * password and salt that were used to encrypt. String forms encrypt UTF-16 bytes and carry the
 * ciphertext as Base64, while the file and stream forms push data through a CryptoStream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Talsara.Security
{
	/// <summary>
	/// Simple encryption and decryption using a Rijndael symetric algorithm.
	/// </summary>
	public static class Cryptor
	{
		// Placeholder salt; replace with the application's own value.
		static readonly byte[] _defaultSalt = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };

		/// <summary>
		/// The key and IV must have lengths Rijndael accepts; setting other lengths throws.
		/// </summary>
		public static byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv)
		{
			if (clearData == null) throw new ArgumentNullException("clearData");
			if (key == null) throw new ArgumentNullException("key");
			if (iv == null) throw new ArgumentNullException("iv");

			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = key;
			alg.IV = iv;
			CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(clearData, 0, clearData.Length);
			// Closing flushes the final padded block into ms, and ToArray still works on the
			// closed MemoryStream; with the default PKCS7 padding, 20 input bytes give 32 output
			// bytes.
			cs.Close();
			return ms.ToArray();
		}

		public static string Encrypt(string clearText, string password, byte[] salt = null)
		{
			//Contains unicode chars as opposed to Encoding.UTF8.
			byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
			Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt ?? _defaultSalt);
			//32 byte key, 16 byte IV.
			byte[] encryptedBytes = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
			// Decrypt(string, string, byte[]) reverses these steps from the Base64 text.
			return Convert.ToBase64String(encryptedBytes);
		}

		public static byte[] Encrypt(byte[] clearData, string password, byte[] salt = null)
		{
			var keyIv = CreateKeyAndIv(password, salt);
			return Encrypt(clearData, keyIv.Item1, keyIv.Item2);
		}

		public static Tuple<byte[], byte[]> CreateKeyAndIv(string password, byte[] salt)
		{
			// A salt shorter than 8 bytes makes Rfc2898DeriveBytes throw.
			Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt ?? _defaultSalt);
			// The key is the first 32 derived bytes and the IV the next 16, so the order of the
			// calls decides both values.
			return Tuple.Create(pdb.GetBytes(32), pdb.GetBytes(16));
		}

		public static void Encrypt(string fileIn, string fileOut, string password, byte[] salt = null)
		{
			FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
			FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
			var keyIv = CreateKeyAndIv(password, salt);
			Rijndael alg = Rijndael.Create();
			alg.Key = keyIv.Item1;
			alg.IV = keyIv.Item2;
			CryptoStream cs = new CryptoStream(fsOut, alg.CreateEncryptor(), CryptoStreamMode.Write);
			var buf = new byte[4096];
			int len;
			do
			{
				// The final read returns 0, the zero-length write does nothing, and the loop ends.
				len = fsIn.Read(buf, 0, 4096);
				cs.Write(buf, 0, len);
			}
			while (len != 0);
			// Closing the CryptoStream writes the last padded block and also closes fsOut.
			cs.Close();
			fsIn.Close();
		}

		public static byte[] Decrypt(byte[] cipherData, byte[] key, byte[] iv)
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = key;
			alg.IV = iv;
			var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(cipherData, 0, cipherData.Length);
			// Removing the padding happens on close, so a wrong password or corrupted data usually
			// throws here.
			cs.Close();
			return ms.ToArray();
		}

		public static string Decrypt(string cipherText, string password, byte[] salt = null)
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			var keyAndIv = CreateKeyAndIv(password, salt);
			byte[] decryptedData = Decrypt(cipherBytes, keyAndIv.Item1, keyAndIv.Item2);
			return Encoding.Unicode.GetString(decryptedData);
		}

		public static byte[] Decrypt(byte[] cipherData, string password, byte[] salt = null)
		{
			var keyAndIv = CreateKeyAndIv(password, salt);
			return Decrypt(cipherData, keyAndIv.Item1, keyAndIv.Item2);
		}

		/// <summary>
		/// Shared by the stream and file helpers so they derive the key and IV exactly as the array
		/// overloads do.
		/// </summary>
		static Rijndael CreateRijndael(string password, byte[] salt)
		{
			var storageKeyAndIv = CreateKeyAndIv(password, salt);
			var alg = Rijndael.Create();
			alg.Key = storageKeyAndIv.Item1;
			alg.IV = storageKeyAndIv.Item2;
			return alg;
		}

		public static Stream ReadEncrypted(Stream innerStream, string password, byte[] salt = null)
		{
			var alg = CreateRijndael(password, salt);
			// Disposing the returned stream also closes innerStream.
			return new CryptoStream(innerStream, alg.CreateDecryptor(), CryptoStreamMode.Read);
		}

		public static Stream WriteEncrypted(Stream innerStream, string password, byte[] salt = null)
		{
			var alg = CreateRijndael(password, salt);									
			// The last block is written only when the returned stream is closed or its final block
			// is flushed.
			return new CryptoStream(innerStream, alg.CreateEncryptor(), CryptoStreamMode.Write);
		}

		public static void Decrypt(string fileIn, string fileOut, string password, byte[] salt = null)
		{
			FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
			FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
			try
			{
				var alg = CreateRijndael(password, salt);
				var cs = new CryptoStream(fsOut, alg.CreateDecryptor(), CryptoStreamMode.Write);
				var buf = new byte[4096];
				int len;
				do
				{
					len = fsIn.Read(buf, 0, 4096);
					cs.Write(buf, 0, len);
				}
				while (len != 0);
				cs.Close();
			}
			finally
			{
				fsIn.Close();
				// fsOut was already closed through cs on success; closing it again is harmless and
				// covers the failure path.
				fsOut.Close();
			}
		}
	}
}
