/*
 * Outcome codes of an Authenticode check: Success is zero, and each member without a value counts
 * upward from two.
 */
namespace Dalrotia.Spotlight.Common.Updater.CertificateTools
{
    internal enum AuthenticodeError
    {
        Success = 0,
        ErrorNotValidSignature = 1,
        ErrorUnknownSignature = 2,
        ErrorEmptySignature,
        ErrorNotTrustworthySignature,
        ErrorCannotReadExecutablePath,
        ErrorCannotLoadWinTrust
    };
}
