/*
 * Opens a zip package of encrypted files, checks the files against a signature entry and returns
 * their decrypted contents. ValidateAndParse runs its checks in a fixed order and returns the
 * ValidationResult of the first check that fails. The signature entry is read as a JSON web token
 * whose payload maps each file name to a base64url SHA-256 hash of that file's decrypted bytes.
 * The zip, JWT, base64 and crypto helpers all come in through the constructor, and the parser is
 * exported as INcpPackageParser for dependency injection.
 */
namespace Dalrotia.Oxygen.Ncp
{
    using Dalrotia.Common.Guards;
    using Dalrotia.Common.Utils;
    using Dalrotia.Common.Crypto;
    using Dalrotia.Common.JWT;
    using Dalrotia.Common.ZipArchive;
    using DryIocAttributes;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    
    [Serializable]
    public class NcpException : Exception
    {
        public string Details { get; }

        /// <summary>
        /// When no details are passed, Details holds a fixed default sentence, so it is never left
        /// unset by this constructor.
        /// </summary>
        public NcpException(string reason, string details = "No specific details provided.") : base(reason)
        {
            Details = details;
        }
    }

    [ExportEx(typeof(INcpPackageParser), IfAlreadyExported.Keep)]
    public class NcpPackageParser : INcpPackageParser
    {
        internal const string SignatureFile = "signature.fs";

        private readonly IBase64Converter _base64Converter;
        private readonly ICryptoFactory _cryptoFactory;
        private readonly IJsonWebTokenHandler _jwtHandler;
        private readonly IZipArchiveHandler _zipHandler;

        public NcpPackageParser(IBase64Converter base64Converter, 
                                ICryptoFactory cryptoFactory,
                                IJsonWebTokenHandler jwtHandler,
                                IZipArchiveHandler zipHandler)
        {
            _base64Converter = base64Converter;
            _cryptoFactory = cryptoFactory;
            _jwtHandler = jwtHandler;
            _zipHandler = zipHandler;
        }
        
        public ValidationResult ValidateAndParse(FileInfo package, string password, string salt, out IReadOnlyList<(string fileName, byte[] content)> payload)
        {
            Guard.NotNull(package, nameof(package));
            Guard.NotNullOrEmpty(password, nameof(password));
            Guard.NotNullOrEmpty(salt, nameof(salt));

            // Set to an empty list first, so every early return gives the caller an empty list
            // rather than null.
            payload = new List<(string fileName, byte[] content)>();
            IReadOnlyList<(string fileName, byte[] content)> zipContents = _zipHandler.ExtractBytes(package);

            byte[] signatureContent;
            try
            {
                // SingleOrDefault throws InvalidOperationException when two entries share the
                // signature name, which maps to DuplicateSignatureError. When there is no such
                // entry, the default tuple has null content, which maps to MissingSignatureError.
                var signatureFile = zipContents.SingleOrDefault(s => s.fileName == SignatureFile);
                signatureContent = signatureFile.content;
                if (signatureContent == null)
                {
                    return ValidationResult.MissingSignatureError;
                }

                // Removing from a copy leaves only the payload files, because tuple equality
                // matches the same name and the same array reference.
                var trimmedContents = new List<(string fileName, byte[] content)>(zipContents);
                trimmedContents.Remove(signatureFile);
                zipContents = trimmedContents;
            }
            catch (InvalidOperationException)
            {
                return ValidationResult.DuplicateSignatureError;
            }

            // A package holding nothing but the signature entry ends here.
            if (!zipContents.Any())
            {
                return ValidationResult.MissingPayloadError;
            }

            JsonWebToken<Dictionary<string, string>> signatureToken;
            try
            {
                string signatureJson = Encoding.UTF8.GetString(signatureContent);
                signatureToken = _jwtHandler.Deserialize<Dictionary<string, string>>(signatureJson);
            }
            catch (ArgumentException)
            {
                return ValidationResult.DeserializationError;
            }

            // The counts must match exactly, so three files with two signed names give
            // FileCountError. Together with the per-file lookup below, this means every file must
            // have a checksum.
            if (signatureToken.Payload.Count != zipContents.Count)
            {
                return ValidationResult.FileCountError;
            }

            var signatures = new Dictionary<string, byte[]>();
            try
            {
                foreach (KeyValuePair<string, string> fileSignature in signatureToken.Payload)
                {
                    signatures[fileSignature.Key] = _base64Converter.BytesFromBase64Url(fileSignature.Value);
                }
            }
            catch (FormatException)
            {
                return ValidationResult.ChecksumEncodingError;
            }

            // One key is built from the password and salt and is then used for every file.
            byte[] key = _cryptoFactory.CreatePBKDF2().GenerateKey(password, salt, 1000, 16);
            IAesCryptoService aes = _cryptoFactory.CreateAesCryptoService();
            var payloadList = new List<(string fileName, byte[] content)>();

            using (ISHA256 sha = _cryptoFactory.CreateSHA256())
            {
                foreach ((string fileName, byte[] encryptedContent) in zipContents)
                {
                    if (fileName == SignatureFile)
                    {
                        continue;
                    }

                    byte[] content;
                    try
                    {
                        // A CryptographicException from any file, such as a wrong password giving
                        // a wrong key, stops the loop at once with EncryptionKeyError.
                        content = aes.Decrypt(encryptedContent, key);
                    }
                    catch (CryptographicException)
                    {
                        return ValidationResult.EncryptionKeyError;
                    }

                    // The hash is taken over the decrypted bytes. A file that has no signed name,
                    // or whose hash differs, gives UnauthorizedFileError.
                    byte[] checksum = sha.ComputeHash(content);
                    if (!signatures.TryGetValue(fileName, out byte[] signature) || !checksum.SequenceEqual(signature))
                    {
                        return ValidationResult.UnauthorizedFileError;
                    }

                    payloadList.Add((fileName, content));
                }
            }

            // The output is replaced only here, so the caller gets decrypted content only after
            // every file has passed its check.
            payload = payloadList;
            return ValidationResult.Success;
        }
    }
}
