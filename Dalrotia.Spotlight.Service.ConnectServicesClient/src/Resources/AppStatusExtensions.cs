/*
 * Detects the section named app_state, swaps a status entry in a collection response for a new one
 * with the same section, and reads or writes the status entry in a status's value dictionary.
 * Writing a status also drops the timeout entry.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    internal static class AppStatusExtensions
    {
        private const string StatusAttribute = "status";
        private const string TimeoutAttribute = "time_out";

        public static bool IsAppState(this Resource<AppStatus> appStatusResource)
        {
            return appStatusResource.Attributes?.Section == "app_state";
        }

        public static void ReplaceStatus(this CollectionResponse<AppStatus> appStatusResponse, Resource<AppStatus> newStatus)
        {
            // Entries match on Section alone, so only the first entry with the new status's
            // section is replaced. If there is no match, or the response, payload or data is null,
            // nothing changes.
            var existingStatus = appStatusResponse?
                .Payload?
                .Data?
                .FirstOrDefault(a => a?.Attributes?.Section == newStatus.Attributes?.Section);

            if (existingStatus == null)
            {
                return;
            }

            appStatusResponse.Payload.Data.Remove(existingStatus);
            // The replacement is appended, so the entry moves to the end of the list rather than
            // keeping its old position.
            appStatusResponse.Payload.Data.Add(newStatus);
        }

        public static string GetStatusAttribute(this AppStatus appStatus)
        {
            return appStatus.Value.GetValueOrDefault(StatusAttribute);
        }

        public static void SetStatusAttribute(this AppStatus appStatus, string newStatus)
        {
            var value = appStatus.Value;
            value[StatusAttribute] = newStatus;
            // Setting a new status always removes any timeout value stored with the old one.
            value.Remove(TimeoutAttribute);
            appStatus.Value = value;
        }
    }
}
