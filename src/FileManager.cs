/*
 * Small static helpers: OpenUrl hands a string to the shell, and GetFileMD5 returns a file's MD5
 * as a hex string, or an empty string for a missing file or any read failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using log4net;

namespace Zenvitor.AirPlayer
{
	public static class FileManager
	{
		private static ILog log = LogManager.GetLogger(typeof(FileManager));

		public static void OpenUrl(string url)
		{
			// Empty or null URLs are ignored, and any failure to launch is swallowed, so callers
			// never see an exception.
			if (!string.IsNullOrEmpty(url))
			{
				try
				{
					Process.Start(url);
				}
				catch
				{
				}
			}
		}

		public static string GetFileMD5(string filePath, bool upperCase = true)
		{
			if (!File.Exists(filePath))
			{
				return "";
			}
			try
			{
				using (FileStream inputStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				{
					MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
					byte[] hash = md5.ComputeHash(inputStream);
					inputStream.Close();
					StringBuilder stringBuilder = new StringBuilder();
					for (int i = 0; i < hash.Length; i++)
					{
						// X2 or x2 gives two hex digits per byte, so the 16-byte hash becomes 32
						// characters.
						stringBuilder.Append(hash[i].ToString(upperCase ? "X2" : "x2"));
					}
					return stringBuilder.ToString();
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("{0}:{1}.", filePath, ex.Message);
			}
			return "";
		}
	}
}
