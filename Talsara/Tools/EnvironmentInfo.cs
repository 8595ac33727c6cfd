using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace Talsara.Tools
{
	/// <summary>
	/// Facts about the running program and machine, as written into error reports.
	/// </summary>
	public static class EnvironmentInfo
	{
		// System.Deployment is reached through reflection, because Mono has no such assembly.
		private const string APPLICATION_DEPLOYMENT = "System.Deployment.Application.ApplicationDeployment, System.Deployment, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

		public static string MachineName { get { return Environment.MachineName; } }

		public static string OSVersion { get { return Environment.OSVersion.ToString(); } }

		public static string UserName { get { return Environment.UserName; } }

		public static Version GetEntryAssemblyVersion()
		{
			var assembly = Assembly.GetEntryAssembly();
			return assembly != null ? assembly.GetName().Version : null;
		}

		public static string GetEntryAssemblyLocation()
		{
			var assembly = Assembly.GetEntryAssembly();
			return assembly != null ? assembly.Location : null;
		}

		public static bool IsNetworkDeployed()
		{
			var deployment = GetDeploymentType();
			return deployment != null && (bool)deployment.GetProperty("IsNetworkDeployed").GetValue(null, null);
		}

		/// <summary>
		/// Null unless the program was installed through ClickOnce.
		/// </summary>
		public static Version GetClickOnceVersion()
		{
			if (!IsNetworkDeployed()) return null;
			var current = GetDeploymentType().GetProperty("CurrentDeployment").GetValue(null, null);
			return (Version)current.GetType().GetProperty("CurrentVersion").GetValue(current, null);
		}

		/// <summary>
		/// The physical address of the first network interface that has one, or null.
		/// </summary>
		public static string GetFirstMacAddress()
		{
			return NetworkInterface.GetAllNetworkInterfaces()
				.Select(nic => nic.GetPhysicalAddress().ToString())
				.FirstOrDefault(address => !string.IsNullOrEmpty(address));
		}

		private static Type GetDeploymentType()
		{
			try
			{
				return Type.GetType(APPLICATION_DEPLOYMENT, false);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
