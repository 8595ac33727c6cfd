/*
 * Looks up text from the system common-dialog library, comdlg32.dll, by named resource id.
 */
namespace Talsara.Wpf.Dialogs.FileSystem.Interop
{
	internal static class ComDlgResources
	{
		/// <summary>
		/// Created once, when the class is first used, and shared by both lookups.
		/// </summary>
		private static readonly Win32Resources _resources = new Win32Resources("comdlg32.dll");

		public enum ComDlgResourceId
		{
			OpenButton = 370,
			Open = 384,
			FileNotFound = 391,
			CreatePrompt = 402,
			ReadOnly = 427,
			ConfirmSaveAs = 435
		}

		public static string LoadString(ComDlgResourceId id)
		{
			return _resources.LoadString((uint) id);
		}

		public static string FormatString(ComDlgResourceId id, params string[] args)
		{
			// Passes the id as an unsigned number along with the arguments.
			return _resources.FormatString((uint) id, args);
		}
	}
}
