/*
 * Orders license retrieval handlers by where their concrete type sits in a fixed list. The
 * action-properties handler comes first, trigger history second and license history third.
 */
using System;
using System.Collections.Generic;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    [ExportEx(typeof(IComparer<ILicenseRetrievalHandler>))]
    internal class HandlerPriorityComparer : IComparer<ILicenseRetrievalHandler>
    {
        public int Compare(ILicenseRetrievalHandler x, ILicenseRetrievalHandler y)
        {
            var handlerImplementationTypesOrdered = new List<Type>
            {
                typeof(NotificationActionPropertiesHandler),
                typeof(TriggerHistoryHandler),
                typeof(LicenseHistorySourceHandler),
                null
            };

            // IndexOf gives -1 for a type that is not listed, so such handlers sort before all
            // listed ones, and a null handler maps to the trailing null entry, index 3. For
            // example, NotificationActionPropertiesHandler (0) against LicenseHistorySourceHandler
            // (2) gives -2, so it sorts first.
            var xHandlerOrder = handlerImplementationTypesOrdered.IndexOf(x?.GetType());
            var yHandlerOrder = handlerImplementationTypesOrdered.IndexOf(y?.GetType());

            return xHandlerOrder - yHandlerOrder;
        }
    }
}
