using System;
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;

namespace Dalrotia.Spotlight.Service.Licensing
{
    /// <summary>
    /// Used for accessing license information.
    /// </summary>
    public interface ILicenseProvider
    {
        /// <summary>
        /// Raised when the licensing state changes.
        /// </summary>
        event EventHandler LicenseChanged;

        /// <summary>
        /// Returns the main license.
        /// </summary>
        LicenseInformation GetMainLicense();

        /// <summary>
        /// Also returns the main license.
        /// </summary>
        Task<LicenseInformation> GetMainLicenseAsync();

        /// <summary>
        /// Returns the license of a certain product.
        /// </summary>
        LicenseInformation GetLicense(Product product);

        /// <summary>
        /// Same as GetLicense.
        /// </summary>
        Task<LicenseInformation> GetLicenseAsync(Product product);

        /// <summary>
        /// Pushes the main license each time it changes, for reactive consumers.
        /// </summary>
        IObservable<LicenseInformation> MainLicenseFeed { get; }
    }
}
