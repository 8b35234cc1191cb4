namespace Dalrotia.Spotlight.Common.Utils.CertificateTools
{
    /// <summary>
    /// Success is the only value that is not an error.
    /// </summary>
    internal enum AuthenticodeError
    {
        Success,
        ErrorNotValidSignature,
        ErrorUnknownSignature,
        ErrorEmptySignature,
        ErrorNotTrustworthySignature,
        ErrorCannotReadExecutablePath,
        ErrorCannotLoadWinTrust
    }
}
