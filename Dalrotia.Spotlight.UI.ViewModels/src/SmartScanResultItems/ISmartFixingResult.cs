namespace Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems
{
    using System.Collections.Generic;
    using Dalrotia.Acp.Resources.ConnectClient;
    using Dalrotia.Spotlight.Common.Interface.Issues;
    using ViewModels.SmartScanFindings;

    /// <summary>
    /// The outcome of the last smart scan fix: what was resolved, what was not, and whether a
    /// reboot is needed.
    /// </summary>
    public interface ISmartFixingResult
    {
        bool RebootRequired { get; }
        IEnumerable<FixedFindingViewModel> ResolvedItems { get; }
        IEnumerable<FixedFindingViewModel> UnresolvedItems { get; }
        LicenseInformation UsedLicense { get; set; }

        void Clear();
        void Update(IEnumerable<Finding> resolved, IEnumerable<Finding> unresolved, bool reboot);
    }
}
