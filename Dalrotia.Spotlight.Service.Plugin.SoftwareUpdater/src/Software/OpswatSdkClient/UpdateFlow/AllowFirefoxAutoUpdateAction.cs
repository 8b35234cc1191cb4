/*
 * Before an installer for the product with signature 3039 runs, deletes the DisableAppUpdate
 * policy value under the Firefox policies key, then records in global settings that the reset was
 * done so later calls return early.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow
{
    /// <summary>
    /// This will cleanup the DisableAppUpdate value from the registry to make sure
    /// if Firefox was previously outdated, it will be updated right away.
    /// </summary>
    [ExportEx(typeof(IPreUpdateAction))]
    internal sealed class AllowFirefoxAutoUpdateAction : IPreUpdateAction
    {
        private const int FirefoxSignature = 3039;
        private const string FirefoxAutoUpdateResetPerformedKey = "FirefoxAutoUpdateResetPerformed";
        private const string FirefoxPoliciesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Mozilla\Firefox";
        private const string DisableAppUpdateValueName = "DisableAppUpdate";
        private readonly IGlobalSettings _settings;
        private readonly IRegistry _registry;
        private readonly IEnvironment _environment;

        public AllowFirefoxAutoUpdateAction(
            IGlobalSettings settings,
            IRegistry registry,
            IEnvironment environment)
        {
            _settings = settings;
            _registry = registry;
            _environment = environment;
        }

        public void Execute(int signature)
        {
            // Any other signature, or a stored true flag, makes this a no-op. The flag reads as
            // false when it is absent.
            if (signature != FirefoxSignature
                || _settings.Read(SettingsSections.FirefoxAutoUpdateScope, FirefoxAutoUpdateResetPerformedKey, false))
            {
                return;
            }

            _registry.DeleteValue(
                FirefoxPoliciesKey,
                DisableAppUpdateValueName,
                _environment.Is64BitOperatingSystem);

            // The flag is written only after the delete call returns, so if that call throws, the
            // next update tries the reset again.
            _settings.Write(SettingsSections.FirefoxAutoUpdateScope, FirefoxAutoUpdateResetPerformedKey, true);
        }
    }
}
