using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer
{
    public static class BootOptimizerDefinitions
    {
        /// <summary>
        /// The application name.
        /// </summary>
        public const string AppName = "Dalrotia System Speedup";

        /// <summary>
        /// The product name.
        /// </summary>
        public const string ProductName = "SystemSpeedup";

        /// <summary>
        /// The legacy product name.
        /// </summary>
        public const string LegacyProductName = "Speedup";

        /// <summary>
        /// The filename for Delay Load for ALL
        /// </summary>
        public const string FileDelayLoadForAll = "Delay Load for ALL";

        /// <summary>
        /// The filename for Disabled Load for ALL
        /// </summary>
        public const string FileDisabledLoadForAll = "Disabled Load for ALL";

        /// <summary>
        /// The filename for Delay Load for Current
        /// </summary>
        public const string FileDelayLoadForCurrent = "Delay Load for Current";

        /// <summary>
        /// The filename for Disabled Load for Current
        /// </summary>
        public const string FileDisabledLoadForCurrent = "Disabled Load for Current";

        /// <summary>
        /// The run registry key.
        /// </summary>
        public const string RegistryCurrentVersionRun =
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The registry root key of services.
        /// </summary>
        public const string RegistryKeyServices = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services";

        /// <summary>
        /// The registry name part for disabled
        /// </summary>
        public static readonly string RegistryOptimizerDisabled = "Speedup Disabled";

        /// <summary>
        /// The registry name part for delayed
        /// </summary>
        public static readonly string RegistryOptimizerDelayed = "Speedup DelayLoad";

        /// <summary>
        /// The registry backup key of services.
        /// </summary>
        public static readonly string RegistryKeyServicesBackup =
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Dalrotia\Speedup\BootRestore\Services";

        /// <summary>
        /// Settings key under the product key, with the BootOptimizer section name appended as a
        /// sub-path.
        /// </summary>
        public static readonly string RegKey =
            System.IO.Path.Combine(ProductDefinitions.RegKey, SettingsSections.BootOptimizer.ToString());

        /// <summary>
        /// Returns the path with the environment variable still unexpanded; the caller has to
        /// expand it.
        /// </summary>
        public static string GetAppData(bool currentUser)
        {
            return
                System.IO.Path.Combine(
                    currentUser ? "%LocalAppData%" : "%ProgramData%",
                    ProductDefinitions.CompanyName,
                    ProductDefinitions.ProductName);
        }
    }
}
