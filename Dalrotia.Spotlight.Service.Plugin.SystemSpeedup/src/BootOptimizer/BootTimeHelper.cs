/*
 * Measures how long the machine took to boot and reach a usable desktop, caches that figure, and
 * compares it with a history of earlier boot times. CalcBootTime needs ServiceStartTime to be set
 * first; it reads logon and startup events and picks a hibernation formula or a standard formula.
 * ExecuteOnIdle delays a callback until CPU load settles, sampling a processor performance counter
 * once a second on a background task, and hands the callback the seconds it waited. Callers pass
 * that wait to CalcBootTime, so the last five idle seconds can be subtracted. Mediana and
 * CalcSavedTime turn a new result and the stored history into seconds saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer
{
    public static class BootTimeHelper
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(BootTimeHelper), Component.BootOptimizer);

        public const uint MinImprovement = 10;
        /// <summary>
        /// Upper bound, in seconds, for an accepted boot time; results of 0 or above this are
        /// logged and turned into 0.
        /// </summary>
        public const uint MaxBootTime = 900;
        /// <summary>
        /// Length of the CPU sample window and also the number of idle seconds removed from a boot
        /// time once the idle wait lasted at least that long.
        /// </summary>
        private const int IdleStatSize = 5;
        private const string CounterName = "% Processor Time";
        private const string RealTimeOptimizerProcessName = "Dalrotia.SystemSpeedup.RealTimeOptimizer";

        /// <summary>
        /// Must be set before CalcBootTime runs; MinValue means it is not set and the calculation
        /// returns 0.
        /// </summary>
        public static DateTime ServiceStartTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Only an in-range result is kept here, so after a 0 result the next call runs the whole
        /// calculation again.
        /// </summary>
        private static uint _bootTime = 0;

        /// <summary>
        /// waitedForIdle is the seconds ExecuteOnIdle waited before the call. Differing first and
        /// last logons mean this is not the first logon of the boot, so only a hibernation resume
        /// can still give a result.
        /// </summary>
        public static uint CalcBootTime(uint waitedForIdle)
        {
            Logger.Information("CalcBootTime is triggered");
            if (_bootTime > 0)
                return _bootTime;

            if (ServiceStartTime == DateTime.MinValue)
            {
                Logger.Error("Service start time is not saved");
                return 0;
            }

            var bootEvent = BootTimeEventLogReader.ReadBootEvents();
            if (bootEvent.LastLogon == DateTime.MinValue || bootEvent.SystemStarted == DateTime.MinValue)
            {
                Logger.Error("Can't calculate boot time: required records are not found in the system Logger.");
                return 0;
            }

            if (bootEvent.FirstLogon != bootEvent.LastLogon)
            {
                uint bootTime = CalculateHiberBootTime(bootEvent, waitedForIdle);
                if (bootTime > 0)
                    return bootTime;
                Logger.Information("No boot time calculation required: not the first logon.");
                return 0;
            }

            return CalculateStandardBootTime(bootEvent, waitedForIdle);
        }

        private static uint CalculateHiberBootTime(BootEvents bootEvent, uint waitedForIdle)
        {
            // Without a hibernation logon record there is nothing to measure, and 0 is returned
            // without touching the cache.
            if (bootEvent.LastHiberLogon != DateTime.MinValue)
            {
                Logger.Information("Hibernation wakeup from state S6.");

                try
                {
                    DateTime explorerStartTime = DateTime.MinValue;
                    int sessionId = Impersonate.DetectCurrentUserSessionId();
                    // The shell process in the active user session gives the time the desktop
                    // started; the first match wins.
                    foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Impersonate.GetShellName())))
                    {
                        if (process.SessionId == sessionId)
                        {
                            explorerStartTime = process.StartTime;
                            break;
                        }
                    }

                    var idleTime = TimeSpan.Zero;
                    if (waitedForIdle >= IdleStatSize)
                        idleTime -= TimeSpan.FromMilliseconds(IdleStatSize * 1000);

                    var now = DateTime.Now;
                    // Example: logon 40 s ago, shell started 30 s ago and a 7 s idle wait give 40
                    // + 30 - 5 = 65 s.
                    var hiberTime = now - bootEvent.LastHiberLogon + (now - explorerStartTime) + idleTime;
                    Logger.Information("logon date: {LastHiberLogon}, startup items: {TimeSpan}, idle time: {IdleTime}",
                        bootEvent.LastHiberLogon, DateTime.Now - explorerStartTime, idleTime);

                    uint totalTimeSeconds = (uint)hiberTime.TotalSeconds;

                    if (totalTimeSeconds > 0 && totalTimeSeconds <= MaxBootTime)
                    {
                        _bootTime = totalTimeSeconds;
                    }
                    else
                    {
                        Logger.Error("Boot time is out of bounds: {TotalTimeSeconds} <= now:{Now} lhl:{LastHiberLogon} ex:{ExplorerTime} wfi:{WaitedForIdle} it:{IdleTime}",
                            totalTimeSeconds,
                            now,
                            bootEvent.LastHiberLogon,
                            explorerStartTime,
                            waitedForIdle,
                            idleTime);
                        _bootTime = 0;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Can't calculate boot time, exception = {Message}", e.Message);
                    _bootTime = 0;
                }

                return _bootTime;
            }

            return 0;
        }

        private static uint CalculateStandardBootTime(BootEvents bootEvent, uint waitedForIdle)
        {
            try
            {
                long serviceStartCorrection = 0;

                // When the service started after logon, the overlap (S - L) is removed, so the sum
                // below becomes now - SystemStarted. Example: start T, logon T+15, service T+20,
                // now T+50, idle 6: 20000 + 30000 - 5000 - 5000 = 40000 ms, which is 40 s.
                if (ServiceStartTime > bootEvent.LastLogon)
                {
                    Logger.Information("Service started after the first logon");
                    serviceStartCorrection = -Convert.ToInt64((ServiceStartTime - bootEvent.LastLogon).TotalMilliseconds);
                }

                // Time from the system start event to this service starting; it is negative if the
                // service start time is earlier than that event.
                long systemBootTime = Convert.ToInt64((ServiceStartTime - bootEvent.SystemStarted).TotalMilliseconds);

                long desktopBootTime = 0;
                desktopBootTime = Convert.ToInt64((DateTime.Now - bootEvent.LastLogon).TotalMilliseconds);
                if (waitedForIdle >= IdleStatSize)
                    desktopBootTime -= IdleStatSize * 1000;

                string bootTimeLog = $"system = {systemBootTime} ms., desktop = {desktopBootTime} ms., correction = {serviceStartCorrection} ms.";
                // Integer division drops the milliseconds, so 35999 ms gives 35 s.
                long totalTimeSeconds = (systemBootTime + desktopBootTime + serviceStartCorrection) / 1000;

                Logger.Information("{V}", "Boot time: " + bootTimeLog);

                if (totalTimeSeconds > 0 && totalTimeSeconds <= MaxBootTime)
                {
                    _bootTime = (uint)totalTimeSeconds;
                }
                else
                {
                    Logger.Error("Boot time is out of bounds: {TotalTime}, components: {BootTimeComponents}",
                        totalTimeSeconds, bootTimeLog);
                    _bootTime = 0;
                }

                return _bootTime;
            }
            catch (OverflowException)
            {
                Logger.Error("Overflow calc params: {ServiceStartTime}, {SystemStarted}, {LastLogon}, {Now}",
                    ServiceStartTime, bootEvent.SystemStarted, bootEvent.LastLogon, DateTime.Now);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Can't calculate boot time, exception = {Message}", e.Message);
            }

            return 0;
        }

        /// <summary>
        /// Executes the action when the system becomes idle or timeout is reached. Returns the token source that cancels the wait, or null if the action was executed immediately.
        /// </summary>
        /// <param name="action">Action to execute.</param>
        /// <param name="timeout">Maximum number of seconds to wait for idle.</param>
        public static CancellationTokenSource ExecuteOnIdle(Action<uint> action, uint timeout = 60)
        {
            // While that process runs, or when no processor counter category exists, the action
            // runs right away on the caller's thread with 0 and null is returned.
            bool realtimeOptimizerRuns = CheckRealTimeOptimizerRunning();
            string categoryName = realtimeOptimizerRuns ? string.Empty : GetExistingCategory();
            if (string.IsNullOrEmpty(categoryName))
            {
                if (realtimeOptimizerRuns)
                {
                    Logger.Verbose("RealTimeOptimizer is running, skipping wait for idle");
                }
                else
                {
                    Logger.Error("Can't wait for idle, the required performance counter is not found");
                }
                ExecuteActionErrorHandled(action, 0);
                return null;
            }

            var tokenSource = new CancellationTokenSource();
            // Cancelling the returned source makes the one second wait in the loop return true,
            // which ends the loop without running the action; a cancel before the task starts
            // keeps it from running at all.
            Task.Run(()=>ExecuteOnIdleTask(action,timeout,categoryName,tokenSource),tokenSource.Token);
            return tokenSource;
        }

        /// <summary>
        /// Returns the median, and for an even count it averages the two middle values with integer
        /// division: {3, 4} gives 3 and {3, 9} gives 6. The input array is cloned, so the caller's
        /// order is kept.
        /// </summary>
        public static uint Mediana(uint[] inputData)
        {
            int length = inputData.Length;
            if (length == 0)
                return 0;

            if (length == 1)
                return inputData[0];

            var sortedData = (uint[])inputData.Clone();
            Array.Sort(sortedData);
            if ((length & 1) == 1) //odd elements
                return sortedData[length / 2];

            return (sortedData[length / 2 - 1] + sortedData[length / 2]) / 2;
        }

        /// <summary>
        /// Same selection as Mediana but returns the middle value, or the two middle values for an
        /// even count, without averaging; an empty input gives a list holding 0.
        /// </summary>
        public static List<uint> MiddleValues(uint[] inputData)
        {
            int length = inputData.Length;
            if (length == 0)
                return new List<uint> { 0 };

            if (length == 1)
                return new List<uint> { inputData[0] };

            var sortedData = (uint[])inputData.Clone();
            Array.Sort(sortedData);
            if ((length & 1) == 1) //odd elements
                return new List<uint> { sortedData[length / 2] };

            return new List<uint> { sortedData[length / 2 - 1], sortedData[length / 2] };
        }

        /// <summary>
        /// Example: history {50, 60, 70} and a new time of 45 give 60 - 45 = 15; a new time at or
        /// above the median gives 0.
        /// </summary>
        public static uint CalcSavedTime(uint newBootTime, uint[] bootTimeHistory)
        {
            uint old = Mediana(bootTimeHistory);
            if (old > newBootTime)
                return old - newBootTime;
            return 0;
        }

        private static readonly string[] CategoryNames = { "Processor", "Processor Information" };
        private static string GetExistingCategory()
        {
            try
            {
                // The first pass checks the categories in order; if neither exists, lodctr /R
                // rebuilds the performance counter registry and the second pass checks again.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    foreach (string name in CategoryNames)
                    {
                        if (PerformanceCounterCategory.Exists(name))
                            return name;
                    }

                    if (attempt == 0)
                    {
                        Logger.Information("Started rebuilding performance counters...");
                        ProcessLauncher.StartProcessAndWait("cmd.exe", "/c lodctr /R", false);
                        Logger.Information("Rebuilding performance counters is done");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to check performance counter category: {Message}", e.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// A null action is skipped, and exceptions are logged instead of rethrown, so a failing
        /// action never stops the wait loop or the caller.
        /// </summary>
        private static void ExecuteActionErrorHandled(Action<uint> action, uint param)
        {
            try
            {
                action?.Invoke(param);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unknown error executing action: {Message}", e.Message);
            }
        }

        private static void ExecuteOnIdleTask(Action<uint> action, uint timeout, string categoryName, CancellationTokenSource tokenSource)
        {
            PerformanceCounter cpuCounter;
            try
            {
                // A counter that cannot be created still runs the action, with 0, so the caller is
                // never left waiting.
                cpuCounter = new PerformanceCounter(categoryName, CounterName, "_Total");
            }
            catch (Exception e)
            {
                Logger.Error(e, "Can't wait for idle, failed to load the performance counter, error = {Message}", e.Message);
                ExecuteActionErrorHandled(action, 0);
                return;
            }

            var cpuUsage = new float[IdleStatSize];
            var averages = new float[IdleStatSize];
            // The other slots start at 0, and seeding one slot with 100 keeps those zeros from
            // looking like a flat, idle window before real samples fill the ring.
            cpuUsage[0] = 100;
            // Index of the next slot in the five-sample ring; it starts at 1 because slot 0 holds
            // the seed.
            int counter = 1;
            bool signalled = false;
            uint totalWaitTime = 0;

            while (!signalled)
            {
                try
                {
                    cpuUsage[counter] = cpuCounter.NextValue();
                    averages[counter] = cpuUsage.Average();
                    var maxCpu = cpuUsage.Max();
                    var minCpu = cpuUsage.Min();

                    var maxAvg = averages.Max();
                    var minAvg = averages.Min();

                    // Idle means the last five samples span under 8 points, or the running
                    // averages span under 4 points. A timeout that has reached 0 also ends the
                    // wait: with timeout 60 the action gets 60 after sixty one-second waits, and a
                    // timeout of 0 runs it at once with 0.
                    if ((maxCpu - minCpu < 8.0) || (maxAvg - minAvg < 4.0) || timeout == 0)
                    {
                        ExecuteActionErrorHandled(action, totalWaitTime);
                        break;
                    }

                    if (++counter == IdleStatSize)
                        counter = 0;

                    // Each pass waits up to one second, and the wait returns true only when the
                    // token is cancelled.
                    signalled = tokenSource.Token.WaitHandle.WaitOne(1000);
                    --timeout;
                    ++totalWaitTime;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Can't query the performance counter, error = {Message}", e.Message);
                    ExecuteActionErrorHandled(action, 0);
                    break;
                }
            }
        }

        private static bool CheckRealTimeOptimizerRunning()
        {
            try
            {
                return Process.GetProcessesByName(RealTimeOptimizerProcessName).Length > 0;
            }
            catch (Exception)
            {
                // Any failure while listing processes counts as not running, so the idle wait goes
                // ahead.
                return false;
            }
        }
    }
}
