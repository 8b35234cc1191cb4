/*
 * Builds license-to-service mappings for the current profile. It loads all licensed apps and keeps
 * one entry per License.AppId and App.Id combination. It then passes that list to the antivirus
 * license patcher and asks the app services provider for each app's service IDs, with all lookups
 * running concurrently. Mappings with no service IDs are dropped. The static
 * AntivirusStatusesLocation is also the resource that LicenseRefresher subscribes to.
 */
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Licenses;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing
{
   [ExportEx(typeof(ILicenseBackend))]
   internal class LicenseBackend : ILicenseBackend
   {
      public static ResourceLocation LauncherLicensesLocation { get; } = new ResourceLocation("launcher", "/licenses");

      public static ResourceLocation AntivirusStatusesLocation { get; } = new ResourceLocation("launcher.proxy.antivirus", "/app-statuses");


      private readonly ILicensedAppProvider _licensedAppProvider;
      private readonly ILicenseInformationFactory _licenseInformationFactory;
      private readonly IAppServicesProvider _appServicesProvider;
      private readonly IAvLicensePatcher _avLicensePatcher;
      private readonly IProfileProvider _profileProvider;


      public LicenseBackend(ILicensedAppProvider licensedAppProvider, ILicenseInformationFactory licenseInformationFactory,
          IAppServicesProvider appServicesProvider, IAvLicensePatcher avLicensePatcher, IProfileProvider profileProvider)
      {
         _licensedAppProvider = licensedAppProvider;
         _licenseInformationFactory = licenseInformationFactory;
         _appServicesProvider = appServicesProvider;
         _avLicensePatcher = avLicensePatcher;
         _profileProvider = profileProvider;
      }


      public async Task<LicenseMapping[]> GetLicenseMappingsAsync()
      {
         // ValueOrDefault lets mapping go ahead without a mail address; each mapping then receives
         // the default value.
         var mailAddress = _profileProvider.GetMailAddress().ValueOrDefault();
         var licenses = await GetAllLicensesAsync();

         // Patching is awaited before mapping, so the mappings are built from the list after
         // PatchAsync has processed it.
         await _avLicensePatcher.PatchAsync(licenses);

         var mappings = await Task.WhenAll(licenses.Select(license => CreateMapping(mailAddress, license)));
         // For example, three licenses where one app has no services produce two mappings.
         return mappings.Where(mapping => mapping.ServiceIds.Any()).ToArray();
      }


      private async Task<System.Collections.Generic.List<LicenseInformation>> GetAllLicensesAsync()
      {
         var licensedApps = await _licensedAppProvider.GetAllAsync();

         // Entries missing an app ID or a license ID are skipped; when several share the same
         // License.AppId + App.Id key, only the last one in provider order is kept.
         return licensedApps.Where(a => a.App?.Id != null && a.License?.LicenseId != null)
                            .GroupBy(licensedApp => licensedApp.License.AppId + licensedApp.App.Id)
                            .Select(group => group.Last())
                            .Select(licensedApp => _licenseInformationFactory.Create(licensedApp.App, licensedApp.License))
                            .ToList();
      }


      private async Task<LicenseMapping> CreateMapping(string mailAddress, LicenseInformation license)
      {
         var serviceIds = await _appServicesProvider.GetServiceIdsAsync(license.App.Id);
         return new LicenseMapping(mailAddress, license, serviceIds);
      }
   }
}
