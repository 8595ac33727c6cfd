using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Talsara.Wpf.Dialogs.FileSystem.Interop
{
	/// <summary>
	/// Reads string resources of a Windows module (e.g. comdlg32.dll), loaded as a data file.
	/// </summary>
	internal sealed class Win32Resources
	{
		private const uint LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
		private const int MAX_STRING_LENGTH = 4096;

		private readonly IntPtr _moduleHandle;

		public Win32Resources(string module)
		{
			_moduleHandle = LoadLibraryEx(module, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
			if (_moduleHandle == IntPtr.Zero)
				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
		}

		public string LoadString(uint id)
		{
			var buffer = new StringBuilder(MAX_STRING_LENGTH);
			if (LoadString(_moduleHandle, id, buffer, buffer.Capacity) == 0)
				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			return buffer.ToString();
		}

		/// <summary>
		/// Fills the %1, %2 ... inserts of the resource string with args.
		/// </summary>
		public string FormatString(uint id, params string[] args)
		{
			var text = LoadString(id);
			// From the highest insert down, so %1 does not match the start of %10.
			for (var i = args.Length; i > 0; i--)
				text = text.Replace("%" + i, args[i - 1]);
			return text;
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);
	}
}
