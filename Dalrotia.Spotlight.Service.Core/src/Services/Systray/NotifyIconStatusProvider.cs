/*
 * Chooses the tray icon state: Warning only when the findings contain a critical issue and the
 * main license is not Pro; otherwise Default.
 */
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    [ExportEx(typeof(INotifyIconStatusProvider))]
    internal sealed class NotifyIconStatusProvider : INotifyIconStatusProvider
    {
        private readonly ILicenseProvider _licenseProvider;

        public NotifyIconStatusProvider(ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
        }

        public NotifyIconStatus GetStatus(System.Collections.Generic.IEnumerable<Finding> findings)
        {
            // For example, a critical finding under a Pro license still gives Default.
            return findings.HaveCriticalIssue() && !_licenseProvider.GetMainLicense().IsPro()
                ? NotifyIconStatus.Warning
                : NotifyIconStatus.Default;
        }
    }
}
