/*
 * Restarts the machine and exposes that action to clients through the host communication service.
 */
using Dalrotia.Spotlight.Common.Interface.Reboot;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Reboot
{
    [ExportEx(typeof(IReboot))]
    internal class Reboot : IReboot
    {
        void IReboot.Reboot()
        {
            // shutdown with -r and -t 0 asks Windows to restart after a zero-second delay.
            ProcessLauncher.StartProcess("shutdown", "-r -t 0", false, false);
        }
    }

    [ExportEx(typeof(IRebootServiceHost))]
    internal class RebootServiceHost : Dalrotia.Spotlight.Common.Communication.Host.HostBaseService, IRebootServiceHost
    {
        private readonly IReboot _reboot;
        private readonly ILogger _logger = LoggerFactory.GetLogger<RebootServiceHost>();

        public RebootServiceHost(Common.Communication.Interface.IHostCommunicationService host, IReboot reboot) : base(host)
        {
            _reboot = reboot;
        }

        /// <summary>
        /// Tells the base class which client contract type this host serves.
        /// </summary>
        protected override System.Type ClientServiceType => typeof(IRebootServiceClient);

        /// <summary>
        /// Ok means only that the reboot call returned without throwing; any exception is logged
        /// and returned as Error instead of reaching the caller.
        /// </summary>
        public DefaultResponse Reboot()
        {
            try
            {
                _reboot.Reboot();
                return DefaultResponse.Ok;
            }
            catch (System.Exception e)
            {
                _logger.Error(e, "Error while requesting a reboot.");
                return DefaultResponse.Error;
            }
        }
    }
}
