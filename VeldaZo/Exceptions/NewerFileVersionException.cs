/*
 * Exception reporting a file whose version number is newer than the one expected, and keeping both
 * numbers.
 */
using System;

namespace VeldaZo.Exceptions
{
    public class NewerFileVersionException : Exception
    {
        /// <summary>
        /// The message is built by a static helper because instance members cannot be used before
        /// the base call; (3, 5) gives "...Expected file version: 3, found file version: 5".
        /// </summary>
        public NewerFileVersionException(int expectedFileVersion, int foundFileVersion)
            : base(BuildMessage(expectedFileVersion, foundFileVersion))
        {
            ExpectedFileVersion = expectedFileVersion;
            FoundFileVersion = foundFileVersion;
        }

        private static string BuildMessage(int expectedFileVersion, int foundFileVersion)
        {
            return $"Newer file version detected. Expected file version: {expectedFileVersion}, found file version: {foundFileVersion}";
        }

        public int ExpectedFileVersion { get; set; }

        public int FoundFileVersion { get; set; }
    }
}
