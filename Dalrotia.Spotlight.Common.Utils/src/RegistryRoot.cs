using System;
using System.Linq;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// A registry root key by its full name (HKEY_LOCAL_MACHINE), its short alias (HKLM) and its
    /// hive.
    /// </summary>
    public sealed class RegistryRoot
    {
        public static readonly RegistryRoot ClassesRoot = new RegistryRoot("HKEY_CLASSES_ROOT", "HKCR", RegistryHive.ClassesRoot);
        public static readonly RegistryRoot CurrentUser = new RegistryRoot("HKEY_CURRENT_USER", "HKCU", RegistryHive.CurrentUser);
        public static readonly RegistryRoot LocalMachine = new RegistryRoot("HKEY_LOCAL_MACHINE", "HKLM", RegistryHive.LocalMachine);
        public static readonly RegistryRoot Users = new RegistryRoot("HKEY_USERS", "HKU", RegistryHive.Users);
        public static readonly RegistryRoot CurrentConfig = new RegistryRoot("HKEY_CURRENT_CONFIG", "HKCC", RegistryHive.CurrentConfig);

        private static readonly RegistryRoot[] All = { ClassesRoot, CurrentUser, LocalMachine, Users, CurrentConfig };

        private RegistryRoot(string name, string alias, RegistryHive hive)
        {
            Name = name;
            Alias = alias;
            Hive = hive;
        }

        public string Name { get; }

        public string Alias { get; }

        public RegistryHive Hive { get; }

        /// <summary>
        /// The predefined key handle of this root (HKEY_USERS is 0x80000003), as the registry API
        /// functions take it.
        /// </summary>
        public uint GetHandle() => unchecked((uint)(int)Hive);

        /// <summary>
        /// By full name, ignoring case; an unknown name throws.
        /// </summary>
        public static RegistryRoot GetRoot(string name)
            => All.FirstOrDefault(root => string.Equals(root.Name, name, StringComparison.OrdinalIgnoreCase))
               ?? throw new ArgumentException($"Unknown registry root {name}", nameof(name));

        public static RegistryRoot GetRoot(int hive)
            => All.FirstOrDefault(root => (int)root.Hive == hive)
               ?? throw new ArgumentException($"Unknown registry hive {hive}", nameof(hive));

        /// <summary>
        /// By short alias, ignoring case; an unknown alias throws.
        /// </summary>
        public static RegistryRoot GetByAlias(string alias)
            => All.FirstOrDefault(root => string.Equals(root.Alias, alias, StringComparison.OrdinalIgnoreCase))
               ?? throw new ArgumentException($"Unknown registry root alias {alias}", nameof(alias));
    }
}
