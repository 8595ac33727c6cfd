/*
 * Reads, writes, lists and deletes files by relative path, either in the application folder on
 * disk or in the machine-level isolated store for the application. Each public operation reads
 * StorageMode and switches to the matching private helper, so both back ends share one calling
 * convention. The mode is picked once, on first read, from whether the application is network
 * deployed, unless a caller sets it first. File-system helpers resolve the relative path under the
 * cached application folder, while isolated-storage helpers pass it to the store unchanged.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;

namespace Talsara.Tools
{
	/// <summary>
	/// Speichert und liest Dateien im IO bzw. Isolated Storage
	/// </summary>
	public static class IdealFile
	{
		#region Fields

		private static readonly object _lockObject = new object();

		/// <summary>
		/// Null until first read or set; afterwards it holds the chosen back end for the rest of
		/// the process.
		/// </summary>
		private static StorageMode? _storageMode;

		#endregion

		#region Properties

		public static StorageMode StorageMode
		{
			get
			{
				if (!_storageMode.HasValue)
				{
					lock (_lockObject)
					{
						if (!_storageMode.HasValue)
						{
							// Double-checked under the lock so concurrent first reads settle on
							// one mode; network-deployed applications get isolated storage, all
							// others the file system.
							_storageMode = EnvironmentInfo.IsNetworkDeployed() ? StorageMode.IsolatedStorage : StorageMode.FileSystem;
						}
					}
				}
				// Muss niemals null sein, weil oben zugewiesen
				return _storageMode.Value;
			}

			// Setting overrides the lazy choice, and later calls use the new back end; files
			// written through the old one stay where they are.
			set
			{
				_storageMode = value;
			}
		}

		public static string RootFolder => GetAbsolutePath(null);

		#endregion

		#region Methods

		/// <summary>
		/// A missing file is not an error in either mode; the call then does nothing.
		/// </summary>
		public static void Delete(string relativePath)
		{
			switch (StorageMode)
			{
				case StorageMode.FileSystem:
					var absolutePath = GetAbsolutePath(relativePath);
					if (File.Exists(absolutePath))
					{
						File.Delete(absolutePath);
					}

					break;
				case StorageMode.IsolatedStorage:
					using (var isoStore = GetIsoStore())
					{
						if (isoStore.FileExists(relativePath))
						{
							isoStore.DeleteFile(relativePath);
						}
					}

					break;
				default:
					throw new NotImplementedException($"Der StorageMode '{StorageMode}' wurde nicht implementiert!");
			}
		}

		/// <summary>
		/// Prüft, ob eine Datei am angegebenen Pfad existiert
		/// </summary>
		/// <param name="relativePath">Der relative Pfad (d. h. ohne absoluten Rootpfad) zur Datei</param>
		/// <returns>True, falls eine Datei am angegebenen Pfad existiert, anderenfalls False</returns>
		public static bool Exists(string relativePath)
		{
			switch (StorageMode)
			{
				case StorageMode.FileSystem:
					var absolutePath = GetAbsolutePath(relativePath);
					return File.Exists(absolutePath);
				case StorageMode.IsolatedStorage:
					using (var isoStore = GetIsoStore())
					{
						return isoStore.FileExists(relativePath);
					}
				default:
					throw new NotImplementedException($"Der StorageMode '{StorageMode}' wurde nicht implementiert!");
			}
		}

		/// <summary>
		/// Returned paths are relative, joined with relativeFolderPath. Any exception, including an
		/// unhandled mode, yields an empty sequence instead of propagating.
		/// </summary>
		public static IEnumerable<string> GetFiles(string relativeFolderPath, string pattern = null)
		{
			try
			{
				switch (StorageMode)
				{
					case StorageMode.FileSystem:
						return FileSystemGetFiles(relativeFolderPath, pattern);
					case StorageMode.IsolatedStorage:
						return IsolatedStorageGetFiles(relativeFolderPath, pattern);
					default:
						throw new NotImplementedException($"Der StorageMode '{StorageMode}' wurde nicht implementiert!");
				}
			}
			catch
			{
				return new string[0];
			}
		}

		/// <summary>
		/// Lädt den kompletten Inhalt einer Datei in ein byte-Array
		/// </summary>
		/// <param name="relativePath">Der relative Pfad (d. h. ohne absoluten Rootpfad) zur Datei</param>
		/// <returns>Den kompletten Inhalt der Datei als zurückgeliefertes byte-Array</returns>
		public static byte[] ReadAllBytes(string relativePath)
		{
			switch (StorageMode)
			{
				case StorageMode.FileSystem:
					return FileSystemReadAllBytes(relativePath);
				case StorageMode.IsolatedStorage:
					return IsolatedStorageReadAllBytes(relativePath);
				default:
					throw new NotImplementedException($"Der StorageMode '{StorageMode}' wurde nicht implementiert!");
			}
		}

		/// <summary>
		/// Speichert den kompletten Inhalt eines byte-Arrays in eine Datei
		/// </summary>
		/// <param name="relativePath">Der relative Pfad (d. h. ohne absoluten Rootpfad) zur Datei</param>
		/// <param name="bytes">Das byte-Array, welches den zu speichernden Inhalt enthält</param>
		public static void WriteAllBytes(string relativePath, byte[] bytes)
		{
			switch (StorageMode)
			{
				case StorageMode.FileSystem:
					FileSystemWriteAllBytes(relativePath, bytes);
					break;
				case StorageMode.IsolatedStorage:
					IsolatedStorageWriteAllBytes(relativePath, bytes);
					break;

				default:
					throw new NotImplementedException($"Der StorageMode '{StorageMode}' wurde nicht implementiert!");
			}
		}

		public static string Combine(params string[] pathes)
		{
			return Path.Combine(pathes);
		}

		public static string GetFileNameWithoutExtension(string filename)
		{
			return Path.GetFileNameWithoutExtension(filename);
		}

		/// <summary>
		/// A null or blank path yields the application folder itself, which is how RootFolder is
		/// computed.
		/// </summary>
		private static string GetAbsolutePath(string relativePath)
		{
			var root = FileSystemHelper.GetApplicationFolderCached();
			return string.IsNullOrWhiteSpace(relativePath) ? root : Path.Combine(root, relativePath);
		}

		private static IsolatedStorageFile GetIsoStore()
		{
			// Each call opens a new store instance, and callers wrap it in using so it is disposed
			// after the operation.
			return IsolatedStorageFile.GetMachineStoreForApplication();
		}

		private static IEnumerable<string> FileSystemGetFiles(string relativeFolderPath, string pattern)
		{
			var absolutePath = GetAbsolutePath(relativeFolderPath);
			var directoryInfo = new DirectoryInfo(absolutePath);
			// A missing folder yields no entries. DirectoryInfo.GetFiles runs eagerly, so its
			// exceptions reach the catch in GetFiles.
			return !directoryInfo.Exists ? new string[0]
				: pattern == null ? directoryInfo.GetFiles().Select(fi => Path.Combine(relativeFolderPath, fi.Name))
				: directoryInfo.GetFiles(pattern).Select(fi => Path.Combine(relativeFolderPath, fi.Name));
		}

		private static byte[] FileSystemReadAllBytes(string relativePath)
		{
			var absolutePath = GetAbsolutePath(relativePath);
			var fileInfo = new FileInfo(absolutePath);
			// A missing file returns null rather than throwing, matching the isolated-storage
			// reader.
			if (!fileInfo.Exists)
			{
				return null;
			}

			return File.ReadAllBytes(absolutePath);
		}

		private static void FileSystemWriteAllBytes(string relativePath, byte[] bytes)
		{
			var absolutePath = GetAbsolutePath(relativePath);
			var fileInfo = new FileInfo(absolutePath);
			// Missing parent folders are created first so writing into a new subfolder succeeds;
			// an existing file is overwritten.
			if (fileInfo.Directory != null && !fileInfo.Directory.Exists)
			{
				fileInfo.Directory.Create();
			}

			File.WriteAllBytes(absolutePath, bytes);
		}

		private static IEnumerable<string> IsolatedStorageGetFiles(string relativeFolderPath, string pattern)
		{
			using (var isoStore = GetIsoStore())
			{
				// With a folder, the pattern (or * when null) is appended to it; with a blank
				// folder only top-level names are listed and the pattern is not applied.
				var searchPattern = !string.IsNullOrWhiteSpace(relativeFolderPath)
					? $"{relativeFolderPath}/{pattern ?? "*"}"
					: "*";
				var filenames = isoStore.GetFileNames(searchPattern);

				// The store returns bare names, so the folder is prefixed again to keep results
				// relative to the root. The array is read before the store is disposed.
				return string.IsNullOrWhiteSpace(relativeFolderPath)
					? filenames
					: filenames.Select(filename => Path.Combine(relativeFolderPath, filename));
			}
		}

		private static byte[] IsolatedStorageReadAllBytes(string relativePath)
		{
			using (var isoStore = GetIsoStore())
			{
				// Null for a missing file, as in the file-system reader.
				if (isoStore.FileExists(relativePath))
				{
					using (var isoStream = new IsolatedStorageFileStream(relativePath, FileMode.Open, isoStore))
					{
						var bytes = new byte[isoStream.Length];
						isoStream.Read(bytes, 0, bytes.Length);
						return bytes;
					}
				}

				return null;
			}
		}

		private static void IsolatedStorageWriteAllBytes(string relativePath, byte[] bytes)
		{
			using (var isoStore = GetIsoStore())
			{
				// Verzeichnisse, die nicht existieren, anlegen
				var folders = relativePath.Split(Path.DirectorySeparatorChar);
				// Each prefix except the last part, which is the file name, is ensured in turn: on
				// Windows, a\b\c.bin checks a, then a\b.
				for (var i = 0; i < folders.Length - 1; i++)
				{
					var folderChars = Path.DirectorySeparatorChar.ToString();
					var joinedFolders = string.Join(folderChars, folders.Take(i + 1));
					if (!isoStore.DirectoryExists(joinedFolders))
					{
						isoStore.CreateDirectory(joinedFolders);
					}
				}

				// FileMode.Create replaces any existing content of the file.
				using (var isoStream = new IsolatedStorageFileStream(relativePath, FileMode.Create, isoStore))
				{
					isoStream.Write(bytes, 0, bytes.Length);
				}
			}
		}
		#endregion
	}
}
