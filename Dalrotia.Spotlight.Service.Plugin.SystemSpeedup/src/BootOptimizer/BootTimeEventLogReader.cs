/*
 * Reads Windows event logs to report boot durations and boot-related timestamps, and toggles
 * hiberboot to force a periodic full boot. Read scans the Diagnostics-Performance operational log
 * for event 100 records, keeps one value per timestamp, hands the newest timestamp to
 * TriggerFullRebootIfNeeded and returns up to the requested number of entries. ReadBootEvents
 * scans the System log and lets UpdateBootEvents fold matching records into one BootEvents object.
 * Every event is fetched through ReadEventErrorHandled, so a read error ends a scan early instead
 * of throwing. Full-boot state lives in the product's BootTimeTracking registry key, whose path
 * GetBootTimeKey builds for the OS architecture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;
using Microsoft.Win32;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer
{
    public static class BootTimeEventLogReader
    {
        /// <summary>
        /// Days allowed since the latest recorded boot before a full boot is forced, used when
        /// FullBootFrequency is not set.
        /// </summary>
        private const uint DefaultFullBootFrequency = 7;
        /// <summary>
        /// The {0} slot is filled by GetBootTimeKey with the Wow6432Node segment on 64-bit systems,
        /// or with nothing.
        /// </summary>
        private static readonly string RegKeyBootTime = @"HKEY_LOCAL_MACHINE\Software{0}\Dalrotia\" + Common.Utils.ProductDefinitions.ProductName + "\\BootTimeTracking";
        private const string RegKeyHiberboot = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Power";
        private const string RegValHiberboot = "HiberbootEnabled";
        private const string RegValFullBootWait = "FullBootWaiting";
        private const string RegValFullBootFreq = "FullBootFrequency";
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(BootTimeEventLogReader), Component.ServiceBase);

        /// <summary>
        /// Reads the latest item(s) from system event log
        /// </summary>
        /// <param name="numOfLastItems">Max number of last items to look for</param>
        /// <returns>The dictionary timestamp-boottime</returns>
        public static Dictionary<DateTime, uint> Read(int numOfLastItems)
        {
            var result = new Dictionary<DateTime, uint>();
            // Zero or negative counts return an empty result without touching the event log or the
            // hiberboot settings.
            if (numOfLastItems < 1)
            {
                return result;
            }

            try
            {
                var readData = new Dictionary<DateTime, uint>();

                Logger.Information("Start event log query");
                using (var reader =
                    new EventLogReader(new EventLogQuery(
                                                  "Microsoft-Windows-Diagnostics-Performance/Operational",
                                                  PathType.LogName, "*")))
                {
                    var entry = ReadEventErrorHandled(reader);
                    while (entry != null)
                    {
                        if (entry.Id == 100)
                        {
                            // Property 1 gives the timestamp and property 5 is integer-divided by
                            // 1000, e.g. 45678 becomes 45; a repeated timestamp keeps the value
                            // read last.
                            var timestamp = (DateTime)entry.Properties[1].Value;
                            var bootTime = (UInt32)entry.Properties[5].Value / 1000;
                            if (readData.ContainsKey(timestamp))
                            {
                                readData[timestamp] = bootTime;
                            }
                            else
                            {
                                readData.Add(timestamp, bootTime);
                            }
                        }
                        entry = ReadEventErrorHandled(reader);
                    }
                }

                Logger.Information("Finished event log query");

                // Runs once per Read, before the empty check, so the full-boot logic also runs
                // when no event 100 was found.
                TriggerFullRebootIfNeeded(readData.Count > 0 ? readData.Keys.Max() : DateTime.Now);

                if (readData.Count == 0)
                {
                    return new Dictionary<DateTime, uint>();
                }

                var count = readData.Count;
                if (numOfLastItems > count)
                {
                    numOfLastItems = count;
                }
                // Walks backwards from the last enumerated entry; e.g. with 10 entries and
                // numOfLastItems 3, indices 9, 8 and 7 are added.
                for (int i = count - 1; i >= count - numOfLastItems; i--)
                {
                    result.Add(readData.ElementAt(i).Key, readData.ElementAt(i).Value);
                }
            }
            catch (Exception err)
            {
                // Any failure in the scan or after it is logged, and whatever was put into result
                // until then is returned.
                Logger.Error(err, "Error reading performance event log: {Message}", err.Message);
            }

            return result;
        }

        /// <summary>
        /// Reads the system boot events from event log
        /// </summary>
        /// <returns>The boot events</returns>
        public static BootEvents ReadBootEvents()
        {
            // MinValue and zero mark events that were not found in the log.
            var result = new BootEvents { FirstLogon = DateTime.MinValue, LastLogon = DateTime.MinValue, SystemStarted = DateTime.MinValue, LastHiberLogon = DateTime.MinValue, LastHiberLogonDuration = 0 };
            try
            {
                Logger.Information("Start event log query");
                using (var reader = new EventLogReader(new EventLogQuery("System", PathType.LogName, "*")))
                {
                    var entry = ReadEventErrorHandled(reader);
                    while (entry != null)
                    {
                        UpdateBootEvents(result, entry);
                        entry = ReadEventErrorHandled(reader);
                    }
                }
                Logger.Information("Finished event log query");
            }
            catch (Exception err)
            {
                Logger.Error(err, "Error reading system event log: {Message}", err.Message);
            }
            return result;
        }

        private static EventRecord ReadEventErrorHandled(EventLogReader reader)
        {
            try
            {
                // ReadEvent returns null at the end of the log, which ends the callers' while
                // loops.
                return reader.ReadEvent();
            }
            catch (Exception e)
            {
                Logger.Warning("Cannot read event log event: {Message}", e.Message);
                // Returning null on an error makes the calling loop stop as if the log had ended,
                // keeping the events read so far.
                return null;
            }
        }

        private static void UpdateBootEvents(BootEvents bootEvents, EventRecord currentEvent)
        {
            // Events are accepted only when both the event id and the provider GUID match.
            var guidKernelGeneral = Guid.Parse("{A68CA8B7-004F-D7B6-A698-07E2DE0F1F5D}");
            var guidUserProfileService = Guid.Parse("{DBE9B383-7CF3-4331-91CC-A3CB16A3B538}");
            var guidKernelPower = Guid.Parse("{cdc05e28-c449-49c6-b9d2-88cf761644df}");

            switch (currentEvent.Id)
            {
                case 12: //start system, kernel general, earliest
                    if (currentEvent.TimeCreated != null && currentEvent.ProviderId == guidKernelGeneral)
                    {
                        bootEvents.SystemStarted = currentEvent.TimeCreated.Value;
                    }
                    break;

                case 7001: //logon, userprofile, earliest
                    if (currentEvent.TimeCreated != null && currentEvent.ProviderId == guidUserProfileService)
                    {
                        // FirstLogon is replaced only while it is not later than SystemStarted;
                        // e.g. a start at 08:00 followed by logons at 08:05 and 09:00 sets
                        // FirstLogon to 08:05 and LastLogon to 09:00.
                        if (bootEvents.FirstLogon <= bootEvents.SystemStarted)
                        {
                            bootEvents.FirstLogon = currentEvent.TimeCreated.Value;
                        }
                        bootEvents.LastLogon = currentEvent.TimeCreated.Value;
                    }
                    break;

                case 1: //kernel power, last hibernation
                    // Only records whose property 10 equals 6 count; their duration is the sum of
                    // properties 3, 4 and 7, e.g. 100 + 200 + 300 gives 600, replacing any earlier
                    // value.
                    if (currentEvent.TimeCreated != null && currentEvent.ProviderId == guidKernelPower && (UInt32)currentEvent.Properties[10].Value == 6)
                    {
                        bootEvents.LastHiberLogon = currentEvent.TimeCreated.Value;
                        bootEvents.LastHiberLogonDuration = 0;
                        bootEvents.LastHiberLogonDuration += (UInt32)currentEvent.Properties[3].Value;
                        bootEvents.LastHiberLogonDuration += (UInt32)currentEvent.Properties[4].Value;
                        bootEvents.LastHiberLogonDuration += (UInt32)currentEvent.Properties[7].Value;
                    }
                    break;
            }
        }

        /// <summary>
        /// Trigger a full boot if hiberboot is enabled and the last full boot is older than a specific limit.
        /// This only works for windows 8 and higher.
        /// </summary>
        private static void TriggerFullRebootIfNeeded(DateTime dt)
        {
            //not for Windows 7 or previous
            if ((Environment.OSVersion.Version.Major <= 6) && (Environment.OSVersion.Version.Minor <= 1))
            {
                // Returns when the major version is at most 6 and the minor at most 1, e.g. 6.1;
                // versions 6.2 and 10.0 continue.
                return;
            }
            // Both a missing value and a missing key count as hiberboot enabled (1).
            var hiberbootEnabled = Microsoft.Win32.Registry.GetValue(RegKeyHiberboot, RegValHiberboot, 1) ?? 1;
            var fullBootFrequency = RegReadDwordSetting(RegValFullBootFreq, DefaultFullBootFrequency);
            // These registry reads lie outside the try below, so their failures reach the catch in
            // Read.
            var fullBootWaiting = RegReadDwordSetting(RegValFullBootWait, 0);

            try
            {
                // The latest boot time read is compared with today minus the frequency; when no
                // boot was read the current time is passed, so the restore branch runs.
                if (dt.CompareTo(DateTime.Today.AddDays(-fullBootFrequency)) < 0)
                {
                    // Nothing is written when a full boot is already pending or hiberboot is
                    // already off; otherwise hiberboot is turned off and FullBootWaiting set to 1,
                    // e.g. for a latest boot ten days ago with the default frequency of 7.
                    if ((fullBootWaiting == 1) || (Convert.ToUInt32(hiberbootEnabled) == 0))
                    {
                        return;
                    }

                    Logger.Information("trigger full reboot");
                    Microsoft.Win32.Registry.SetValue(RegKeyHiberboot, RegValHiberboot, 0);
                    RegWriteDwordSetting(RegValFullBootWait, 1);
                }
                else
                {
                    // When the latest boot is within the limit and a full boot was pending,
                    // hiberboot is set back to 1 and the pending flag cleared.
                    if (fullBootWaiting == 1)
                    {
                        Logger.Information("restore hiberboot");
                        Microsoft.Win32.Registry.SetValue(RegKeyHiberboot, RegValHiberboot, 1);
                        RegWriteDwordSetting(RegValFullBootWait, 0);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception: {Message}", e.Message);
            }
        }

        private static string GetBootTimeKey()
        {
            var arch = string.Empty;
            if (Environment.Is64BitOperatingSystem)
            {
                // On 64-bit Windows the key is placed under Wow6432Node, the 32-bit registry view.
                arch = @"\Wow6432Node";
            }

            return string.Format(RegKeyBootTime, arch);
        }

        private static uint RegReadDwordSetting(string valueName, uint defaultValue)
        {
            // The default covers a missing value through GetValue and a missing key through the
            // null fallback.
            return Convert.ToUInt32(Microsoft.Win32.Registry.GetValue(GetBootTimeKey(), valueName, defaultValue) ?? defaultValue);
        }

        private static void RegWriteDwordSetting(string valueName, uint value)
        {
            // Values are always written as DWORD.
            Microsoft.Win32.Registry.SetValue(GetBootTimeKey(), valueName, value, RegistryValueKind.DWord);
        }
    }
}
