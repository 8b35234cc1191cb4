using System.Security.Cryptography;
using System.Text;

namespace Dalrotia.Common.Crypto
{
    public class PBKDF2 : IPBKDF2
    {
        /// <summary>
        /// Generates a key from a given text string (e.g. password), a given salt and the given key count.
        /// </summary>
        /// <param name="password">Password or secret to generate the key from.</param>
        /// <param name="salt">Salt used to generate the key. If none salt is provided use 'new byte[] { }'.</param>
        /// <param name="iterations">The number of iterations to use for generating the key</param>
        /// <param name="keyByteLength">The byte length of the to generate key</param>
        /// <returns>Generated key by array reference.</returns>
        public byte[] GenerateKey(string password, string salt, int iterations, int keyByteLength)
        {
            // The salt is UTF-8 encoded. This constructor throws if it is under 8 bytes or
            // iterations is not positive. Same inputs always give the same key.
            var deriveBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), iterations);
            // A new instance per call makes output start at the stream's beginning. A second
            // GetBytes would continue the stream.
            return deriveBytes.GetBytes(keyByteLength);
        }
    }
}
