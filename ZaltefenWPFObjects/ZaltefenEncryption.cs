using System;
using System.Security.Cryptography;
using System.Text;

namespace ZaltefenWPFObjects
{
	/// <summary>
	/// Base64 of UTF-8 text, and encryption of stored values with Windows data protection in the
	/// machine scope, so any user of this machine can read a value that another one stored.
	/// </summary>
	public class ZaltefenEncryption
	{
		/// <summary>
		/// Null, or text that is not Base64, gives null.
		/// </summary>
		public static String DecodeFromBase64(String text)
		{
			if (text == null)
			{
				return null;
			}

			try
			{
				return Encoding.UTF8.GetString(Convert.FromBase64String(text));
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public static String EncodeToBase64(String text)
		{
			if (text == null)
			{
				return null;
			}

			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// Null or empty comes back as it is. A value that this machine cannot decrypt gives an
		/// empty string.
		/// </summary>
		public static String DecryptString(String cipher)
		{
			if (String.IsNullOrEmpty(cipher))
			{
				return cipher;
			}

			try
			{
				Byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(cipher), null, DataProtectionScope.LocalMachine);
				return Encoding.UTF8.GetString(plain);
			}
			catch (FormatException)
			{
				return String.Empty;
			}
			catch (CryptographicException)
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Null gives null; anything else gives Base64 text.
		/// </summary>
		public static String EncryptString(String plain)
		{
			if (plain == null)
			{
				return null;
			}

			Byte[] cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(plain), null, DataProtectionScope.LocalMachine);
			return Convert.ToBase64String(cipher);
		}
	}
}
