/*
 * Round-trips a string with non-ASCII letters through Cryptor and checks that the cipher text
 * differs from the input.
 */
using Talsara.Security;
using Xunit;

namespace Lie.Tests.TalsaraTests
{
    public class CryptorTests
    {
        [Fact]
        public void EncryptsAndDecryptsAString()
        {
            var cipher = Cryptor.Encrypt("geheimer Text äöü", "passwort");

            Assert.NotEqual("geheimer Text äöü", cipher);
            Assert.Equal("geheimer Text äöü", Cryptor.Decrypt(cipher, "passwort"));
        }
    }
}
