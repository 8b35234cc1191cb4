using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Experiments;

namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    /// <summary>
    /// Active while the experiment the backend assigned is the Lansazo smart scan one; the id is
    /// compared without regard to case, like the other experiments.
    /// </summary>
    [Export(typeof(ILansazoSmartScanExperiment))]
    internal sealed class LansazoSmartScanExperiment : ILansazoSmartScanExperiment
    {
        private readonly IActiveExperiment _experiment;

        [ImportingConstructor]
        public LansazoSmartScanExperiment(IActiveExperiment experiment) => _experiment = experiment;

        public bool IsActive => "lansazosmartscan".Equals(_experiment.Id.ToLower());
    }
}
