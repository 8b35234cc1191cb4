/*
 * Keeps the auto-update on/off setting in the global settings store and reconciles it with the
 * AutoUpdate license feature. The value is a tri-state under the Software section, keyed by the
 * name AutoUpdateState, and reads as Disabled when absent. Every change goes through UpdateState,
 * which refuses to enable without the license and records license-driven disables apart from user
 * ones. It writes under a ReaderWriterLockSlim and raises StateChanged afterwards. License updates
 * and the first GetState call run RefreshState, which disables auto-update when the license is
 * lost and restores it when the license returns.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using System;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Common.Utils.Settings;
    using DryIocAttributes;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
    using Dalrotia.Spotlight.Service.Core.Interface.Settings;
    using Dalrotia.Spotlight.Service.Core.Telemetry;
    using Dalrotia.Spotlight.Common.Interface.Licensing;
    using System.Threading;
    using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;

    /// <summary>
    ///     Auto-update state controller.
    /// </summary>
    /// <seealso cref="Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IAutoUpdateStateController" />
    [ExportEx(typeof(IAutoUpdateStateController))]
    public sealed class AutoUpdateStateController : IAutoUpdateStateController
    {
        #region Fields

        /// <summary>
        /// Set after the first GetState so that path reconciles with the license only once; license
        /// updates still reconcile through the event.
        /// </summary>
        private bool _stateIsInitialized;
        private readonly IGlobalSettings _settings;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IEventTracker _eventTracker;
        /// <summary>
        /// Guards the read-compare-write in UpdateState; plain reads take a read lock unless the
        /// thread already holds the upgradeable lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _settingsLock = new ReaderWriterLockSlim();

        #endregion

        #region Events

        /// <inheritdoc />
        public event EventHandler<AutoUpdateState> StateChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoUpdateStateController"/> class.
        /// </summary>
        /// <param name="currentSettings">Current settings.</param>
        /// <param name="licenseFeatureProvider">Global provider of license features.</param>
        /// <param name="eventTracker">Event tracker.</param>
        public AutoUpdateStateController(
            IGlobalSettings currentSettings,
            ILicenseFeatureProvider licenseFeatureProvider,
            IEventTracker eventTracker)
        {
            _settings = currentSettings;
            _licenseFeatureProvider = licenseFeatureProvider;
            _eventTracker = eventTracker;

            // Removed again in Dispose.
            _licenseFeatureProvider.Updated += OnLicenseFeatureUpdated;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a state of auto-update functionality.
        /// </summary>
        public AutoUpdateState GetState()
        {
            if (!_stateIsInitialized)
            {
                RefreshState();
                _stateIsInitialized = true;
            }

            return new AutoUpdateState
            {
                IsEnabled = ReadAutoUpdateStateFromSettings() == AutoUpdateTriState.Enabled
            };
        }

        /// <summary>
        /// Sets a state of auto-update functionality.
        /// </summary>
        /// <param name="newState">State of auto-update functionality.</param>
        /// <param name="source">The source which initiated setting change.</param>
        public void SetState(AutoUpdateState newState, SettingChangeSource source)
        {
            // Telemetry is sent only when the stored value changed; a refused enable or a no-op
            // request returns here.
            if (!UpdateState(newState.IsEnabled, true))
            {
                return;
            }

            _eventTracker.SettingChanged(new SetSettingArgs<bool>
            {
                Name = "SWU Auto Update",
                Source = source.ToString(),
                Value = newState.IsEnabled,
                SettingsProviderKey = "SWU"
            }.ToTrackingProperties());
        }

        #region IDisposable Implementation

        /// <inheritdoc />
        public void Dispose()
        {
            _licenseFeatureProvider.Updated -= OnLicenseFeatureUpdated;

            _settingsLock?.Dispose();
        }

        #endregion

        private void OnLicenseFeatureUpdated(object sender, EventArgs e)
        {
            RefreshState();
        }

        private void RefreshState()
        {
            var storedNextState = ReadAutoUpdateStateFromSettings();
            var hasFeature = _licenseFeatureProvider.HasFeature(LicenseFeature.AutoUpdate);
            // Example: with Enabled stored and the license lost, UpdateState(false, false) stores
            // DisabledAsNotLicensed; when the license returns that value leads to
            // UpdateState(true, false) and Enabled again. DisabledAsUser and Disabled are left
            // alone, so a user's choice survives license changes.
            if (!hasFeature && storedNextState == AutoUpdateTriState.Enabled)
            {
                UpdateState(false, false);
            }
            else if (hasFeature && storedNextState == AutoUpdateTriState.DisabledAsNotLicensed)
            {
                UpdateState(true, false);
            }
        }

        private bool UpdateState(bool newValue, bool manualChange)
        {
            // Only enabling needs the license; disabling goes ahead regardless.
            if (newValue && !_licenseFeatureProvider.HasFeature(LicenseFeature.AutoUpdate))
            {
                return false;
            }

            // The upgradeable read lock lets this thread read and then upgrade to the write lock
            // in WriteAutoUpdateStateToSettings, and only one thread can hold it at a time, so two
            // updates cannot interleave between compare and write.
            _settingsLock.EnterUpgradeableReadLock();

            try
            {
                var currentState = ReadAutoUpdateStateFromSettings();

                // Compares on/off only, so disabling an already disabled state is a no-op and
                // keeps whichever kind of disabled is stored.
                if ((currentState == AutoUpdateTriState.Enabled) == newValue)
                {
                    // No need to change the state
                    return false;
                }

                AutoUpdateTriState nextState;
                if (newValue)
                {
                    nextState = AutoUpdateTriState.Enabled;
                }
                else if ((currentState == AutoUpdateTriState.Enabled) && !manualChange)
                {
                    nextState = AutoUpdateTriState.DisabledAsNotLicensed;
                }
                else
                {
                    nextState = AutoUpdateTriState.DisabledAsUser;
                }

                WriteAutoUpdateStateToSettings(nextState);
            }
            finally
            {
                _settingsLock.ExitUpgradeableReadLock();
            }

            // Raised after the lock is released, so a handler that calls SetState does not
            // re-enter the lock.
            StateChanged?.Invoke(
                this,
                new AutoUpdateState
                {
                    IsEnabled = newValue
                });

            return true;
        }

        private void WriteAutoUpdateStateToSettings(AutoUpdateTriState nextState)
        {
            _settingsLock.EnterWriteLock();
            try
            {
                _settings.Write(SettingsSections.Software, nameof(AutoUpdateState), nextState);
            }
            finally
            {
                _settingsLock.ExitWriteLock();
            }
        }

        private AutoUpdateTriState ReadAutoUpdateStateFromSettings()
        {
            // The lock uses the default no-recursion policy, so entering a read lock while holding
            // the upgradeable lock would throw; inside UpdateState the upgradeable lock already
            // protects this read.
            var needToReleaseReadLock = !_settingsLock.IsUpgradeableReadLockHeld;
            if (needToReleaseReadLock)
            {
                _settingsLock.EnterReadLock();
            }

            try
            {
                // A missing value reads as Disabled, which RefreshState never changes.
                return _settings.Read(SettingsSections.Software, nameof(AutoUpdateState), AutoUpdateTriState.Disabled);
            }
            finally
            {
                if (needToReleaseReadLock)
                {
                    _settingsLock.ExitReadLock();
                }
            }
        }
        #endregion
    }
}
