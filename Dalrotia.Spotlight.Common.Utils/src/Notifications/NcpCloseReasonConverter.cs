/*
 * Turns a command name received as text back into a CloseReason by reversing a fixed table that
 * lists several names per reason. The constructor flattens that table into one case-insensitive
 * name-to-reason dictionary, and Convert only reads from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Notifications
{
    [ExportEx(typeof(INcpCloseReasonConverter))]
    internal class NcpCloseReasonConverter : INcpCloseReasonConverter
    {
        private readonly Dictionary<string, CloseReason> _closeReasonMap;

        public CloseReason Convert(string closeReason)
        {
            // Null, empty and unlisted names all map to CloseReason.Undefined instead of throwing.
            return string.IsNullOrEmpty(closeReason) || !_closeReasonMap.TryGetValue(closeReason, out var reason)
                ? CloseReason.Undefined
                : reason;
        }

        public NcpCloseReasonConverter()
        {
            var closeReasonMap = new Dictionary<CloseReason, string[]>
            {
                { CloseReason.UserClosing, new[] { NcpWellKnownCommandNames.RedX, NcpWellKnownCommandNames.Close } },
                { CloseReason.UserClosingSecondary, new[] { NcpWellKnownCommandNames.RemindMeLater, NcpWellKnownCommandNames.DoNotRemindMeAgain } },
                { CloseReason.LicenseUpdated, new[] { NcpWellKnownCommandNames.LicenseUpdated } }
            };

            // Each reason's names become (name, reason) pairs. ToDictionary throws
            // ArgumentException if two names are equal ignoring case, so each name may appear only
            // once across the whole table.
            _closeReasonMap = closeReasonMap
                                    .SelectMany(x => x.Value.Select(y => (y, x.Key)))
                                    .ToDictionary(
                                        x => x.Item1,
                                        x => x.Key,
                                        StringComparer.OrdinalIgnoreCase);
        }
    }
}
