/*
 * Declares the find-outdated-apps quick action: it hands the dispatcher and task runner to
 * QuickActionBase and supplies the title localization key, the icon resource name and the app
 * command name. It reports itself available only when the feature set has the SoftwareUpdater
 * feature.
 */
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.QuickActions;
using Dalrotia.Spotlight.UI.Plugin.Interface;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.QuickAction
{
    /// <summary> QuickAction </summary>
    [ExportEx(typeof(IQuickAction), IfAlreadyExported = IfAlreadyExported.Keep)]
    public class FindOutdatedApps : QuickActionBase
    {
        private readonly IFeatureSet _featureSet;

        public FindOutdatedApps(IAppCommandsDispatcher appCommandsDispatcher, IFeatureSet featureSet, ITaskRunner taskRunner) : base(appCommandsDispatcher, taskRunner)
        {
            _featureSet = featureSet;
        }

        public override string TitleLocId => "DashboardQuickActionFindOutdatedApps";

        public override string IconResourceName => "imgFindOutdatedAppsStroke";


        /// <summary>
        /// Evaluated on each read, so a change in the feature set shows up on the next check.
        /// </summary>
        public override bool IsAvailable => _featureSet.IsAvailable(Feature.SoftwareUpdater);


        /// <summary>
        /// Matches the name the dashboard tile dispatches, so both entry points issue the same app
        /// command.
        /// </summary>
        protected override string AppCommandName => "FindOutdatedAppsCommand";
    }
}
