/*
 * Encrypts and decrypts strings with TripleDES, using a key and IV read as Base64 from the
 * encryptionKey and encryptionIV app settings. Encrypt turns the text into UTF-16 bytes, streams
 * them through an encryptor into memory and returns Base64. Decrypt reverses each step, so it only
 * accepts strings made by Encrypt with the same key and IV.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TelbeTro.Suite.Core.Utils.Security
{
	/// <summary>
	/// Summary description for Encryption.
	/// </summary>
	public class Encryption
	{
		public Encryption()
		{
		}

		public static string Encrypt(string Source)
		{
			UnicodeEncoding ByteConverter = new UnicodeEncoding();
			byte[] bytes = ByteConverter.GetBytes(Source);
			byte[] btKey = Convert.FromBase64String(ConfigurationManager.AppSettings["encryptionKey"]);
			byte[] btIV = Convert.FromBase64String(ConfigurationManager.AppSettings["encryptionIV"]);

			MemoryStream msReader = new MemoryStream(bytes);
			MemoryStream msWriter = new MemoryStream();

			byte[] buffer = new byte[100];

			long lngBytesRead = 0;
			long lngLen = msReader.Length;

			int intBytes;

			TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
			CryptoStream csWriter = new CryptoStream(msWriter, des.CreateEncryptor( btKey,btIV ),CryptoStreamMode.Write);

			// Copies the input in 100-byte chunks; for example, 250 bytes are written as 100, 100
			// and 50.
			while( lngBytesRead < lngLen )
			{
				intBytes = msReader.Read(buffer, 0, 100);
				csWriter.Write(buffer, 0, intBytes );
				lngBytesRead += intBytes;
			}

			// Closing the CryptoStream flushes the last padded block, so msWriter is complete only
			// after this call; a 10-byte input yields 16 bytes.
			csWriter.Close();

			byte[] outBytes = msWriter.ToArray();

			return Convert.ToBase64String(outBytes);
		}//end of method encrypt

		public static string Decrypt(string Source)
		{
			byte[] bytes = Convert.FromBase64String(Source);
			byte[] btKey = Convert.FromBase64String(ConfigurationManager.AppSettings["encryptionKey"]);
			byte[] btIV = Convert.FromBase64String(ConfigurationManager.AppSettings["encryptionIV"]);

			MemoryStream msReader = new MemoryStream(bytes);
			MemoryStream msWriter = new MemoryStream();

			byte[] buffer = new byte[100];

			long lngBytesRead = 0;
			long lngLen = msReader.Length;

			int intBytes;

			TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
			CryptoStream csWriter = new CryptoStream(msWriter, des.CreateDecryptor( btKey,btIV ),CryptoStreamMode.Write);

			while( lngBytesRead < lngLen )
			{
				intBytes = msReader.Read(buffer, 0, 100);
				csWriter.Write(buffer, 0, intBytes );
				lngBytesRead += intBytes;
			}

			// Close also strips the padding and may throw CryptographicException when the padding
			// is invalid.
			csWriter.Close();

			byte[] outBytes = msWriter.ToArray();

			UnicodeEncoding ByteConverter = new UnicodeEncoding();
			return ByteConverter.GetString(outBytes);

		}
	}
}
