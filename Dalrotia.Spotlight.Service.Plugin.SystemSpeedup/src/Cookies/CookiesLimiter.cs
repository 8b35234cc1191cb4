/*
 * Imposes no limits on cookie cleanup: Init and Update ignore the mode, ExceedsLimit is always
 * false, every scanned status is shown, and any entry not already Succeeded may be resolved.
 */
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies
{
   [ExportEx(typeof(ICookiesLimiter))]
   public class CookiesLimiter: ICookiesLimiter
   {
      public void Init(ResolverMode mode)
      {
      }

      public void Update(ResolverMode mode)
      {
      }

      public bool ExceedsLimit()
      {
         return false;
      }

      public bool ShowScanned(ResolveStatus status)
      {
         return true;
      }

      public bool CanResolve(ResolveStatus status)
      {
         // Keeps successfully deleted entries from being resolved again; every other status stays
         // resolvable.
         return status != ResolveStatus.Succeeded;
      }
   }
}
