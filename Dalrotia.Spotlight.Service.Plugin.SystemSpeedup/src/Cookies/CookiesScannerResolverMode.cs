/*
 * Supplies the resolver mode used for cookie scanning. Settings, license services and the
 * PrivacyPal logging component are passed to the ResolverModeSelector base. Mode is overridden to
 * report Full whatever those services hold.
 */
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies
{
   [ExportEx(typeof(ICookiesScannerResolverMode))]
   public class CookiesScannerResolverMode: ResolverModeSelector, ICookiesScannerResolverMode
   {
      public CookiesScannerResolverMode(IGlobalSettings settings, ILicenseProvider licenseService, ILicenseFeatureProvider licenseFeatureProvider) :
         base(settings, true, licenseService, Common.Utils.Logging.Component.PrivacyPal, licenseFeatureProvider)
      { }


      public override ResolverMode Mode
      {
         get
         {
            // Logged on every read of Mode, so each caller that asks for the mode adds an entry.
            Logger.Information("PrivacyPal, assuming Paid license");
            return ResolverMode.Full;
         }
      }
   }
}
