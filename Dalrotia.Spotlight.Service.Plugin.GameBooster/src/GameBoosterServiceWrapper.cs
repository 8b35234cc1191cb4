/*
 * Wraps a natively loaded game booster library behind managed methods, calling its exported
 * functions through delegates taken from a native library context. InitializeSystemLevelEngine
 * must run first. It loads the library into _nativeLibraryContext, hands the callbacks and lock
 * file path to the native engine, and caches the process-creation delegate. Every other method
 * checks that shared context (or the cached delegate), looks up its export, and returns false or
 * an empty list when either is missing. Managed data is converted on the way in: base64 payloads
 * are copied to unmanaged memory, settings are packed into a struct with a bit mask, and sets
 * become counted arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.NativeApi;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    /// <summary>
    /// Registered with the DryIoc container as the IGameBoosterServiceWrapper implementation.
    /// </summary>
    [ExportEx(typeof(IGameBoosterServiceWrapper))]
    internal sealed class GameBoosterServiceWrapper : IGameBoosterServiceWrapper
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<GameBoosterServiceWrapper>(Component.GameBooster);
        private const string GameBoosterLockFileName = "gamebooster.ssn";
        /// <summary>
        /// Bit mask covering every configuration group, as a uint so SetConfiguration can compare
        /// its computed mask against it.
        /// </summary>
        private const uint AllGameBoosterSettings = (uint)GameBoosterProcessConfigurations.All;
        private readonly INativeLibraryLoader _nativeLibraryLoader;
        private readonly IMarshalWrapper _marshalWrapper;
        /// <summary>
        /// Resolved only when InitializeSystemLevelEngine first reads it, then reused; the path is
        /// the file system backend's temporary path for the fixed lock file name.
        /// </summary>
        private readonly Lazy<string> _lockFilePath;
        /// <summary>
        /// Null until the library is loaded and again after UninitializeSystemLevelEngine; every
        /// public method except NotifyProcessCreation treats null as not initialized.
        /// </summary>
        private INativeLibraryContext _nativeLibraryContext;
        /// <summary>
        /// Looked up once per initialization rather than per call, so NotifyProcessCreation never
        /// touches the context; it is set even when initialization returns an error status, and
        /// cleared on uninitialize.
        /// </summary>
        private NotifyProcessCreation _cachedNotifyProcessCreationDelegate;

        public GameBoosterServiceWrapper(INativeLibraryLoader nativeLibraryLoader,
                                         IMarshalWrapper marshalWrapper,
                                         IFileSystemBackend fileSystemBackend)
        {
            _nativeLibraryLoader = nativeLibraryLoader;
            _marshalWrapper = marshalWrapper;
            _lockFilePath = new Lazy<string>(() => fileSystemBackend.GetTemporaryFilePath(GameBoosterLockFileName));
        }

        public GameBoosterSystemLevelInitError InitializeSystemLevelEngine(IGameBoosterCallbackContext callbackContext,
                                                                           GameDetectionCallback gameDetectionCallback)
        {
            _logger.Verbose("Initializing game booster engine");

            // The context is loaded once and reused by later calls; a failed load leaves the field
            // null, so the next call tries again.
            if (_nativeLibraryContext == null)
            {
                _nativeLibraryContext = _nativeLibraryLoader.GetContext(NativeLibrary.GameBooster);
                if (_nativeLibraryContext == null)
                {
                    _logger.Error("Error initializing system level engine: failed to load library");
                    return GameBoosterSystemLevelInitError.LoadLibrary;
                }
            }

            // Exports are resolved on every call, so a missing export fails only this call and
            // leaves the library loaded.
            var initializeSystemLevelEngine = _nativeLibraryContext.GetDelegate<InitializeSystemLevelEngine>();
            if (initializeSystemLevelEngine == null)
            {
                _logger.Error("Error initializing system level engine: failed to get proc address");
                return GameBoosterSystemLevelInitError.GetProcAddress;
            }

            _logger.Verbose("Calling InitializeSystemLevelEngine");
            // The send-data and log callbacks come from the caller's callback context, and the
            // detection callback is passed through unchanged.
            var initStatus = initializeSystemLevelEngine(callbackContext.GetSendDataCallback(),
                                                         callbackContext.GetLogWriteCallback(),
                                                         gameDetectionCallback,
                                                         IntPtr.Zero,
                                                         _lockFilePath.Value);

            // A non-success status is only logged; the library stays loaded and the status goes
            // back to the caller.
            if (initStatus != GameBoosterSystemLevelInitError.Success)
            {
                _logger.Debug("Error initializing system level engine: {Result}", initStatus);
            }

            _cachedNotifyProcessCreationDelegate = _nativeLibraryContext.GetDelegate<NotifyProcessCreation>();

            return initStatus;
        }

        public bool NotifyUserLevelConnectionStatus(uint pid, bool connected)
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("NotifyUserLevelConnectionStatus call failed, library not loaded yet");
                return false;
            }

            var notifyUserLevelConnectionStatus = _nativeLibraryContext.GetDelegate<NotifyUserLevelConnectionStatus>();
            // Short-circuits to false when the export is missing; otherwise the native result is
            // returned as is.
            return (notifyUserLevelConnectionStatus != null) && notifyUserLevelConnectionStatus(pid, connected);
        }

        public bool ReceiveDataFromUserLevel(uint pid, string data, uint size)
        {
            if (_nativeLibraryContext == null)
            {
                // The base64 text is decoded into unmanaged memory that lives only for the
                // duration of the native call, and the native side receives the caller's size,
                // capped at the decoded length.
                _logger.Error("ReceiveDataFromUserLevel call failed, library not loaded yet");
                return false;
            }

            var receiveDataFromUserLevel = _nativeLibraryContext.GetDelegate<ReceiveDataFromUserLevel>();
            if (receiveDataFromUserLevel == null)
            {
                return false;
            }

            var buffer = IntPtr.Zero;
            try
            {
                // Malformed base64 throws here, and the catch turns that into false; an empty
                // string decodes to zero bytes and a zero-length allocation.
                var bytes = Convert.FromBase64String(data);
                buffer = Marshal.AllocHGlobal(bytes.Length);
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                // Example: a 3-byte payload with size 10 passes 3, and with size 2 passes 2.
                return receiveDataFromUserLevel(pid, buffer, Math.Min(size, (uint)bytes.Length));
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "ReceiveDataFromUserLevel method Failed");
                return false;
            }
            finally
            {
                // Runs on every path, including when decoding failed before any allocation;
                // FreeHGlobal does nothing for IntPtr.Zero.
                Marshal.FreeHGlobal(buffer);
            }
        }

        public bool SetConfiguration(GameBoosterSettings settings)
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("SetConfiguration call failed, library not loaded yet");
                return false;
            }

            var setConfiguration = _nativeLibraryContext.GetDelegate<SetConfiguration>();
            if (setConfiguration == null)
            {
                return false;
            }

            // The Size field carries the marshalled size of the struct and is filled before any
            // other field.
            var gameBoosterSettings = new GameBoosterSettingsStruct
            {
                Size = _marshalWrapper.SizeOf(typeof(GameBoosterSettingsStruct))
            };

            // Each helper writes its part of the struct and returns the bits for the groups it
            // filled; the OR of both tells the native side which groups to apply.
            var mask = (uint)0;
            mask |= SetRestrictProcessConfiguration(settings, ref gameBoosterSettings);
            mask |= SetPowerPlanConfiguration(settings, ref gameBoosterSettings);

            if (mask == AllGameBoosterSettings)
            {
                mask = AllGameBoosterSettings;
            }
            else if (mask == 0)
            {
                _logger.Error("No valid configuration passed for SetConfiguration");
                return false;
            }

            _logger.Verbose("SetConfiguration mask: {Mask}", mask);
            // The mask is written last so that it reflects both helpers; the struct then goes to
            // the native export by reference.
            gameBoosterSettings.Mask = mask;
            return setConfiguration(ref gameBoosterSettings);
        }

        public bool SetDetectionBlacklist(ISet<string> imagePaths)
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("SetDetectionBlacklist call failed, library not loaded yet");
                return false;
            }

            var setDetectionBlacklist = _nativeLibraryContext.GetDelegate<SetDetectionBlacklist>();
            // The count is the set size, and ToArray yields that many entries in the set's
            // enumeration order; an empty set sends 0 and an empty array.
            return (setDetectionBlacklist != null) && setDetectionBlacklist((uint)imagePaths.Count, imagePaths.ToArray());
        }

        public bool SetDetectionWhitelist(ISet<string> imagePaths)
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("SetDetectionWhitelist call failed, library not loaded yet");
                return false;
            }

            var setDetectionWhitelist = _nativeLibraryContext.GetDelegate<SetDetectionWhitelist>();
            return (setDetectionWhitelist != null) && setDetectionWhitelist((uint)imagePaths.Count, imagePaths.ToArray());
        }

        public bool SetTamperBlacklist(ISet<string> imagePaths)
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("SetTamperBlacklist call failed, library not loaded yet");
                return false;
            }

            var setTamperBlacklist = _nativeLibraryContext.GetDelegate<SetTamperBlacklist>();
            return (setTamperBlacklist != null) && setTamperBlacklist((uint)imagePaths.Count, imagePaths.ToArray());
        }

        public bool EnableSystemLevelEngine(GameBoosterEnableLevel enableLevel)
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("EnableSystemLevelEngine call failed, library not loaded yet");
                return false;
            }

            var enableSystemLevelEngine = _nativeLibraryContext.GetDelegate<EnableSystemLevelEngine>();
            // GameDetectionHandler calls this to switch between detection-only and fully on around
            // a game's run.
            return (enableSystemLevelEngine != null) && enableSystemLevelEngine(enableLevel);
        }

        public bool NotifyProcessCreation(uint pid, ulong creationTime, string imagePath, uint parentPid, ulong parentCreationTime)
        {
            // Checks the cached delegate rather than the context, so this works only between a
            // completed InitializeSystemLevelEngine and UninitializeSystemLevelEngine.
            if (_cachedNotifyProcessCreationDelegate == null)
            {
                _logger.Error("NotifyProcessCreation call failed, library not loaded yet");
                return false;
            }

            return _cachedNotifyProcessCreationDelegate(pid, creationTime, imagePath, parentPid, parentCreationTime);
        }

        public bool NotifyProcessExit(uint pid, ulong creationTime)
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("NotifyProcessExit call failed, library not loaded yet");
                return false;
            }

            var notifyProcessExit = _nativeLibraryContext.GetDelegate<NotifyProcessExit>();
            return (notifyProcessExit != null) && notifyProcessExit(pid, creationTime);
        }

        public ICollection<string> GetInternalList(GameBoosterInternalList listType)
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("GetInternalList call failed, library not loaded yet");
                return Array.Empty<string>();
            }

            var getListprocAddress = _nativeLibraryContext.GetDelegate<GetInternalList>();
            if (getListprocAddress == null)
            {
                return Array.Empty<string>();
            }

            var listBuffer = IntPtr.Zero;
            try
            {
                // Two-call pattern: the first call passes a zero buffer pointer so the native side
                // reports the required size in bytes, and the second fills a buffer of that size.
                uint bufferSize = 0;

                // Query entries size
                if (!getListprocAddress(listType, ref bufferSize, listBuffer) || bufferSize == 0)
                {
                    _logger.Error("GetInternalList call-1 to get size failed, size {Size}", bufferSize);
                    return Array.Empty<string>();
                }

                // The byte count is cast to int for the allocation; the second call may update
                // bufferSize through the ref, and the later length uses that value.
                listBuffer = Marshal.AllocHGlobal((int)bufferSize);
                if (!getListprocAddress(listType, ref bufferSize, listBuffer))
                {
                    _logger.Error("GetInternalList call-2 to get entries failed");
                    return Array.Empty<string>();
                }

                // Entries are UTF-16, two bytes per character, so the byte count is halved; for
                // example, 26 bytes become 13 characters.
                var length = Convert.ToInt32(bufferSize / 2);
                var entries = Marshal.PtrToStringUni(listBuffer, length);
                if (entries == null)
                {
                    _logger.Error("GetInternalList parse entries failed");
                    return Array.Empty<string>();
                }

                // Paths are separated by null characters. For example, a.exe, NUL, b.exe, NUL, NUL
                // splits into a.exe, b.exe and two empty pieces, and the empty and whitespace-only
                // pieces are dropped.
                return entries.Split('\0').Where(filePath => !string.IsNullOrWhiteSpace(filePath)).ToList();
            }
            catch (Exception ex)
            {
                // Any exception from allocation, the native calls or parsing yields an empty list
                // instead of propagating.
                _logger.Error(ex, "Failed to get internal list");
                return Array.Empty<string>();
            }
            finally
            {
                // Early returns after the allocation still pass through here, so the buffer is
                // released on every path that allocated it.
                if (listBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(listBuffer);
                }
            }
        }

        public bool UninitializeSystemLevelEngine()
        {
            if (_nativeLibraryContext == null)
            {
                _logger.Error("UninitializeSystemLevelEngine call failed, library not loaded yet");
                return false;
            }

            var uninitializeSystemLevelEngine = _nativeLibraryContext.GetDelegate<UninitializeSystemLevelEngine>();
            // With the export missing, the library stays loaded and both fields keep their values.
            if (uninitializeSystemLevelEngine == null)
            {
                return false;
            }

            // The native engine is shut down before the context is disposed. Both fields are then
            // cleared, so later calls report not loaded until InitializeSystemLevelEngine loads
            // the library again.
            uninitializeSystemLevelEngine();
            _nativeLibraryContext.Dispose();
            _nativeLibraryContext = null;
            _cachedNotifyProcessCreationDelegate = null;

            return true;
        }

        /// <summary>
        /// Always copies both restrict flags from the settings and always returns both of their
        /// bits, so this group is part of every configuration sent.
        /// </summary>
        private uint SetRestrictProcessConfiguration(GameBoosterSettings settings, ref GameBoosterSettingsStruct gameBoosterSettingsStruct)
        {
            var mask = 0;
            gameBoosterSettingsStruct.RestrictUserProcesses = settings.RestrictUserProcesses;
            mask |= (int)GameBoosterProcessConfigurations.RestrictUserProcesses;
            gameBoosterSettingsStruct.RestrictSystemProcesses = settings.RestrictSystemProcesses;
            mask |= (int)GameBoosterProcessConfigurations.RestrictSystemProcesses;

            return (uint)mask;
        }

        /// <summary>
        /// Returns SwitchPowerPlan plus PowerPlanStrings when power-plan optimization is on and
        /// both strings are present. It returns only SwitchPowerPlan when optimization is off, and
        /// 0 when it is on but either string is null.
        /// </summary>
        private uint SetPowerPlanConfiguration(GameBoosterSettings settings, ref GameBoosterSettingsStruct gameBoosterSettingsStruct)
        {
            var mask = (uint)0;
            if (settings.OptimizePowerPlan)
            {
                // Returning 0 here leaves the power-plan fields of the struct unset, so
                // SetConfiguration sends only the restrict group.
                if ((settings.PowerPlanName == null) || (settings.PowerPlanDescription == null))
                {
                    return 0;
                }
                
                gameBoosterSettingsStruct.PowerPlanName = settings.PowerPlanName;
                gameBoosterSettingsStruct.PowerPlanDescription = settings.PowerPlanDescription;
                gameBoosterSettingsStruct.GameBoosterSwitchPowerPlanValue = GameBoosterSwitchPowerPlan.Switch;
                mask |= (uint)GameBoosterProcessConfigurations.SwitchPowerPlan;
                mask |= (uint)GameBoosterProcessConfigurations.PowerPlanStrings;
            }
            else
            {
                // The strings are set to empty rather than left null, and the PowerPlanStrings bit
                // stays clear.
                gameBoosterSettingsStruct.GameBoosterSwitchPowerPlanValue = GameBoosterSwitchPowerPlan.NoSwitch;
                gameBoosterSettingsStruct.PowerPlanName = string.Empty;
                gameBoosterSettingsStruct.PowerPlanDescription = string.Empty;
                mask |= (uint)GameBoosterProcessConfigurations.SwitchPowerPlan;
            }

            return mask;
        }
    }
}
