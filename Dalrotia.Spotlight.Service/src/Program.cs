/*
 * Starts the service process after locking down how assemblies are loaded. Main applies DLL hijack
 * prevention and locks the unverified assemblies. It then starts full verification on a background
 * task and hands that task to ServiceRunner instead of waiting on it, so startup goes on in
 * parallel. Failed verification ends the process with -2; an exception is written to the event log
 * and ends it with -3.
 */
using Dalrotia.Spotlight.Common;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service
{
    static class Program
    {
        private static AssemblyLoadVerifier _assemblyLoadVerifier;

        public static void Main(string[] args)
        {
            DllHijackPreventionHelper.PreventDllHijacking();

            _assemblyLoadVerifier = new AssemblyLoadVerifier(AppDomain.CurrentDomain,
                Process.GetCurrentProcess().ProcessName, KnownCommonNames.Dalrotia);

            _assemblyLoadVerifier.LockUnverifiedAssemblies(SpotlightFiles.GetAbsolutePathOfAllAssemblies(true));

            // The verification task is passed on while still running; disposing the runner ends
            // the process's work after Run returns.
            using (var runner = new ServiceRunner(Task.Run(new Action(VerifyAssemblies))))
            {
                runner.Run(args);
            }
        }

        /// <summary>
        /// The product's own assemblies are only verified, while the product-label assemblies are
        /// both locked and verified.
        /// </summary>
        private static void VerifyAssemblies()
        {
            VerifyAssemblies(SpotlightFiles.GetAbsolutePathOfAllAssemblies(false), false);
            VerifyAssemblies(GetProductLabelAssemblies(), true);
        }

        private static void VerifyAssemblies(IEnumerable<string> assembliesAbsolutePath, bool lockFiles)
        {
            try
            {
                if (!(lockFiles
                    ? _assemblyLoadVerifier.LockAndVerifyAssemblies(assembliesAbsolutePath)
                    : _assemblyLoadVerifier.VerifyAssemblies(assembliesAbsolutePath)))
                {
                    // Environment.Exit ends the whole process even though this runs on a
                    // background task.
                    Environment.Exit(-2);
                }
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                    $"Failed to verify assemblies: {e.Message}", EventLogEntryType.Error);
                Environment.Exit(-3); 
            }
        }

        /// <summary>
        /// NoInlining keeps this a separate method that the JIT will not fold into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<string> GetProductLabelAssemblies()
        {
            return SpotlightFiles.GetAbsolutePaths(ProductDefinitions.CustomAssemblies);
        }
    }
}
