/*
 * Round-trips a byte array through CryptoHelper's file encryption and checks that only the same
 * password gives the plain bytes back.
 */
using System.Text;
using Shared.Util;
using Xunit;

namespace Lie.Tests.SharedUtil
{
    public class CryptoHelperTests
    {
        [Fact]
        public void EncryptFileThenDecryptFileGivesThePlainBytesBackOnlyWithTheSamePassword()
        {
            byte[] plain = Encoding.UTF8.GetBytes(new string('x', 5000) + "end");

            byte[] encrypted = CryptoHelper.EncryptFile(plain, "secret");

            Assert.NotEqual(plain, encrypted);
            Assert.Equal(plain, CryptoHelper.DecryptFile(encrypted, "secret"));
            // A wrong password passes the test whether it throws CryptographicException, leaving
            // null, or returns other bytes.
            byte[] wrong = null;
            try
            {
                wrong = CryptoHelper.DecryptFile(encrypted, "other");
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
            }
            Assert.NotEqual(plain, wrong);
        }
    }
}
