/*
 * Returns true when the Windows major version is below 6, meaning XP or older.
 */
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using log4net;

namespace Zenvitor.AirPlayer
{
	public static class SystemOperation
	{
		public static bool IsXPorOlder()
		{
			return Environment.OSVersion.Version.Major < 6;
		}
	}
}
