/*
 * Exposes the apply side of the boot optimizer as an IBootApplyBackend export. It forwards the
 * session id to the shared user-mode helper and hands each startup item to StartupChangeHelper,
 * returning that helper's boolean result unchanged. It keeps no state beyond the two injected
 * helpers.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    [ExportEx(typeof(IBootApplyBackend))]
    public class BootApplyBackend : IBootApplyBackend
    {
        public BootApplyBackend(StartupChangeHelper startupChangeHelper, IUserModeHelperBackend userModeHelperBackend)
        {
            _startupChangeHelper = startupChangeHelper;
            _userModeHelperBackend = userModeHelperBackend;
        }

        private readonly IUserModeHelperBackend _userModeHelperBackend;
        private readonly StartupChangeHelper _startupChangeHelper;

        public void SetSessionId(int sessionId)
        {
            _userModeHelperBackend.SessionId = sessionId;
        }

        public bool ChangeStartupState(IStartupItemBase startupItem)
        {
            return _startupChangeHelper.Change(startupItem);
        }
    }
}
