/*
 * Deletes browser cookie entries by handing each CookieInfo to the cookie manager registered for
 * its runtime type. The constructor indexes the injected managers by their
 * SupportedCookieInfoType. Initialize and Dispose are forwarded to every manager. Resolve looks up
 * the manager for the item and returns its DeleteCookie result.
 */
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
   [ExportEx(typeof(IBrowserCookiesResolver))]
   [TransientReuse()]
   public sealed class BrowserCookiesResolver: IBrowserCookiesResolver
   {
      private readonly ILogger _logger = LoggerFactory.GetLogger<BrowserCookiesResolver>(Common.Utils.Logging.Component.General);

      private readonly IEnumerable<ICookieManager> _cookieManagers;
      private readonly Dictionary<Type, ICookieManager> _cookieManagerMap;

      public BrowserCookiesResolver(IEnumerable<ICookieManager> cookieManagers)
      {
         _cookieManagers = cookieManagers;
         // build an index from the cookie info type to the corresponding cookie manager
         _cookieManagerMap = new Dictionary<Type, ICookieManager>();
         // Dictionary.Add throws on a duplicate key, so two managers reporting the same
         // SupportedCookieInfoType make construction fail.
         _cookieManagers.ForEach(m => _cookieManagerMap.Add(m.SupportedCookieInfoType, m));
      }

      public void Initialize(int sessionId)
      {
         _cookieManagers.ForEach(m => m.Initialize(sessionId));
      }

      public bool Resolve(CookieInfo item)
      {
         try
         {
            _logger.Verbose("Deleting cookie entry \"{Domain}\" from {FileName} ({BrowserName})", item.Domain, item.FileName, item.BrowserName);
            // The lookup uses the exact runtime type, so an item whose type has no registered
            // manager raises KeyNotFoundException, which the catch below turns into false.
            return this._cookieManagerMap[item.GetType()].DeleteCookie(item);
         }
         catch (Exception ex)
         {
            _logger.Error(ex, "Resolve item error");
         }

         // Reached only after an exception, so false means either the manager declined the
         // deletion or the lookup or deletion failed.
         return false;
      }

      public void Dispose()
      {
         _cookieManagers.ForEach(c => c.Dispose());
      }
   }
}
