namespace Talsara.Cryptography
{
    /// <summary>
    /// Interface that defines the contract for the create hash implementation(s)
    /// </summary>
    public interface ICreateHashImplementation
    {
        /// <summary>
        /// Computes a hash using the Sha512 algorithm.
        /// Hashes are 512bits large.
        /// </summary>
        /// <param name="valueToHash">The value to be hashed</param>
        byte[] ComputeHashSha512(byte[] valueToHash);
    }
}
