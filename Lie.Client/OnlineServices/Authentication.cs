/*
 * Keeps the signed-in user's credentials, id and role in static properties that any caller can
 * read or set. It also lazily loads an X.509 certificate from a resource embedded in the entry
 * assembly, named by the DnsIdentityCert setting, and caches it for the process. ClearLoginData
 * resets the credentials and the main view model's login display together.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Lie.Client.ViewModels;
using Lie.Client.Properties;

namespace Lie.Client.OnlineServices
{
    public static class Authentication
    {
        private static X509Certificate2 _certificate;
        private static readonly object _lockObject = new object();

        public static string AnonymousPassword { get { return "AnonymousPassword"; } }
        public static string AnonymousUserName { get { return "AnonymousUserName"; } }

        public static string AuthenticatedUserName { get; set; }
        public static string AuthenticatedPassword { get; set; }
        public static Guid AuthenticatedUserId { get; set; }
        public static string AuthenticatedRole { get; set; }

        public static X509Certificate2 GetCertificate()
        {
            // Double-checked locking: the outer test skips the lock once the certificate is
            // cached, and the inner test stops two threads that both saw null from each loading
            // it.
            if (_certificate == null)
            {
                lock (_lockObject)
                {
                    if (_certificate == null)
                    {
                        using (Stream stream = Assembly.GetEntryAssembly().GetManifestResourceStream(Settings.Default.DnsIdentityCert))
                        {
                            // If no resource has that name the stream is null, and ReadFully then
                            // returns null instead of bytes.
                            _certificate = new X509Certificate2(ReadFully(stream));
                        }
                    }
                }
            }
            return _certificate;
        }

        public static void ClearLoginData()
        {
            AuthenticatedPassword = null;
            AuthenticatedUserName = null;
            // Guid.Empty stands for "no user", since a Guid cannot be null.
            AuthenticatedUserId = Guid.Empty;
            AuthenticatedRole = null;
            MainViewModel.Instance.IsLoggedIn = false;
            MainViewModel.Instance.LoggedInFullname = string.Empty;
        }

        /// <summary>
        /// Buffers the whole stream in memory and returns its bytes, or null for a null stream.
        /// </summary>
        private static byte[] ReadFully(Stream input)
        {
            if (input == null)
            {
                return null;
            }
            using(MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
