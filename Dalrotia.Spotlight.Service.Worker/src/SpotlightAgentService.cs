/*
 * Runs the worker process. Main first restricts the DLL search order, then verifies the product
 * assemblies and the custom label assemblies through an AssemblyLoadVerifier kept in a static
 * field. Failed verification, or any exception during it, is logged and ends the process with exit
 * code -2. Only after both checks pass does it run WorkerRunner with the command-line arguments
 * and return its result. TypeExtensions supplies the Implements check that the container factory
 * uses to filter types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.Common;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;

namespace Dalrotia.Spotlight.Service.Worker
{
    internal static class Program
    {
        /// <summary>
        /// Returned both when verification reports false and when it throws, so the two cases share
        /// one exit code.
        /// </summary>
        private const int CorruptedFilesExitCode = -2;

        // Needed to prevent premature garbage collection of assembly load verifier
        private static AssemblyLoadVerifier _assemblyLoadVerifier;

        public static int Main(string[] args)
        {
            // Prevent DLL Hijacking
            // This method MUST be called just right after process start
            DllHijackPreventionHelper.PreventDllHijacking();

            // Verify assemblies
            _assemblyLoadVerifier = new AssemblyLoadVerifier(
                AppDomain.CurrentDomain,
                Process.GetCurrentProcess().ProcessName,
                KnownCommonNames.Dalrotia);

            // Product assemblies are checked before the custom label list, and the first failing
            // set exits before the next one is read.
            VerifyAssemblies(SpotlightFiles.GetAbsolutePathOfAllAssemblies(false));
            VerifyAssemblies(GetProductLabelAssemblies());

            // The using block disposes the runner after Run returns, before Main hands its exit
            // code back.
            using (var workerRunner = new WorkerRunner())
            {
                return workerRunner.Run(args);
            }
        }

        private static void VerifyAssemblies(IEnumerable<string> assembliesAbsolutePath)
        {
            try
            {
                // A false result exits without writing to the event log; only the exception path
                // below logs a reason.
                if (!_assemblyLoadVerifier.VerifyAssemblies(assembliesAbsolutePath))
                {
                    Environment.Exit(CorruptedFilesExitCode);
                }
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                                    $"Failed to verify assemblies: {e.Message}",
                                    EventLogEntryType.Error);

                Environment.Exit(CorruptedFilesExitCode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerable<string> GetProductLabelAssemblies()
        {
            return SpotlightFiles.GetAbsolutePaths(ProductDefinitions.CustomAssemblies);
        }
    }

    internal static class TypeExtensions
    {
        /// <summary>
        /// True when source is T itself, derives from T or implements T; for example, a class
        /// implementing IFoo gives true for Implements&lt;IFoo&gt;().
        /// </summary>
        public static bool Implements<T>(this Type source) where T : class
            => typeof(T).IsAssignableFrom(source);
    }
}
