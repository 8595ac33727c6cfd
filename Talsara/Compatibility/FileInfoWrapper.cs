/*
 * Exposes one file through IFileInfo by forwarding every member to a single System.IO.FileInfo
 * built from the given name.
 */
using System.IO;
using Talsara.Abstraction;

namespace Talsara.Compatibility
{
    /// <summary>
    /// IFileInfo over a System.IO.FileInfo.
    /// </summary>
    public class FileInfoWrapper : IFileInfo
    {
        private readonly FileInfo fileInfo;

        public FileInfoWrapper(string fileName)
        {
            fileInfo = new FileInfo(fileName);
        }

        /// <summary>
        /// Refresh rereads the file's state, so Exists and Length show the disk at each read
        /// instead of FileInfo's cached values; the names need no refresh.
        /// </summary>
        public bool Exists { get { fileInfo.Refresh(); return fileInfo.Exists; } }

        public string FullName { get { return fileInfo.FullName; } }

        public long Length { get { fileInfo.Refresh(); return fileInfo.Length; } }

        public string Name { get { return fileInfo.Name; } }

        public void Delete()
        {
            fileInfo.Delete();
        }

        public Stream OpenRead()
        {
            return fileInfo.OpenRead();
        }

        public Stream OpenWrite()
        {
            return fileInfo.OpenWrite();
        }
    }
}
