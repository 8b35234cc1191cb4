/*
 * Turns antivirus perform-operation messages into notification actions by translating the dotted
 * operation name into an action name through a fixed table. CanConvert accepts a message only when
 * its name is in the table and, for names containing ".detection.", only when an "id" parameter is
 * present. Convert then builds the action with an empty JSON object as parameters, or, for
 * detection operations, with an object holding that id. Convert does not repeat the id check, so
 * callers are expected to ask CanConvert first.
 */
using System.Collections.Generic;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    [ExportEx(typeof(IPerformOperationMessageConverter))]
    public class AntivirusOperationConverter : IPerformOperationMessageConverter
    {
        /// <summary>
        /// Keys are matched with the dictionary's default comparer, so lookups are case-sensitive
        /// and "Antivirus.Detection.Allow" is not recognised.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _operationNameMap =
            new Dictionary<string, string>()
            {
                { "antivirus.detection.allow", "detection_allow" },
                { "antivirus.detection.allowalways", "detection_allow_always" },
                { "antivirus.detection.block", "detection_block" },
                { "antivirus.ui.showquarantine", "open_quarantine" },
                { "antivirus.settings.showadvanced", "show_settings_advanced" },
                { "antivirus.settings.showwebprotection", "show_settings_webprotection" },
                { "antivirus.settings.showrtp", "show_settings_rtp" }
            };

        public bool CanConvert(PerformOperation message)
        {
            // A detection operation without an id is rejected here: "antivirus.detection.block"
            // with no "id" gives false, while "antivirus.ui.showquarantine" needs no parameters
            // and gives true.
            return _operationNameMap.ContainsKey(message.OperationName)
                   && (!IsDetectionOperation(message) || HasDetectionId(message));
        }

        public NotificationAction Convert(PerformOperation message)
        {
            if (!_operationNameMap.TryGetValue(message.OperationName, out var action))
            {
                // A name outside the table raises ArgumentException rather than producing a
                // default action.
                throw new System.ArgumentException(nameof(message));
            }

            var parameters = CreateParameters(message);

            return new NotificationAction(action, parameters);
        }

        private static bool IsDetectionOperation(PerformOperation message) =>
            message.OperationName.Contains(".detection.");

        private static bool HasDetectionId(PerformOperation message) =>
            message.Parameters.HasValue("id");

        private static JObject CreateParameters(PerformOperation message)
        {
            if (!message.OperationName.Contains(".detection."))
            {
                return new JObject();
            }

            return CreateDetectionParameter(message.Parameters);
        }

        /// <summary>
        /// The value is stored under the capitalised key "Id", so an "id" parameter of "abc" yields
        /// {"Id": "abc"}.
        /// </summary>
        private static JObject CreateDetectionParameter(IEnumerable<OperationParameter> messageParameters)
        {
            var id = messageParameters.GetString("id");
            return new JObject(new JProperty("Id", id));
        }
    }
}
