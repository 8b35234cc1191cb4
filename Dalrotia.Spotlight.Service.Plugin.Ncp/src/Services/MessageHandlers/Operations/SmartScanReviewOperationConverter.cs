/*
 * Converts "smartscan.ui.showresults" operations into review actions chosen by an optional
 * "highlight" parameter. With no highlight the action is review_background_scan. The values
 * outdatedapps and junkfiles select their own variants.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    using System;
    using System.Linq;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Notifications;

    using DryIocAttributes;

    [ExportEx(typeof(IPerformOperationMessageConverter))]
    public class SmartScanReviewOperationConverter : IPerformOperationMessageConverter
    {
        /// <summary>
        /// null stands for a missing highlight parameter. An empty string is not null, so a
        /// highlight sent as "" is rejected.
        /// </summary>
        private static readonly string[] SupportedHighlights = { null, "outdatedapps", "junkfiles" };

        public bool CanConvert(PerformOperation message)
        {
            return message.OperationName == "smartscan.ui.showresults" && HasNoOrKnownHighlightParameter(message);
        }

        public NotificationAction Convert(PerformOperation message)
        {
            if (!CanConvert(message))
            {
                throw new ArgumentException();
            }

            return new NotificationAction(GetReviewScanCommand(message));
        }

        private static bool HasNoOrKnownHighlightParameter(PerformOperation message)
        {
            // A highlight parameter given twice makes GetStringOrDefault throw, so CanConvert
            // throws instead of returning false.
            var argument = message.Parameters.GetStringOrDefault("highlight");
            return SupportedHighlights.Contains(argument);
        }

        private static string GetReviewScanCommand(PerformOperation message)
        {
            var highlight = message.Parameters.GetStringOrDefault("highlight");
            switch (highlight)
            {
                case null:
                    return "review_background_scan";
                case "outdatedapps":
                    return "review_background_scan_outdated_apps";
                case "junkfiles":
                    return "review_background_scan_junk_files";
                // Convert checks CanConvert first, so this is reached only if SupportedHighlights
                // and these cases disagree.
                default:
                    throw new ArgumentException("Unsupported highlight", nameof(message));
            }
        }
    }
}
