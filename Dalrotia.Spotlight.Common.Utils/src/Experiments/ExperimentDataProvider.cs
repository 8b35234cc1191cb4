/*
 * Keeps the active experiment id and group in the registry under the common product key, and
 * reconciles them with the experiment data exchanged with the backend. Two registry flags decide
 * which way the data flows. While KeepLocalExperimentId or HasNewLocalExperimentId is set,
 * UpdateExperimentData does not overwrite the local values, and PopulateExperimentData copies them
 * into outgoing data. UseLocalExperiment sets HasNewLocalExperimentId, which stays set until the
 * backend sends back the same id and group.
 */
using System.ComponentModel.Composition;
using static Dalrotia.Acp.Resources.ConnectServices.Device;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Win32;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Experiments
{
    [Export(typeof(IExperimentSynchronizer))]
    [Export(typeof(IActiveExperiment))]
    public class ExperimentDataProvider : IExperimentSynchronizer, IActiveExperiment
    {
        private readonly IRegistry _registry;

        private readonly string _commonRegKey = ProductDefinitions.CommonRegKey;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ExperimentDataProvider>(Component.Default);

        [ImportingConstructor]
        public ExperimentDataProvider(IRegistry registry)
        {
            _registry = registry;
        }

        public string Id 
        { 
            get => GetFromRegistry("ExperimentId");
            private set => UpdateRegistry("ExperimentId", value);
        }

        public string Group
        {
            get => GetFromRegistry("ExperimentGroup");
            private set => UpdateRegistry("ExperimentGroup", value);
        }

        /// <summary>
        /// Only text that bool.TryParse reads as true turns this on; a missing or empty value
        /// counts as false.
        /// </summary>
        private bool KeepLocalExperimentId => bool.TryParse(GetFromRegistry("KeepLocalExperimentId"), out var keepLocalExperimentId) && keepLocalExperimentId;

        private bool HasNewLocalExperimentId
        {
            get => bool.TryParse(GetFromRegistry("HasNewLocalExperimentId"), out var hasNewLocalExperimentId) && hasNewLocalExperimentId;
            // Stored as bool.TrueString when set and deleted when cleared, through the bool
            // overload of UpdateRegistry.
            set => UpdateRegistry("HasNewLocalExperimentId", value);
        }

        public void UpdateExperimentData(OthersData othersData)
        {
            // Incomplete backend data is ignored entirely, so neither the stored values nor the
            // sync flag change.
            if (string.IsNullOrWhiteSpace(othersData?.ExperimentId) ||
                string.IsNullOrWhiteSpace(othersData?.ExperimentGroup))
            {
                return;
            }

            if (!KeepLocalExperimentId && !HasNewLocalExperimentId)
            {
                var id = othersData!.ExperimentId;
                var group = othersData.ExperimentGroup;
                _logger.Debug("Saving new experiment data. Id: {Id}, Group: {Group}", id, group);

                Id = id;
                Group = group;
            }

            // This runs after the overwrite above; if both flags were clear, this check is false
            // and skipped. Example: the flag is set, the local id is "a" and the group "g", and
            // the backend sends "a" and "g". The flag is cleared, and later backend data
            // overwrites the local values again unless KeepLocalExperimentId is set.
            if (HasNewLocalExperimentId && othersData!.ExperimentId == Id && othersData.ExperimentGroup == Group)
            {
                _logger.Debug("Local experiment data is now in sync with the backend");
                HasNewLocalExperimentId = false;
            }
        }

        public void PopulateExperimentData(OthersData othersData)
        {
            if (KeepLocalExperimentId || HasNewLocalExperimentId)
            {
                AddExperimentInformation(othersData);
            }
        }

        public void UseLocalExperiment() => HasNewLocalExperimentId = true;

        private void AddExperimentInformation(OthersData othersData)
        {
            var expId = Id;
            if (!string.IsNullOrWhiteSpace(expId))
            {
                othersData.ExperimentId = expId;
            }

            var expGroup = Group;
            if (!string.IsNullOrWhiteSpace(expGroup))
            {
                othersData.ExperimentGroup = expGroup;
            }
        }

        /// <summary>
        /// Passes string.Empty as the default for a missing value and casts the result to string.
        /// </summary>
        private string GetFromRegistry(string valueName) =>
            (string) _registry.GetValue(_commonRegKey, valueName, string.Empty);

        private void UpdateRegistry(string valueName, string value)
        {
            // A blank value removes the registry entry instead of storing whitespace.
            if (string.IsNullOrWhiteSpace(value))
            {
                _registry.DeleteValue(_commonRegKey, valueName);
                return;
            }

            _registry.SetValue(_commonRegKey, valueName, value, RegistryValueKind.String);
        }

        private void UpdateRegistry(string valueName, bool value)
        {
            if (value)
            {
                _registry.SetValue(_commonRegKey, valueName, bool.TrueString, RegistryValueKind.String);
                return;
            }

            _registry.DeleteValue(_commonRegKey, valueName);
        }
    }
}
