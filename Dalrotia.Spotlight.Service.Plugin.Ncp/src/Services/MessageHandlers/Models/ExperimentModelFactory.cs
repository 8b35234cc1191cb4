/*
 * Turns an ApplyExperimentInput into an experiment model: the Enabled flag picks the enabled or
 * disabled model, and the input's feature, setting and URL parameter lists are each mapped to
 * their own small models. Mapping is eager, since each list ends in ToList. Bad feature states,
 * bad setting sections and the models' constructor guards therefore all act inside Create, before
 * any change is applied. The factory is exported to the DryIoc container as
 * IExperimentModelFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Core;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Models
{
    [ExportEx(typeof(IExperimentModelFactory))]
    internal class ExperimentModelFactory : IExperimentModelFactory
    {
        private readonly IDatabaseService _database;
        private readonly IProductFeatureSet _featureSet;
        private readonly ITelemetry _telemetry;
        private readonly IGlobalSettings _settings;

        public ExperimentModelFactory(IDatabaseService database, IProductFeatureSet featureSet, ITelemetry telemetry, IGlobalSettings settings)
        {
            _database = database;
            _featureSet = featureSet;
            _telemetry = telemetry;
            _settings = settings;
        }

        public IExperimentModel Create(ApplyExperimentInput input)
        {
            if (input.Enabled)
            {
                return new EnabledExperimentModel(input.Name, input.Group, CreateFeatures(input.Features), CreateSettings(input.Settings), CreateUrlParameters(input.UrlParameters), _database, _telemetry);
            }

            // A disabled experiment takes no URL parameters; any in the input are ignored.
            return new DisabledExperimentModel(input.Name, input.Group, CreateFeatures(input.Features), CreateSettings(input.Settings), _database, _telemetry);
        }

        private IReadOnlyCollection<IFeatureModel> CreateFeatures(List<ApplyExperimentInput.Feature> features)
        {
            // A null list from the input counts as empty, as in the two mappers below.
            if (features is null)
            {
                return Array.Empty<IFeatureModel>();
            }

            return features.Select<ApplyExperimentInput.Feature, Maybe<IFeatureModel>>(feature =>
                {
                    switch (feature.State)
                    {
                        // Unknown states produce None and are dropped by GetItemsWithValue, so
                        // those features are left untouched. The model returns below convert
                        // implicitly to a Maybe holding a value.
                        case ApplyExperimentInput.FeatureState.Unknown:
                            return Maybe<IFeatureModel>.None;
                        case ApplyExperimentInput.FeatureState.Default:
                            return new DefaultedFeatureModel(feature.Name, _featureSet);
                        case ApplyExperimentInput.FeatureState.Enabled:
                            return new EnabledFeatureModel(feature.Name, _featureSet);
                        case ApplyExperimentInput.FeatureState.Disabled:
                            return new DisabledFeatureModel(feature.Name, _featureSet);
                        // Any enum value outside the four handled ones throws
                        // InvalidOperationException, which aborts the whole Create call.
                        default:
                            throw new InvalidOperationException($"Failed to create model for invalid feature state {feature.State}");
                    }
                })
                .GetItemsWithValue()
                .ToList();
        }

        private IReadOnlyCollection<ISettingModel> CreateSettings(List<ApplyExperimentInput.Setting> settings)
        {
            if (settings is null)
            {
                return Array.Empty<ISettingModel>();
            }

            return settings.Select(setting =>
                {
                    // Experiment is the only section accepted. A section string that fails to
                    // parse, or that names any other section, throws InvalidOperationException.
                    var allowedSections = new[] {SettingsSections.Experiment};
                    var settingsSection = EnumValues.TryParse<SettingsSections>(setting.Section)
                        .Where(section => allowedSections.Contains(section))
                        .ValueOrThrow(() => new InvalidOperationException($"Failed to create model for invalid setting section {setting.Section}"));

                    // A null value means delete the key; any other value, the empty string
                    // included, is written.
                    return setting.Value is null
                        ? new DeleteSettingModel(settingsSection, _settings, setting.Key)
                        : (ISettingModel)new SetSettingModel(settingsSection, _settings, setting.Key, setting.Value);
                })
                .ToList();
        }

        private static IReadOnlyCollection<IUrlParameterModel> CreateUrlParameters(List<ApplyExperimentInput.UrlParameter> urlParameters)
        {
            if (urlParameters is null)
            {
                return Array.Empty<IUrlParameterModel>();
            }

            // Each UrlParameterModel checks its key and value with a guard as it is built.
            return urlParameters.Select(f => new UrlParameterModel(f.Key, f.Value)).ToList();
        }
    }
}
