/*
 * Returns the service Id declared by the ServiceIdAttribute on the member of Product's type whose
 * name matches product.ToString().
 */
using System;
using System.Linq;
using System.Reflection;

namespace Dalrotia.Spotlight.Common.Interface.Connect
{
    public static class ProductExtensions
    {
        public static string GetServiceId(this Product product)
        {
            // Each Single throws InvalidOperationException unless exactly one member has that name
            // and it carries exactly one ServiceIdAttribute.
            return product.GetType()
                          .GetMember(product.ToString())
                          .Cast<MemberInfo>()
                          .Single()
                          .GetCustomAttributes(typeof(ServiceIdAttribute))
                          .Cast<ServiceIdAttribute>()
                          .Single()
                          .ServiceId;
        }
    }
}
