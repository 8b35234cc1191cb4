/*
 * Points the user-mode helper backend at the session being scanned or resolved. Both preparation
 * methods do the same thing: they store the given session id on the backend.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(IScanPrerequisites))]
    public class ScanPrerequisites : IScanPrerequisites
    {
        private readonly IUserModeHelperBackend _userModeHelperBackend;

        public ScanPrerequisites(IUserModeHelperBackend userModeHelperBackend)
        {
            _userModeHelperBackend = userModeHelperBackend;
        }

        public void PrepareForScan(int sessionId)
        {
            _userModeHelperBackend.SessionId = sessionId;
        }

        public void PrepareForResolve(int sessionId)
        {
            _userModeHelperBackend.SessionId = sessionId;
        }
    }
}
