/*
 * Deletes registry entries found by a scan by passing each one to a clean entry point in a native
 * library. Initialize reads the settings and loads the library. Resolve is then called once per
 * entry and records the outcome on the entry itself. Release unloads the library, so the calls
 * have to come in that order. When the inherited ResolveEnabled flag is off, entries are marked as
 * skipped and the native call is not made.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    [ExportEx(typeof(IRegistryResolver), IfAlreadyExported.AppendNotKeyed)]
    [TransientReuse]
    public class NativeRegistryResolver : ResolverBackendBase, IRegistryResolver
    {
        private readonly INativeLibraryHelper _nativeLibrary;
        private readonly ILogger _logger = LoggerFactory.GetLogger<NativeRegistryResolver>(Component.Default);

        public NativeRegistryResolver(INativeLibraryHelper nativeLibrary, IRegistry registry)
            : base(registry)
        {
            _nativeLibrary = nativeLibrary;
        }

        public void Initialize()
        {
            LoadSettings();

            // A failed load is not reported here; the application value is set only when Load
            // returns true, and Resolve still runs afterwards, relying on the null-conditional
            // invoke.
            if (_nativeLibrary.Load(5))
            {
                _nativeLibrary.GetDelegate<ApiCommon.CommonV1SetApplication>()?.Invoke(5);
            }
        }

        public bool Resolve(RegistryIssueStorageItemEntry item)
        {
            try
            {
                _logger.Verbose("Deleting registry entry {Id}", item.Id);

                // DeleteRegistryItem catches its own native errors and sets FailedToResolve, so a
                // true result means the call completed; item.Resolved holds the actual outcome.
                DeleteRegistryItem(item);

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Resolve item error");

                return false;
            }
        }

        public void Release()
        {
            _nativeLibrary.Unload();
        }

        private void DeleteRegistryItem(RegistryIssueStorageItemEntry item)
        {
            _logger.Verbose("Deleting registry value {Key} {Item}", item.Key, item.Item);

            if (!ResolveEnabled)
            {
                item.Resolved = ResolveStatus.SkippedResolveDisabled;
                return;
            }

            try
            {
                // The scan item is built from the entry's Key and Item only, with the category and
                // warning strings left empty and Checked set to true.
                ApiDeviceOptimization.RegistryV1ScanItem resolveItem = new ApiDeviceOptimization.RegistryV1ScanItem { Content = 2, RuleCategory = string.Empty, RuleSubcategory = string.Empty, Checked = true, Warning = string.Empty, Item = item.Item, Key = item.Key };
                _nativeLibrary.GetDelegate<ApiDeviceOptimization.RegistryV2CleanItem>()?.Invoke(resolveItem);
                // Succeeded is recorded whenever the native step throws no exception, including
                // when the delegate lookup yields null and the invoke is skipped.
                item.Resolved = ResolveStatus.Succeeded;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Registry deletion error");
                item.Resolved = ResolveStatus.FailedToResolve;
            }
        }
    }
}
