/*
 * Handler with Unknown style, empty texts and no actions, which claims the status whenever no
 * protection status value is present and otherwise defers to the rest of the chain.
 */
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers
{
    [ExportEx(null, null)]
    internal class UnknownStatus : StatusHandler
    {
        public override StatusBarStyle Style => StatusBarStyle.Unknown;

        public override StatusHandler Handle(CombinedStatus status)
        {
            if (status.ProtectionStatus.HasValue())
            {
                return base.Handle(status);
            }
            return this;
        }
    }
}
