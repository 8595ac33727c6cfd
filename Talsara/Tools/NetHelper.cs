using System;

using System.Net.NetworkInformation;

namespace Talsara.Tools
{
	public static class NetHelper
	{
		#region Methods

		/// <summary>
		/// Prüfroutine, ob die angegebene Adresse per Ping erreichbar ist.
		/// </summary>
		/// <returns>True wenn die Adresse erreichbar ist</returns>
		public static bool Ping(string url)
		{
			try
			{
				var ping = new Ping();
				var reply = ping.Send(url);
				return reply != null && reply.Status == IPStatus.Success;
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
