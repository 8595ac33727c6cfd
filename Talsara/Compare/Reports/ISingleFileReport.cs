using System.Collections.Generic;
using System.IO;

namespace Talsara.Compare.Reports
{
    /// <summary>
    /// Interface for single file difference reports.
    /// </summary>
    public interface ISingleFileReport
    {
        /// <summary>
        /// Output a file which describes differences in the comparison.
        /// </summary>
        /// <param name="differences">List of differences to output</param>
        /// <param name="filePath">Path of new file.</param>
        void OutputFile(List<Difference> differences, string filePath);

        /// <summary>
        /// Output differences to a stream.
        /// </summary>
        /// <param name="differences">List of differences to output</param>
        /// <param name="stream">Stream to write to.</param>
        void OutputStream(List<Difference> differences, Stream stream);

        /// <summary>
        /// Output differences in a string.
        /// </summary>
        /// <param name="differences">List of differences to output</param>
        string OutputString(List<Difference> differences);

        /// <summary>
        /// Launche associated application to view the report file, passing it the given path.
        /// The output is passed as a path to a file that is probably in a temporarily location and
        /// if should not be treated as permanent.
        /// </summary>
        /// <param name="filePath">Path of new file to use as an argument to the associated command</param>
        void LaunchApplication(string filePath);
    }
}
