/*
 * Runs the gate checks before an update. Checking needs a system or administrator identity and
 * enough free disk space. Installing also needs that no fallback updater holds its global single
 * instance and that the caller's own updater instance is the first one. CanInstallUpdates starts
 * by calling CanCheckForUpdates, so installing never passes when checking would fail.
 */
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    [ExportEx(typeof(IInstallationPrerequisites))]
    internal sealed class InstallationPrerequisites : IInstallationPrerequisites
    {
        /// <summary>
        /// The public constructor builds its own SingleInstanceFactory, while the internal one lets
        /// a different factory be supplied.
        /// </summary>
        public InstallationPrerequisites(ICurrentIdentity identity, IDiskSpaceMonitor diskSpaceMonitor) : this(identity, diskSpaceMonitor, new 
            SingleInstanceFactory()) { }

        private readonly ICurrentIdentity _identity;
        private readonly IDiskSpaceMonitor _diskSpaceMonitor;
        private readonly ISingleInstanceFactory _singleInstanceFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<InstallationPrerequisites>();

        internal InstallationPrerequisites(ICurrentIdentity identity, IDiskSpaceMonitor diskSpaceMonitor, ISingleInstanceFactory singleInstanceFactory)
        {
            _identity = identity;
            _diskSpaceMonitor = diskSpaceMonitor;
            _singleInstanceFactory = singleInstanceFactory;
        }

        /// <summary>
        /// Conditions for checking for an update
        /// </summary>
        /// <returns>If an update check is possible</returns>
        public bool CanCheckForUpdates()
        {
            _logger.Verbose("Checking update prerequisites ...");

            // Either identity is enough; only a caller that is neither system nor administrator is
            // refused.
            if (!_identity.IsSystemUser() && !_identity.IsAdminUser())
            {
                _logger.Error("Not enough rights to perform update");
                return false;
            }

            // The threshold is a fixed literal passed straight to the monitor, and changing it
            // moves the bar for both checking and installing.
            if (!_diskSpaceMonitor.HasEnoughFreeSpace(52428800L))
            {
                _logger.Error("Not enough free disk space");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Conditions for installing an update
        /// </summary>
        /// <returns>If an update install is possible</returns>
        public bool CanInstallUpdates(ISingleInstance updaterInstance)
        {
            if (!CanCheckForUpdates())
            {
                return false;
            }

            if (IsFallbackUpdaterRunning())
            {
                _logger.Warning("There is already an instance of fallback updater running");
                return false;
            }

            if (!updaterInstance.IsFirst)
            {
                _logger.Warning("There is already another instance running");
                return false;
            }

            return true;
        }

        private bool IsFallbackUpdaterRunning()
        {
            // The probe creates the global instance only to read IsFirst and releases it when the
            // method ends. If something else already holds it, IsFirst is false and the fallback
            // updater counts as running.
            using var singleInstance = _singleInstanceFactory.CreateGlobal(ProductDefinitions.FallbackUpdaterSingleInstanceName);
            return !singleInstance.IsFirst;
        }
    }
}
