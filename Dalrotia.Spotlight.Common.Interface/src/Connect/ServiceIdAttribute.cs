/*
 * Field attribute attaching a service Id string, read back by ProductExtensions.GetServiceId.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Connect
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ServiceIdAttribute : Attribute
    {
        public ServiceIdAttribute(string serviceId)
        {
            ServiceId = serviceId;
        }

        public string ServiceId { get; }
    }
}
