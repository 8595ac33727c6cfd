using System;
using System.IO;
using System.Reflection;
using Talsara.Compatibility;

namespace Talsara.Tools
{
	public static class FileSystemHelper
	{
		private static string _applicationFolder;

		/// <summary>
		/// The folder of the entry assembly (else of this library), looked up once.
		/// </summary>
		public static string GetApplicationFolderCached()
		{
			if (_applicationFolder == null)
			{
				var assembly = Assembly.GetEntryAssembly() ?? typeof(FileSystemHelper).Assembly;
				_applicationFolder = Path.GetDirectoryName(assembly.Location);
			}
			return _applicationFolder;
		}

		/// <summary>
		/// SHA-512 of the data as hexadecimal text, so equal contents give equal hashes.
		/// </summary>
		public static string GetHash(byte[] data)
		{
			var hash = new CreateHashImplementation().ComputeHashSha512(data);
			return BitConverter.ToString(hash).Replace("-", string.Empty);
		}
	}
}
