/*
 * Reports whether an antivirus product is installed and whether the system is still starting up.
 * IsInstalled is true when the base class's GetInfo returns a value, and the base class is given
 * the uninstall entry pattern through DetectionInfo. IsInitializing combines machine uptime with
 * this process's start time.
 */
using System;
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using Dalrotia.Spotlight.Service.Core.Statuses;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    [ExportEx(typeof(IAntivirusStatusProvider))]
    public class AntivirusInfoProvider : AppInfoProviderBase, IAntivirusStatusProvider
    {
        public AntivirusInfoProvider(IUninstallInfo uninstallInfo, IWindowsInfo windowsInfo, IProcessAccess processAccess, IClock clock) : base(uninstallInfo)
        {
            _windowsInfo = windowsInfo;
            _processAccess = processAccess;
            _clock = clock;
        }

        protected override string Prototype { get; } = "antivirus";

        /// <summary>
        /// The pattern is anchored at both ends, so DisplayName must equal one of the listed names
        /// exactly; a name with extra text before or after it does not match.
        /// </summary>
        protected override UninstallKeyDetectionInfo DetectionInfo { get; } = new UninstallKeyDetectionInfo("DisplayName",
            new Regex("^(Dalrotia (Free Antivirus|Professional Security|Antivirus)|Antivirus Pro)$"));

        public bool IsInstalled => GetInfo().HasValue();
        /// <summary>
        /// Example: with 10 minutes of uptime and the process started 20 seconds ago, start plus 30
        /// s is still after now, so this is true. It turns false only once uptime reaches 5 minutes
        /// and the process is at least 30 seconds old.
        /// </summary>
        public bool IsInitializing => _windowsInfo.Uptime < TimeSpan.FromMinutes(5) || _processAccess.GetCurrentProcess().StartTime.Add(TimeSpan.FromSeconds(30)) > _clock.UtcNow;

        private readonly IWindowsInfo _windowsInfo;
        private readonly IProcessAccess _processAccess;
        private readonly IClock _clock;
    }
}
