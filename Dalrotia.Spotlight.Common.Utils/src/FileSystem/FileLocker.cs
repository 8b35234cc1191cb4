/*
 * Exported as IFileLocker, SetReadAccess wraps the CertificateTools read-access handle in a
 * disposable FileLockHandleWrapper, and disposing it disposes the underlying handle.
 */
namespace Dalrotia.Spotlight.Common.Utils.FileSystem
{
    using DryIocAttributes;

    [ExportEx(typeof(IFileLocker))]
    internal sealed class FileLocker : IFileLocker
    {
        public IFileLockHandle SetReadAccess(string fileName)
        {
            return new FileLockHandleWrapper(CertificateTools.FileLockHandle.SetReadAccess(fileName));
        }
    }
}
