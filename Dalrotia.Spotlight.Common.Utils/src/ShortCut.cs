/*
 * Resolves a Windows .lnk shortcut to the path it points at and decides whether that path exists
 * on a local fixed drive. GetLinkTarget reads the target through the WSH COM shortcut object
 * first, and when that yields nothing it asks the Windows Installer for an advertised shortcut's
 * component path on a dedicated STA thread. GetShortcutTarget then rejects network, URL and
 * ms-settings targets and probes the result with several FileUtils existence checks. Failures come
 * back as return values and log entries, with string.Empty and null carrying different meanings.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class ShortCut
    {
        // getting the target of a Windows shortcut is not a trivial path; working with a combination of managed and native code is required

        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof (ShortCut), Component.Default);

        /// <summary>
        /// Fills the caller-sized buffers with the product, feature and component codes of an
        /// Installer-advertised shortcut; GetLinkTargetV3 treats a return of 0 as success.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 MsiGetShortcutTargetW(string szShortcutTarget, [Out] StringBuilder szProductCode, [Out] StringBuilder szFeatureId, [Out] StringBuilder szComponentCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern UInt32 MsiGetComponentPathW(string szProduct, string szComponent, [Out] StringBuilder lpPathBuf, ref UInt32 pcchBuf);

        /// <summary>
        /// Returns the existing target path, or string.Empty when no target could be read, the
        /// target is unsupported or not on a fixed drive, or an exception occurred. It returns null
        /// only when a supported target on a fixed drive fails every existence check.
        /// </summary>
        public static string GetShortcutTarget(string fileName)
        {
            var lnkTarget = GetLinkTarget(fileName);

            try
            {
                if (string.IsNullOrWhiteSpace(lnkTarget))
                {
                    Log.Verbose("could not retrieve link target: {FileName}", fileName);
                    return string.Empty;
                }
                Log.Verbose("lnkTarget: {LnkTarget}", lnkTarget);

                // links can contain network paths, environment strings, URLs, etc.
                if (!IsSupportedTarget(lnkTarget))
                {
                    Log.Verbose("not supported link target of {FileName}", fileName);
                    return string.Empty;
                }

                if (Directory.Exists(lnkTarget) || FileUtils.FileExistsEnv(lnkTarget, true))
                {
                    Log.Verbose("link valid (1): {LnkTarget} ({FileName})", lnkTarget, fileName);
                    return lnkTarget;
                }

                // even at this point a link (not necessarily broken) might point to a location which is not mapped in the 
                // system - which will obviously lead to a False in the FileExist or DirectoryExist function
                var drive = DriveInfo.GetDrives().FirstOrDefault(d => lnkTarget.StartsWith(d.Name));
                // The drive is matched by prefix against each DriveInfo.Name, e.g. C:\Tools\a.exe
                // against C:\; no match or a non-fixed drive ends with string.Empty rather than
                // null.
                if (drive == null || drive.DriveType != DriveType.Fixed)
                {
                    Log.Verbose("link to unmapped drive:: {LnkTarget} ({FileName})", lnkTarget, fileName);
                    return string.Empty;
                }

                if (FileUtils.BruteForceFileExist(lnkTarget))
                {
                    Log.Verbose("link valid (2): {LnkTarget} ({FileName})", lnkTarget, fileName);
                    return lnkTarget;
                }

                Log.Verbose("no link target found (1): {LnkTarget} ({FileName})", lnkTarget, fileName);
                // Last attempt: the path rewritten by FileUtils.Adjust64Path is probed again, and
                // on failure this adjusted path is the one logged before null is returned.
                lnkTarget = FileUtils.Adjust64Path(lnkTarget);
                if (FileUtils.BruteForceFileExist(lnkTarget))
                {
                    Log.Verbose("link valid (3): {LnkTarget} ({FileName})", lnkTarget, fileName);
                    return lnkTarget;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to check if shortcut target for {FileName} exists. Error Message: {Message}", fileName, ex.Message);
                return string.Empty;
            }

            Log.Verbose("link target ({LnkTarget}) for {FileName} does not exist", lnkTarget, fileName);
            return null;
        }

        /// <summary>
        /// Returns false only when GetShortcutTarget reaches its final null return; every
        /// string.Empty outcome yields true.
        /// </summary>
        public static bool ShortcutTargetExists(string fileName)
        {
            return GetShortcutTarget(fileName) != null;
        }

        private static string GetLinkTargetV2(string fileName)
        {
            try
            {
                Logger.Verbose("Enter GetLinkTargetV2 {FileName}", fileName);
                // CreateShortcut on an existing .lnk path loads that shortcut without saving
                // anything; any COM failure is logged and turned into null.
                IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShell();
                Logger.Verbose("CheckShortCut: {FileName}", fileName);
                var shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(fileName);
                Logger.Verbose("Leave GetLinkTargetV2 {FileName}", fileName);
                return shortcut.TargetPath;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "GetLinkTargetV2 {FileName} Error Message: {Message}", fileName, ex.Message);
                return null;
            }
        }

        private static string GetLinkTargetV3(string fileName)
        {
            string res = null;

            // The Installer calls run on a new thread that is set to STA before Start; Join blocks
            // the caller until it ends, so res is read only after the thread has written it.
            var th = new Thread(delegate ()
            {
                try
                {
                    Logger.Verbose("Enter GetLinkTargetV3 {FileName}", fileName);
                    var productCode = new StringBuilder(50);
                    var featureId = new StringBuilder(100);
                    var componentCode = new StringBuilder(50);

                    if (0 == MsiGetShortcutTargetW(fileName, productCode, featureId, componentCode))
                    {
                        var componentPath = new StringBuilder(500);
                        var mlen = Convert.ToUInt32(500);

                        // The component path buffer and mlen both use 500 characters; only a
                        // return value of 3 accepts the path, and any other result leaves res
                        // null.
                        if (MsiGetComponentPathW(productCode.ToString(), componentCode.ToString(), componentPath, ref mlen) == 3)
                        {
                            res = componentPath.ToString();
                        }
                    }

                    Logger.Verbose("Leave GetLinkTargetV3 {FileName}", fileName);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "GetLinkTargetV3 {FileName} Error Message: {Message}", fileName, ex.Message);
                    res = null;
                }
            });

            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            th.Join();
            
            return res;
        }

        private static string GetLinkTarget(int index, string fileName) 
        {
            switch (index)
            {
                case 0:
                    return GetLinkTargetV2(fileName);
                case 1:
                    return GetLinkTargetV3(fileName);
                default:
                    return null;
            }
        }

        private static string GetLinkTarget(string fileName)
        {
            // Tries index 0 (WSH) and then index 1 (Installer); the first result that is not null
            // or whitespace wins, an exception is logged and the next index is tried, and
            // string.Empty is returned when both fail.
            for (var i = 0; i < 2; i++) // INFO: because of the WSH issue, we first need to see if the old way works
            {
                string res;

                try
                {
                    res = GetLinkTarget(i, fileName);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Unable to check if shortcut target for {FileName} exists. Error Message: {Message}", fileName, ex.Message);
                    continue;
                }

                if (!string.IsNullOrWhiteSpace(res))
                {
                    return res;
                }
            }

            return string.Empty;
        }

        private static bool IsSupportedTarget(string lnkTarget)
        {
            // UNC paths such as \\server\share are rejected, while device paths starting with \\.\
            // pass.
            if (lnkTarget.StartsWith(@"\\") && !lnkTarget.StartsWith(@"\\.\"))
            {
                Log.Verbose("network link: {LnkTarget}", lnkTarget);
                return false;
            }

            if (lnkTarget.Length > 10 && (lnkTarget.Substring(1, 10).ToLower().Contains("://") || lnkTarget.ToLower().StartsWith("ms-settings:")))
            {
                Log.Verbose("unsupported link: {LnkTarget}", lnkTarget);
                return false;
            }
            return true;
        }
    }
}
