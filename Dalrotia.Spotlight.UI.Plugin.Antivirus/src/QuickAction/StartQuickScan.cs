/*
 * Dashboard quick action offered for a quick antivirus scan. It is offered only when the
 * AntivirusScan feature is available and either the protection SDK or the AV scan component is
 * installed. AppCommandName equals the Name of StartAntivirusScanCommand, and the parameter
 * "quick" is one of that command's profile keys. There it maps to the Quick profile.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.QuickActions;
using Dalrotia.Spotlight.UI.Plugin.Interface;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.QuickAction
{
    [ExportEx(typeof(IQuickAction))]
    public class StartQuickScan : QuickActionBase
    {
        private readonly IFeatureSet _featureSet;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IScanUtils _scanUtils;
        public override string TitleLocId => "DashboardQuickActionStartQuickScan";

        public override string IconResourceName => "imgQuickScanStroke";

        public override bool IsAvailable
        {
            get
            {
                if (!_featureSet.IsAvailable(Feature.AntivirusScan))
                    return false;
                // The SDK check comes first, so IsAvScanInstalled is called only when the SDK is
                // not installed.
                return _endpointProtectionInfo.IsProtectionSdkInstalled || _scanUtils.IsAvScanInstalled();
            }
        }

        protected override string AppCommandName => "StartAntivirusScanCommand";

        /// <summary>
        /// Must match a key of StartAntivirusScanCommand.ScanProfilesMap exactly, case included.
        /// Any other value would be read as a temp file name for a custom scan.
        /// </summary>
        protected override string CommandParameter { get; set; } = "quick";

        public StartQuickScan(IAppCommandsDispatcher appCommandsDispatcher, IFeatureSet featureSet, IEndpointProtectionInfo endpointProtectionInfo, IScanUtils scanUtils, ITaskRunner taskRunner) 
            : base(appCommandsDispatcher, taskRunner)
        {
            _featureSet = featureSet;
            _endpointProtectionInfo = endpointProtectionInfo;
            _scanUtils = scanUtils;
        }
    }
}
