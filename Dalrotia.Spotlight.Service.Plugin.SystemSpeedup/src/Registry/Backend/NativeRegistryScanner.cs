/*
 * Runs a registry scan inside a native library and forwards each usable finding as an OnItemFound
 * event. ScanRegistry loads the library, passes the directory of the library file as the data
 * location, starts the native scan with ScanCallback, and unloads the library once the scan call
 * returns or throws. The native code calls ScanCallback for each item it finds. The callback drops
 * unchecked items and items in an excluded subcategory, then raises the event. A busy flag refuses
 * a second scan while one is running, and every callback checks the cancellation token stored for
 * the current scan.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    [ExportEx(typeof(IRegistryScanner), IfAlreadyExported.AppendNotKeyed)]
    [TransientReuse]
    public class NativeRegistryScanner : IRegistryScanner
    {
        public event EventHandler<RegistryScannerItemFoundEventArgs> OnItemFound;

        private readonly INativeLibraryHelper _nativeLibrary;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Items in these subcategories are never reported to subscribers, whatever their Checked
        /// state.
        /// </summary>
        private readonly List<string> _unsupportedRuleSubcategories = new List<string> { @"STR_REG_STARTUP" };
        private readonly ILogger _logger = LoggerFactory.GetLogger<NativeRegistryScanner>(Component.Default);
        /// <summary>
        /// Set for the duration of ScanRegistry, so a call made while a scan is in progress returns
        /// false instead of starting a second scan.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Kept in a field because ScanCallback is invoked by the native scan and has no token
        /// parameter; it is None until the first scan stores one.
        /// </summary>
        private CancellationToken _cancellationToken;

        public NativeRegistryScanner(INativeLibraryHelper nativeLibraryHelper, ITaskRunner taskRunner)
        {
            _nativeLibrary = nativeLibraryHelper;
            _taskRunner = taskRunner;
            _cancellationToken = CancellationToken.None;
        }

        public bool ScanRegistry(int sessionId, CancellationToken cancellationToken)
        {
            // This is the only path that returns false; a failed load or a scan exception still
            // returns true.
            if (_busy)
            {
                _logger.Error("Scan is busy");
                return false;
            }

            _busy = true;
            _cancellationToken = cancellationToken;

            try
            {
                if (_nativeLibrary.Load(5))
                {
                    _logger.Verbose("Native library loaded");

                    try
                    {
                        // Example: if FileName() returns dir\lib.dll, sdfLocation becomes dir\
                        // with the trailing backslash added.
                        var sdfLocation = System.IO.Path.GetDirectoryName(_nativeLibrary.FileName()) + "\\";
                        _logger.Verbose("SDF location: {SdfLocation}", sdfLocation);

                        _nativeLibrary.GetDelegate<ApiCommon.CommonV1SetApplication>()?.Invoke(5);
                        _nativeLibrary.GetDelegate<ApiDeviceOptimization.RegistryV2Scan>()?.Invoke(ScanCallback, sessionId, sdfLocation);
                    }
                    finally
                    {
                        // Unloading in finally releases the library even when the scan throws,
                        // before the outer catch logs the error.
                        _nativeLibrary.Unload();
                        _logger.Verbose("Native library unloaded");
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Scan registry error");
            }

            // Also reached after the catch, so the busy flag clears whether or not the scan threw.
            _busy = false;
            return true;
        }

        private void ScanCallback(ApiDeviceOptimization.RegistryV1ScanItem item)
        {
            try
            {
                // The cancel request is queued on a thread pool thread, and the current item is
                // still processed below. Because the token stays cancelled, each later callback
                // queues another cancel request.
                if (_cancellationToken.IsCancellationRequested)
                {
                    _logger.Verbose("Scan is cancelled");

                    _taskRunner.StartOnThreadPoolThread(() =>
                    {
                        try
                        {
                            _nativeLibrary?.GetDelegate<ApiDeviceOptimization.RegistryV1CancelScan>()?.Invoke();
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e, "Cancelling scan error");
                        }
                    });
                }

                // Items reported with Checked false, and items in an unsupported subcategory, are
                // dropped without an event.
                if (!item.Checked || _unsupportedRuleSubcategories.Contains(item.RuleSubcategory))
                {
                    return;
                }

                _logger.Verbose("Registry value found: {Key} {Item}", item.Key, item.Item);
                // Only RuleSubcategory, Key and Item are carried over, and the subcategory becomes
                // the event's Category.
                OnItemFound?.Invoke(this, new RegistryScannerItemFoundEventArgs(new RegistryScannerItem { Category = item.RuleSubcategory, Key = item.Key, Item = item.Item }));
            }
            catch (Exception e)
            {
                // Exceptions from this callback, including those thrown by event subscribers, are
                // logged here and do not propagate back into the native caller.
                _logger.Error(e, "Can't process found registry item");
            }
        }
    }
}
