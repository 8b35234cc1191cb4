/*
 * Quick action for starting an optimizer scan, shown only while the product's feature set includes
 * the optimizer. The title, icon and app command name are fixed strings given to the base class.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Features;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.QuickActions;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.QuickAction
{
    [ExportEx(typeof(IQuickAction), IfAlreadyExported.AppendNotKeyed)]
    public class OptimizeDevice : QuickActionBase
    {
        private readonly IFeatureSet _featureSet;

        public override string TitleLocId => "DashboardQuickActionOptimizeDevice";
        public override string IconResourceName => "imgOptimizerStroke";
        /// <summary>
        /// Read from the feature set on every access, so availability follows feature set changes
        /// without caching.
        /// </summary>
        public override bool IsAvailable => _featureSet.IsAvailable(Feature.Optimizer);

        /// <summary>
        /// The app command name this action stands for; the base class receives the dispatcher and
        /// task runner through the constructor.
        /// </summary>
        protected override string AppCommandName => "StartOptimizerScanCommand";

        public OptimizeDevice(IAppCommandsDispatcher appCommandsDispatcher,
            IFeatureSet featureSet, ITaskRunner taskRunner)
            : base(appCommandsDispatcher, taskRunner)
        {
            _featureSet = featureSet;
        }

    }
}
