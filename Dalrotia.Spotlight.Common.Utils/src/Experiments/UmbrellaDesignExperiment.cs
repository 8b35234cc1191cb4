/*
 * Derives the umbrella design experiment state from the active experiment. It is active when the
 * experiment id matches without regard to case, and the call-to-action colour is blue for groups
 * "groupb" and "groupd" and white for any other group.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Experiments;

namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    [Export(typeof(IUmbrellaDesignExperiment))]
    internal sealed class UmbrellaDesignExperiment : IUmbrellaDesignExperiment
    {
        private readonly IActiveExperiment _experiment;

        [ImportingConstructor]
        public UmbrellaDesignExperiment(IActiveExperiment experiment) => _experiment = experiment;

        public bool IsActive => "spotlightdesignimpact".Equals(_experiment.Id.ToLower());

        /// <summary>
        /// Depends only on the group, not on IsActive.
        /// </summary>
        public string CtaColor => IsUmbrellaColorsGroup() ? "blue" : "white";

        private bool IsUmbrellaColorsGroup()
        {
            return UmbrellaColorsGroups.Contains(_experiment.Group.ToLower());
        }

        private static readonly string[] UmbrellaColorsGroups = { "groupb", "groupd" };
    }
}
