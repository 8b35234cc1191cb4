/*
 * Orders app view models for the list: nulls first, then by workflow state, then by update
 * severity, then by name and lastly by current version. Names and versions are compared with
 * current-culture string rules, and items equal on all keys compare as 0.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList
{
    internal sealed class AppViewModelComparer : Comparer<IAppViewModel>
    {
        /// <summary>
        /// Severities in the same row count as equal, so a Default item against a Required one, or
        /// a Recommended item against a Normal one, is ordered by name.
        /// </summary>
        private static readonly ProductUpdateSeverity[][] EquivalenceClasses =
        {
            new[] {ProductUpdateSeverity.Default, ProductUpdateSeverity.Required},
            new[] {ProductUpdateSeverity.Recommended, ProductUpdateSeverity.Normal}
        };

        private AppViewModelComparer()
        {
        }

        public static AppViewModelComparer Instance { get; } = new AppViewModelComparer();

        public override int Compare(IAppViewModel x, IAppViewModel y)
        {
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            if (y == null)
            {
                return 1;
            }

            var stateComparison = CompareState(x.InitialState, y.InitialState);
            if (stateComparison != 0)
            {
                return stateComparison;
            }

            var severityComparison = AreEquivalent(x.UpdateSeverity, y.UpdateSeverity) ?
                0 : -ProductUpdateSeverityComparer.Instance.Compare(x.UpdateSeverity, y.UpdateSeverity);
            if (severityComparison != 0)
            {
                return severityComparison;
            }

            var nameComparison = string.Compare(x.Name, y.Name, System.StringComparison.CurrentCulture);
            return nameComparison == 0 ? string.Compare(x.CurrentVersion, y.CurrentVersion, System.StringComparison.CurrentCulture) : nameComparison;
        }

        /// <summary>
        /// Updatable states come first, then UpToDate, then every other state. Two different
        /// updatable states, or two other states that are not UpToDate, tie at 0, so severity
        /// decides.
        /// </summary>
        private static int CompareState(AppWorkflowState x, AppWorkflowState y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x.IsUpdatable())
            {
                return y.IsUpdatable() ? 0 : -1;
            }
            else if (y.IsUpdatable())
            {
                return 1;
            }
            else if (x == AppWorkflowState.UpToDate)
            {
                return -1;
            }
            else
            {
                return y == AppWorkflowState.UpToDate ? 1 : 0;
            }
        }

        private static bool AreEquivalent(ProductUpdateSeverity x, ProductUpdateSeverity y)
        {
            return x == y || EquivalenceClasses.Any(equivalenceClass => equivalenceClass.Contains(x) && equivalenceClass.Contains(y));
        }
    }
}
