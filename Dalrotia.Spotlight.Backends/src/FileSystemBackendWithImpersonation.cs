using System;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Backends
{
    /// <summary>
    /// Existence checks made as the user of the active session, so a path counts only where that
    /// user sees it (mapped drives, the user's own folders). With no active session the checks run
    /// as this process.
    /// </summary>
    [ExportEx(typeof(IFileSystemBackendWithImpersonation))]
    public class FileSystemBackendWithImpersonation : IFileSystemBackendWithImpersonation
    {
        private readonly IImpersonate _impersonate;

        public FileSystemBackendWithImpersonation(IImpersonate impersonate)
        {
            _impersonate = impersonate;
        }

        public bool FileExists(string path) => RunAsActiveUser(() => File.Exists(path));

        public bool DirectoryExists(string directoryName) => RunAsActiveUser(() => Directory.Exists(directoryName));

        private bool RunAsActiveUser(Func<bool> check)
        {
            return _impersonate.GetActiveSessionId().Match(
                sessionId =>
                {
                    var result = false;
                    _impersonate.ImpersonateAsUser(sessionId, _ => result = check());
                    return result;
                },
                check);
        }
    }
}
