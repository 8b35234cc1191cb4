/*
 * Turns app-status data into a status string and a time remaining, measured against an injected
 * clock. ExtractStatus gives "action_required" when there is no response, when the code is not OK,
 * or when the timeout has run out. It gives null when no app-state entry exists, and otherwise
 * gives the entry's status attribute. The timeout is read from the "time_out" attribute as a UTC
 * time.
 */
using System;
using System.Globalization;
using System.Linq;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Antivirus
{
    [ExportEx(typeof(IAvAppStatusDataExtractor))]
    public class AvAppStatusDataExtractor : IAvAppStatusDataExtractor
    {
        private const string TimeoutAttribute = "time_out";
        private const string WarningStatus = "action_required";

        private readonly IClock _clock;

        public AvAppStatusDataExtractor(IClock clock)
        {
            _clock = clock;
        }

        /// <summary>
        /// Returns the time left until "time_out", or null when the status, its raw value or a
        /// parsable time is missing. For example, a time 90 seconds after the clock's UtcNow gives
        /// 00:01:30, and once the clock passes it the result turns negative.
        /// </summary>
        public TimeSpan? ExtractTimeout(AppStatus? appStatus)
        {
            if (appStatus?.RawValue == null)
            {
                return null;
            }

            // A missing attribute gives the default value, which ConvertToDateTime turns into
            // null.
            var timeString = appStatus.Value.GetValueOrDefault(TimeoutAttribute);
            var dateTime = ConvertToDateTime(timeString);
            if (dateTime == null)
            {
                return null;
            }
            var timeLeft = dateTime.Value.Subtract(_clock.UtcNow);
            return timeLeft;
        }

        public string ExtractStatus(Maybe<CollectionResponse<AppStatus>> maybeResponse)
        {
            return maybeResponse.MatchOrDefault(ExtractStatus, WarningStatus);
        }

        private string ExtractStatus(CollectionResponse<AppStatus> response)
        {
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return WarningStatus;
            }

            var appSatus = response.Payload?.Data?.FirstOrDefault(a => a.IsAppState())?.Attributes;
            if (appSatus == null)
            {
                return null;
            }

            var timeout = ExtractTimeout(appSatus);
            // Zero counts as expired as well, because the check is <= 0.
            if (timeout.HasValue && timeout.Value.TotalMilliseconds <= 0)
            {
                return WarningStatus;
            }

            return appSatus.GetStatusAttribute();
        }

        private static DateTime? ConvertToDateTime(string dateString)
        {
            var parsed = default(DateTime);
            // AssumeUniversal reads the zone-less string as UTC and AdjustToUniversal keeps the
            // result as UTC, so subtracting the clock's UtcNow compares like with like. Strings
            // with fractional seconds or an offset fail the exact format and yield null.
            var canParse = !string.IsNullOrEmpty(dateString) && DateTime.TryParseExact(
                s: dateString,
                format: "yyyy-MM-ddTHH:mm:ss",
                provider: CultureInfo.InvariantCulture,
                style: DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                result: out parsed);

            return canParse ? (DateTime?)parsed : null;
        }
    }
}
