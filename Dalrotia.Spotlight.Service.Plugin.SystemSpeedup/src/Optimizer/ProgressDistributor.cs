using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    /// <summary>
    ///		Provides propotional distribution of scanner progress values based on relative scanner speed.
    /// </summary>
    public class ProgressDistributor
    {
        private readonly Dictionary<string, double> _maxProgress;

        /// <summary>
        ///		Initializes a new instance of the <see cref="ProgressDistributor"/> class.
        /// </summary>
        /// <param name="speedIndices"></param>
        public ProgressDistributor(Dictionary<string, uint> speedIndices)
        {
            // Equal indices are merged first so that the product stays small. For indices {1,2,2}
            // the product is 2, not 4.
            var distinctIndices = speedIndices.Values.Distinct().ToArray();
            // Any product of the indices is a common multiple, though not always the least one. It
            // is computed in uint, so large indices can overflow, and an empty dictionary throws.
            var commonMultiple = distinctIndices.Aggregate((a, b) => a * b);
            var progressStepsPerIndex = distinctIndices.ToDictionary(index => index, index => commonMultiple / index);
            // For indices A=1 and B=2, the steps are 2 and 1, the total is 3, and the shares are
            // 2/3 and 1/3. A faster scanner gets a smaller share, and the shares always add up to
            // 1.
            var totalProgressSteps = speedIndices.Sum(item => (long)progressStepsPerIndex[item.Value]);

            _maxProgress = speedIndices.ToDictionary(item => item.Key, item => (double)progressStepsPerIndex[item.Value] / totalProgressSteps);
        }

        /// <summary>
        ///		Gets the maximum progress value that can apply to the specified scanner.
        /// </summary>
        /// <param name="scannerName"></param>
        /// <returns></returns>
        public double GetMaxProgress(string scannerName) => _maxProgress[scannerName];
    }
}
