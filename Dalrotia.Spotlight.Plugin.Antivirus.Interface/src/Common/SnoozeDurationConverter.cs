/*
 * Formats a protection-off duration for telemetry: zero gives an empty string and 2 hours gives
 * "system_protection_off_2_hours".
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
	public static class SnoozeDurationConverter
	{
		public static string ToTelemetryValue(TimeSpan duration)
		{
			// Anything other than zero or ten minutes goes through TotalHours, so 30 minutes gives
			// 0.5 hours.
			return duration == TimeSpan.Zero ? string.Empty
				: duration == TimeSpan.FromMinutes(10) ? "system_protection_off_10_minutes"
				: $"system_protection_off_{duration.TotalHours}_hours";
		}
	}
}
