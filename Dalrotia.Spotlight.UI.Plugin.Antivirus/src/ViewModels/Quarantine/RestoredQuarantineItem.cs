using Dalrotia.Spotlight.Common.Utils;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine
{
    /// <summary>
    /// A row of the restore report: a file taken out of quarantine and the path it was restored to.
    /// </summary>
    public class RestoredQuarantineItem : QuarantineItemBase
    {
        public RestoredQuarantineItem(Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem item, IDefaultBrowserLauncher launcher, ILogger logger)
            : base(item, launcher, logger)
        {
        }

        public string RestoredPath { get; set; }

        public override string Text2 => RestoredPath;

        /// <summary>
        /// The report lists what was done; nothing in it can be selected.
        /// </summary>
        public override bool HideCheckbox => true;
    }
}
