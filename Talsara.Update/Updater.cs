/*
 * Starts updater.exe to check the given URL without waiting for it, and logs any launch exception
 * instead of throwing it.
 */
using System;
using System.Diagnostics;

namespace Talsara.Update
{
	public static class Updater
	{
		public static void CheckForUpdates(string updatesInfoUrl)
		{
			try
			{
				// Wrapping the URL in quotes and escaping inner quotes keeps it one command-line
				// argument.
				string quotedUrl = "\"" + (updatesInfoUrl ?? string.Empty).Replace("\"", "\\\"") + "\"";
				using (var process = Process.Start("updater.exe", "/checknow -minuseractions -url " + quotedUrl))
				{
					if (process != null)
					{
						// Close releases the process handle without waiting for the updater to
						// exit.
						process.Close();
					}
				}
			}
			catch (Exception e)
			{
				TalsaraUpdateEventSource.Log.StartUpdateSilentFailed(e);
			}
		}
	}
}
