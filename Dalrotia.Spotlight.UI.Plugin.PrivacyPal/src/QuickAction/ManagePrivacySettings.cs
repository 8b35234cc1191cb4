using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.Interface;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.QuickActions;
using Dalrotia.Spotlight.Common.ProductLabel.Features;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.QuickAction
{
    /// <summary>
    /// Manage privacy settings
    /// </summary>
    /// <seealso cref="Dalrotia.Spotlight.UI.Plugin.Interface.IQuickAction" />
    [ExportEx(typeof(IQuickAction))]
    public class ManagePrivacySettings : QuickActionBase
    {
        /// <summary>
        /// Read on every access of IsAvailable, so the quick action shows or hides as the
        /// PrivacyPal feature turns on or off, without rebuilding this object.
        /// </summary>
        private readonly IFeatureSet _featureSet;

        /// <infodoc />
        public override string TitleLocId => "DashboardQuickActionManagePrivacySettings";

        /// <infodoc />
        public override string IconResourceName => "imgPrivacySettingsStroke";

        /// <infodoc />
        public override bool IsAvailable => _featureSet.IsAvailable(Feature.PrivacySettings);

        /// <infodoc />
        protected override string AppCommandName => "ManagePrivacySettingsCommand";

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagePrivacySettings"/> class.
        /// </summary>
        /// <param name="appCommandsDispatcher">The application commands dispatcher.</param>
        /// <param name="featureSet">The feature set.</param>
        /// <param name="taskRunner">The <see cref="ITaskRunner"/></param>
        public ManagePrivacySettings(IAppCommandsDispatcher appCommandsDispatcher, IFeatureSet featureSet, ITaskRunner taskRunner)
            : base(appCommandsDispatcher, taskRunner)
        {
            // Not checked for null; a null feature set fails only later, when IsAvailable is first
            // read.
            _featureSet = featureSet;
        }
    }
}
