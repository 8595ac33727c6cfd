/*
 * Computes the SHA-512 digest of a byte array, always 64 bytes, disposing the hash object after
 * each call.
 */
using System.Security.Cryptography;
using Talsara.Cryptography;

namespace Talsara.Compatibility
{
    public class CreateHashImplementation : ICreateHashImplementation
    {
        public byte[] ComputeHashSha512(byte[] valueToHash)
        {
            using (var sha = SHA512.Create())
            {
                return sha.ComputeHash(valueToHash);
            }
        }
    }
}
