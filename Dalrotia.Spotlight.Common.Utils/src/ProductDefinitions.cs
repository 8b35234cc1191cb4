using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The product's names, paths, registry keys and program files. Brand values come from the
    /// product label (the IProduct of ProductLabel.dll in the program's folder); program file names
    /// are the label's ExecutablePrefix plus the program's name, as the programs are built.
    /// </summary>
    public static class ProductDefinitions
    {
        public const string ProductLabelFileName = "ProductLabel.dll";

        private static readonly Lazy<IProduct> LazyProduct = new Lazy<IProduct>(LoadProduct);

        internal static IProduct Product => LazyProduct.Value;

        public static string CompanyName => Product.CompanyName;

        public static string ProductName => Product.ProductName;

        public static IEnumerable<string> CustomAssemblies => Product.CustomAssemblies;

        public static Uri UpdateBridgeUrl => Product.UpdateBridgeUrl;

        public static string MixpanelTokenProd => Product.MixpanelTokenProd;

        public static string MixpanelTokenDev => Product.MixpanelTokenDev;

        public static string HostConnectionPipeName => Product.ServiceConnectionPipeName;

        /// <summary>
        /// The file version of the product's assemblies (they all carry the same one).
        /// </summary>
        public static string Version => FileVersionInfo.GetVersionInfo(typeof(ProductDefinitions).Assembly.Location).FileVersion;

        public static DateTime BuildDate => File.GetLastWriteTime(typeof(ProductDefinitions).Assembly.Location);

        // Registry

        public static string RegKey => $@"HKEY_LOCAL_MACHINE\Software\{CompanyName}\{ProductName}";

        public static string UserRegKey => $@"HKEY_CURRENT_USER\Software\{CompanyName}\{ProductName}";

        public static string UserRegKeyForUser(string sid) => $@"HKEY_USERS\{sid}\Software\{CompanyName}\{ProductName}";

        public static string CommonRegKey => Product.CommonRegistryKey;

        // Services and single-instance names

        public static string ServiceName => ServiceNamePrefix + "Service";

        public static string ServiceDisplayName => $"{CompanyName} {ProductName} Service";

        public static string UpdaterServiceName => ServiceNamePrefix + "Updater";

        public static string UpdaterServiceDisplayName => $"{CompanyName} {ProductName} Updater";

        public static string InstallerMutexName => Product.ExecutablePrefix + "Installer";

        public static string UpdaterMutexName => Product.ExecutablePrefix + "Updater";

        public static string FallbackUpdaterSingleInstanceName => Product.ExecutablePrefix + "FallbackUpdater";

        // Program files

        public static string ServiceFileName => Product.ExecutablePrefix + "Service.exe";

        public static string ServiceWorkerFileName => Product.ExecutablePrefix + "Service.Worker.exe";

        public static string MainUiFileName => Product.ExecutablePrefix + "UI.Application.exe";

        public static string MessagingUiFileName => Product.ExecutablePrefix + "UI.Application.Messaging.exe";

        public static string SystrayFileName => Product.ExecutablePrefix + "UI.Systray.exe";

        public static string AdministrativeRightsProvider => Product.ExecutablePrefix + "UI.AdministrativeRightsProvider.exe";

        public static string UpdaterFileName => Product.ExecutablePrefix + "Common.Updater.exe";

        public static string UpdaterTrackerFileName => Product.ExecutablePrefix + "Common.UpdateTracker.exe";

        public static string FallbackUpdaterFileName => Product.ExecutablePrefix + "Common.Updater.Fallback.exe";

        /// <summary>
        /// The installation folder: the program's own folder, where this assembly and the other
        /// programs are.
        /// </summary>
        public static string ProductFolder => AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        public static string ServicePath => Path.Combine(ProductFolder, ServiceFileName);

        public static string ServiceWorkerPath => Path.Combine(ProductFolder, ServiceWorkerFileName);

        public static string MainUiPath => Path.Combine(ProductFolder, MainUiFileName);

        public static string SystrayPath => Path.Combine(ProductFolder, SystrayFileName);

        // Data folders

        public static string ProgramDataPath => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public static string AppPath => Path.Combine(ProgramDataPath, CompanyName, ProductName);

        public static string LogFilePath => Path.Combine(AppPath, "Logs");

        public static string TempFilePath => Path.Combine(AppPath, "Temp");

        public static string TelemetryPath => Path.Combine(AppPath, "Telemetry");

        public static string UpdateDownloadLocation => Path.Combine(AppPath, "Updates");

        public static string UpdateDownloadLocationThirdParty => Path.Combine(AppPath, "ThirdPartyUpdates");

        /// <summary>
        /// Kept inside the download folder, whose cleanup leaves it alone.
        /// </summary>
        public static string FallbackUpdaterFolder => Path.Combine(UpdateDownloadLocation, "FallbackUpdater");

        public static string TradeComplianceFlagFile => Path.Combine(AppPath, "TradeCompliance.flag");

        /// <summary>
        /// The executable prefix without its dots, e.g. "DalrotiaSpotlight".
        /// </summary>
        private static string ServiceNamePrefix => Product.ExecutablePrefix.Replace(".", string.Empty);

        private static IProduct LoadProduct()
        {
            var assembly = Assembly.LoadFrom(Path.Combine(ProductFolder, ProductLabelFileName));
            var productType = assembly.GetExportedTypes()
                                      .First(type => typeof(IProduct).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract);
            return (IProduct)Activator.CreateInstance(productType);
        }
    }
}
