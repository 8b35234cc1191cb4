/*
 * Decides whether an issue type is shown while a scan runs, based on the given main license
 * information.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IIssueTypeVisibilityProvider
    {
        bool IsVisibleDuringScan(IssueType issueType, LicenseInformation mainLicense);
    }
}
