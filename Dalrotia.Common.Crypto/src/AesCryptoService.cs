using System.Security;
using System.Security.Cryptography;

namespace Dalrotia.Common.Crypto
{
    public class AesCryptoService : IAesCryptoService
    {
        /// <summary>
        /// Encrypts the given data with AES.
        /// </summary>
        /// <param name="valueToEncrypt">The byte[] value to encrypt.</param>
        /// <param name="keyValue">The key used to encrypt the data</param>
        /// <returns>The encrypted data.</returns>
        public byte[] Encrypt(byte[] valueToEncrypt, byte[] keyValue)
        {
            // ECB takes no IV, so only the key is needed; key must be 16, 24 or 32 bytes or
            // setting Key throws. Mode and padding must match Decrypt.
            var aes = new AesManaged
            {
                Key = keyValue,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            // PKCS7 always adds 1 to 16 bytes, so 20 bytes become 32 and 16 become 32.
            return aes.CreateEncryptor().TransformFinalBlock(valueToEncrypt, 0, valueToEncrypt.Length);
        }

        /// <summary>
        /// Decrypts the given AES encrypted data.
        /// </summary>
        /// <param name="encryptedValue">The byte[] value to decrypt.</param>
        /// <param name="keyValue">The key used to decrypt the data</param>
        /// <returns>The decrypted data.</returns>
        public byte[] Decrypt(byte[] encryptedValue, byte[] keyValue)
        {
            var aes = new AesManaged
            {
                Key = keyValue,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            // Throws CryptographicException when padding fails to check, such as with a wrong key
            // or a length not a multiple of 16.
            return aes.CreateDecryptor().TransformFinalBlock(encryptedValue, 0, encryptedValue.Length);
        }
    }
}
