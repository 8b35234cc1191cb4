using System.Security.AccessControl;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    public interface IFileUtilsBackend
    {
        /// <summary>
        /// Checks the requested rights for the user of the given session, not for the calling
        /// process.
        /// </summary>
        bool HasAccess(string path, int sessionId, FileSystemRights rights);
    }
}
