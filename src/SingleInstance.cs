/*
 * Keeps one running copy per entry assembly via a named mutex; CreateMutex returns true only in
 * the first process and false on any error.
 */
using System.Reflection;
using System.Threading;

namespace Zenvitor.AirPlayer
{
	public static class SingleInstance
	{
		private static Mutex mutex;

		public static bool CreateMutex()
		{
			bool createdNew = false;
			try
			{
				mutex = new Mutex(initiallyOwned: true, Assembly.GetEntryAssembly().FullName, out createdNew);
			}
			catch
			{
			}
			return createdNew;
		}

		public static void ReleaseMutex()
		{
			try
			{
				if (mutex != null)
				{
					mutex.Close();
				}
			}
			catch
			{
			}
		}
	}
}
