/*
 * A single yes-or-no check run against a file name string.
 */
namespace Dalrotia.Spotlight.Common.Interface.Support
{
    public interface IFileSignatureVerification
    {
        bool IsDalrotiaSigned(string fileName);
    }
}
