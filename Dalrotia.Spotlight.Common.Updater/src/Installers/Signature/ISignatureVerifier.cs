/*
 * Checks a file's signature against a built-in set of common names or a caller-supplied list.
 */
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Signature;

public interface ISignatureVerifier
{
    bool IsDalrotiaSigned(FileInfo fileInfo);
    bool IsSigned(FileInfo fileInfo, string[] validCommonNames);
}
