using System.Security.AccessControl;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Backends
{
    /// <summary>
    /// Access checks for the user of a session: the rights come from the path's ACL, read for the
    /// session user's identity. A session without a user has no access.
    /// </summary>
    [ExportEx(typeof(IFileUtilsBackend))]
    public class FileUtilsBackend : IFileUtilsBackend
    {
        private readonly IImpersonate _impersonate;

        public FileUtilsBackend(IImpersonate impersonate)
        {
            _impersonate = impersonate;
        }

        public bool HasAccess(string path, int sessionId, FileSystemRights rights)
        {
            return _impersonate.GetIdentityFromSession((uint)sessionId)
                .Match(identity => FileSystemSecurityHelper.HasAccess(path, identity, rights), () => false);
        }
    }
}
