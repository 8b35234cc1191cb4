/*
 * Decides whether the Endpoint Protection SDK is installed by scanning the machine's Uninstall
 * registry entries for a display name that begins with that text.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Antivirus.ContextMenu.Epp
{
    internal class Epp : IEpp
    {
        public static IEpp Instance => new Epp();

        /// <summary>
        /// Uses the 64-bit view on 64-bit Windows so native uninstall entries are read; the pattern
        /// is anchored only at the start, so any name with that prefix matches.
        /// </summary>
        public bool IsEppInstalled => IsApplicationRegistered(
            new Regex("^Endpoint Protection SDK"),
            hive: RegistryHive.LocalMachine,
            registryView: Environment.Is64BitOperatingSystem
                ? RegistryView.Registry64
                : RegistryView.Registry32
            );

        public static bool IsApplicationRegistered(Regex expectedDisplayName, RegistryHive hive = RegistryHive.LocalMachine, RegistryView registryView = RegistryView.Registry32)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, registryView))
            using (RegistryKey uninstall = baseKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                // False when the Uninstall key is missing; Any stops at the first matching subkey.
                return uninstall != null && uninstall.GetSubKeyNames().Any(subKeyName => IsMatch(expectedDisplayName, uninstall, subKeyName));
            }
        }

        private static bool IsMatch(Regex expectedDisplayName, RegistryKey key, string subKeyName)
        {
            using (RegistryKey applicationKey = key.OpenSubKey(subKeyName))
            {
                // A subkey that can't be opened or has no string DisplayName counts as no match.
                string displayName = applicationKey?.GetValue("DisplayName") as string;

                return displayName != null && expectedDisplayName.IsMatch(displayName);
            }
        }
    }
}
