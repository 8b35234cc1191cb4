using System;
using System.IO;
using Dalrotia.Spotlight.Common.Interface;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// What an error report carries about this installation: the report id kept in the product's
    /// common registry key, the product version and the address reports go to.
    /// </summary>
    internal class SentryDataHelper
    {
        public const string SentryIdValueName = "sentryId";
        private const string TrackingProjectValueName = "trackingProject";

        private readonly IFileVersionInfoFactory _fileVersionInfoFactory;

        public SentryDataHelper(IFileVersionInfoFactory fileVersionInfoFactory)
        {
            _fileVersionInfoFactory = fileVersionInfoFactory;
        }

        public string SentryId => Registry.GetValue(ProductDefinitions.CommonRegKey, SentryIdValueName, null) as string;

        /// <summary>
        /// The development address when the installation tracks to the DEV project, as telemetry
        /// does.
        /// </summary>
        public string Dsn => Registry.GetValue(ProductDefinitions.CommonRegKey, TrackingProjectValueName, null) as string == "DEV"
            ? ProductDefinitions.Product.SentryDsnDev
            : ProductDefinitions.Product.SentryDsnProd;

        public string Release => _fileVersionInfoFactory.GetFileVersionInfo(typeof(SentryDataHelper).Assembly.Location).FileVersion;

        /// <summary>
        /// Runs before any logger exists, so a failure here cannot be logged and is dropped.
        /// </summary>
        public static void TryCreateSentryIdAndWriteToRegistry()
        {
            try
            {
                if (!(Registry.GetValue(ProductDefinitions.CommonRegKey, SentryIdValueName, null) is string))
                {
                    Registry.SetValue(ProductDefinitions.CommonRegKey, SentryIdValueName, Guid.NewGuid().ToString("D"));
                }
            }
            catch (Exception)
            {
                // Logger is not initialized at this point and cannot trace it
            }
        }
    }
}
