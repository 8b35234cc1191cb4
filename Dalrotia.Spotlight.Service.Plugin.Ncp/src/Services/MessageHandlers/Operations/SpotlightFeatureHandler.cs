/*
 * Handles the "spotlight.feature.enable" operation by writing a feature's state into the Features
 * section of the global settings. The operation name is matched ignoring case. The message needs
 * at least two parameters, including string parameters "featurename" and "state", and the state
 * must parse as a boolean. Invalid input throws rather than returning false, and a completed write
 * returns true.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Dalrotia.Spotlight.Service.Core.Interface.Settings;

    using DryIocAttributes;

    using Serilog;

    [ExportEx(typeof(IPerformOperationHandler))]
    internal sealed class SpotlightFeatureHandler : IPerformOperationHandler
    {
        #region Static fields

        private static readonly ILogger Logger = LoggerFactory.GetLogger<SpotlightFeatureHandler>();

        #endregion

        #region Constants

        private const string CommandName = "spotlight.feature.enable";
        private const string NameParameter = "featurename";
        private const string StateParameter = "state";

        #endregion

        #region Members

        private readonly IGlobalSettings _settings;

        #endregion

        #region Ctor

        public SpotlightFeatureHandler(IGlobalSettings settings)
        {
            _settings = settings;
        }

        #endregion

        #region IPerformOperationHandler Members

        public bool CanHandle(PerformOperation message)
        {
            return message.OperationName.Equals(CommandName, StringComparison.InvariantCultureIgnoreCase);
        }

        public bool Handle(PerformOperation message)
        {
            // This check only counts parameters of any kind. The named lookups below still throw
            // InvalidOperationException if either name is missing or duplicated.
            if (!CanHandle(message) || message.Parameters.Length < 2)
            {
                Logger.Warning("Unable to handle {@PerformOperation} with ParamCount {Count}", message, message.Parameters.Length);
                throw new ArgumentException("unsupported operation", nameof(message));
            }

            var featureName = message.Parameters.GetString(NameParameter);
            var featureState = message.Parameters.GetString(StateParameter);

            // GetString already throws on a missing parameter, so this branch catches only null or
            // empty values.
            if (string.IsNullOrEmpty(featureName) || string.IsNullOrEmpty(featureState))
            {
                Logger.Warning("Name {Name} or Value {Value} empty.  invalid parameter for operation {Operation}", featureName, featureState, message.OperationName);
                throw new ArgumentException("spotlight.feature.enable: Operation parameter featurename or state is missing");
            }

            // The parsed value is used only for validation and logging. For example, "True" passes
            // and "yes" throws FormatException.
            var enabled = Boolean.Parse(featureState);

            Logger.Information("handling {Command} {Name} = {BoolVal} ( as string {Value})",
                CommandName,
                featureName,
                enabled,
                featureState);

            // The state string is written exactly as received, not the parsed boolean, so "TRUE"
            // is stored as "TRUE" under the feature name as its key.
            _settings.Write(SettingsSections.Features, featureName, featureState);

            return true;
        }

        #endregion
    }
}
