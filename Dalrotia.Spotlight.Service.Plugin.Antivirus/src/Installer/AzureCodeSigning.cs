using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    /// <summary>
    /// Azure code signing certificates chain up to Microsoft's identity verification root; a
    /// machine whose trusted root store lacks it cannot verify such a signature.
    /// </summary>
    [ExportEx(typeof(IAzureCodeSigning))]
    internal sealed class AzureCodeSigning : IAzureCodeSigning
    {
        private const string RootCertificateName = "Microsoft Identity Verification Root Certificate Authority 2020";

        private readonly ILogger _logger = LoggerFactory.GetLogger<AzureCodeSigning>(Component.Antivirus);

        public bool IsSupported(TimeSpan notificationTime)
        {
            var check = Task.Run(() => HasRootCertificate());
            if (!check.Wait(notificationTime))
            {
                _logger.Warning("Azure code signing check did not finish within {Time}", notificationTime);
                return false;
            }

            _logger.Information("Azure code signing supported: {Supported}", check.Result);
            return check.Result;
        }

        private static bool HasRootCertificate()
        {
            var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                return store.Certificates.Find(X509FindType.FindBySubjectName, RootCertificateName, false).Count > 0;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
