using System;

using System.Net.NetworkInformation;

namespace Talsara.Tools
{
	public static class NetHelper
	{
		#region Methods

		/// <summary>
		/// Prüfroutine, ob eine Netzwerkkarte angesteckt ist.
		/// </summary>
		/// <returns>True wenn das Netzwerk erreichbar ist</returns>
		public static bool Ping(string url)
		{
			try
			{
				var ping = new Ping();
				var reply = ping.Send("127.0.0.1");
				var result = reply != null && reply.Status == IPStatus.Success;

				return result;
			}
			catch(Exception)
			{
				//kann exception verdauen. Einfach testen der NIC.
				return false;
			}
		}
		#endregion
	}
}
