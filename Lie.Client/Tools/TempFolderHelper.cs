using System;
using System.IO;

namespace Lie.Client.Tools
{
    /// <summary>
    /// Folders for the program's temporary files (rendered page images).
    /// </summary>
    public static class TempFolderHelper
    {
        /// <summary>
        /// Creates and returns a new, empty folder below the user's temp folder. Each call gives its
        /// own folder, so files of one rendering never overwrite those of another still shown.
        /// </summary>
        public static string GetTempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "Lie.Client", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
