/*
 * Reads the UI language name from the 64-bit registry view, either for the current user or for the
 * whole machine, with en-US as the fixed fallback; each read of Instance creates a new object.
 */
using Microsoft.Win32;

namespace Antivirus.ContextMenu.Culture
{
    internal class Culture : ICulture
    {
        public static ICulture Instance => new Culture();

        public string UserCulture => GetUiSettingFor(RegistryHive.CurrentUser, DefaultCulture);

        public string SystemCulture => GetUiSettingFor(RegistryHive.LocalMachine, DefaultCulture);

        public string DefaultCulture => "en-US";
        
        private string GetUiSettingFor(RegistryHive hive, string defaultValue)
        {
            using (var localKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            using (var regKey = localKey.OpenSubKey(@"SOFTWARE\Dalrotia\Security\UserInterface", false))
            {
                // Returns null when the key is missing or the value is not a string, and
                // defaultValue when only the value is absent.
                return regKey?.GetValue("UiLanguage", defaultValue) as string;
            }
        }
    }
}
