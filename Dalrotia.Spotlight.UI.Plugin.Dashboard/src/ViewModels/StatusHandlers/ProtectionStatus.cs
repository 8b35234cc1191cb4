using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers
{
    /// <summary>
    /// The last link: shows the antivirus protection status the service reports, with its
    /// DashboardState text; a status with issues offers to hand them back to the service to fix.
    /// </summary>
    [ExportEx(null, null)]
    internal class ProtectionStatus : StatusHandler
    {
        private readonly ITranslator _translation;
        private readonly IProtectionStatusServiceClient _protectionStatusClient;
        private readonly ITaskRunner _taskRunner;
        private AntivirusOverallStatus _status;

        public ProtectionStatus(ITranslator translation, IProtectionStatusServiceClient protectionStatusClient, ITaskRunner taskRunner)
        {
            _translation = translation;
            _protectionStatusClient = protectionStatusClient;
            _taskRunner = taskRunner;
        }

        public override StatusBarStyle Style => IsSecure ? StatusBarStyle.Okay : StatusBarStyle.Error;
        public override string Title => _translation.Translate("DashboardState" + _status);
        public override string ButtonText => IsSecure ? string.Empty : _translation.Translate("DashboardStateFixIssue");
        public override System.Func<Task> FixAction => IsSecure ? null : FixIssues;

        private bool IsSecure => _status == AntivirusOverallStatus.ComputerSecure || _status == AntivirusOverallStatus.Ok;

        /// <summary>
        /// Placed after UnknownStatus, so the protection status is always there.
        /// </summary>
        public override StatusHandler Handle(CombinedStatus status)
        {
            _status = status.ProtectionStatus.ValueOrDefault();
            return base.Handle(status);
        }

        private Task FixIssues()
        {
            var status = _status;
            return _taskRunner.RunOnThreadPoolThread(() => _protectionStatusClient.FixIssues(new FixIssuesArgs { AntivirusOverallStatus = status }));
        }
    }
}
