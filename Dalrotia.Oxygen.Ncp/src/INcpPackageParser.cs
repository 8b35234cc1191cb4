using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Oxygen.Ncp
{
    /// <summary>
    /// Every value except Success is a rejection; the payload should only be used on Success.
    /// </summary>
    public enum ValidationResult
    {
        /// <summary>
        /// Success
        /// </summary>
        Success,

        /// <summary>
        /// The package did not have a .ct file
        /// </summary>
        MissingPayloadError,

        /// <summary>
        /// The package did not have a .sig file
        /// </summary>
        MissingSignatureError,

        /// <summary>
        /// The package had more than one .sig file
        /// </summary>
        DuplicateSignatureError,

        /// <summary>
        /// The JSON on the .sig file could not be deserialized
        /// </summary>
        DeserializationError,

        /// <summary>
        /// The payload files did not match the checksums in the .sig file
        /// </summary>
        FileCountError,

        /// <summary>
        /// The checksum was not valid base64
        /// </summary>
        ChecksumEncodingError,

        /// <summary>
        /// The decryption key did not work for all the data files
        /// </summary>
        EncryptionKeyError,

        /// <summary>
        /// A payload file was named wrong in the .sig file, or not in the package at all
        /// </summary>
        UnauthorizedFileError
    }

    public interface INcpPackageParser
    {
        /// <summary>
        /// Password and salt are used to decrypt the data files; a wrong pair yields
        /// EncryptionKeyError.
        /// </summary>
        ValidationResult ValidateAndParse(FileInfo package, string password, string salt,
            out IReadOnlyList<(string fileName, byte[] content)> payload);
    }
}
