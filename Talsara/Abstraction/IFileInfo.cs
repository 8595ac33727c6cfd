/*
 * Describes a file by name, full path, size and existence, with delete and read or write streams.
 */
using System.IO;

namespace Talsara.Abstraction
{
    public interface IFileInfo
    {
        void Delete();

        bool Exists { get; }

        string FullName { get; }

        long Length { get; }

        string Name { get; }

        Stream OpenRead();

        Stream OpenWrite();
    }
}
