/*
 * Launches an existing file through the operating system's shell, using the "Open" or the "Print"
 * verb, and hands the started Process back to the caller, who then owns it. Both methods run the
 * same steps and differ only in the verb.
 */
using System.Diagnostics;
using System.IO;

namespace Talsara.Extensions
{
    public static class FileInfoExtensions
    {
        public static Process Open(this FileInfo value)
        {
            // FileInfo caches what it knows about the file, so a file created after this FileInfo
            // was made can still count as missing until Refresh is called.
            if (!value.Exists)
            {
                throw new FileNotFoundException("File doesn't exist");
            }
            var info = new ProcessStartInfo
            {
                FileName = value.FullName,
                Verb = "Open"
            };

            var process = new Process
            {
                StartInfo = info
            };
            process.Start();

            return process;
        }

        public static Process Print(this FileInfo value)
        {
            if (!value.Exists)
            {
                throw new FileNotFoundException("File doesn't exist");
            }
            var info = new ProcessStartInfo
            {
                FileName = value.FullName,
                Verb = "Print"
            };

            var process = new Process
            {
                StartInfo = info
            };
            process.Start();

            return process;
        }
    }
}
