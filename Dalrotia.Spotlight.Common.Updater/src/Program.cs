/*
 * Entry point of the updater. It restricts DLL loading, then verifies the updater assemblies, then
 * runs UpdaterRunner and exits with the code it returns. Any verification failure ends the process
 * with AssemblyVerificationFailed before the runner or its container are created.
 */
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using Dalrotia.Spotlight.Common.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Dalrotia.Spotlight.Common.Updater.Utils;

namespace Dalrotia.Spotlight.Common.Updater;

internal static class Program
{
    private static AssemblyLoadVerifier _assemblyLoadVerifier;

    private static void Main(string[] args)
    {
        // Runs first, before anything else in Main can cause a DLL to be loaded through the
        // default search path.
        DllHijackPreventionHelper.PreventDllHijacking();

        _assemblyLoadVerifier = new AssemblyLoadVerifier(AppDomain.CurrentDomain, Process.GetCurrentProcess().ProcessName, KnownCommonNames.Dalrotia);

        // Must come before UpdaterRunner.Create, because the container built there scans and loads
        // these assemblies.
        VerifyAssemblies(SpotlightFiles.GetAbsolutePathOfUpdaterAssemblies());

        ExitCode exitCode;
        // The using block disposes the runner, and through it the container, before the process
        // exits.
        using (var updaterRunner = UpdaterRunner.Create())
        {
            exitCode = updaterRunner.Run();
        }

        ExitProcess(exitCode);
    }

    private static void VerifyAssemblies(IEnumerable<string> assembliesAbsolutePath)
    {
        try
        {
            // A false result and a thrown exception both end in AssemblyVerificationFailed; only
            // the exception case also writes its message to the event log.
            if (_assemblyLoadVerifier.LockAndVerifyAssemblies(assembliesAbsolutePath) == false)
            {
                ExitProcess(ExitCode.AssemblyVerificationFailed);
            }
        }
        catch (Exception ex)
        {
            EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, "Failed to verify assemblies: " + ex.Message, EventLogEntryType.Error);
            ExitProcess(ExitCode.AssemblyVerificationFailed);
        }
    }

    private static void ExitProcess(ExitCode code)
    {
        // Environment.Exit does not return, so callers such as VerifyAssemblies never continue
        // after a failed check.
        Environment.Exit((int)code);
    }
}
