/*
 * Controls Windows services by name: starting, stopping, querying status and start mode, delaying
 * start, and listing services.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    public interface IServicesBackend
    {
        string ShadowSuffix { get; set; }

        /// <summary>
        /// EnsureStarted and EnsureStopped take a TimeSpan timeout, while StartService and
        /// StopService take none.
        /// </summary>
        bool EnsureStarted(string serviceName, TimeSpan timeout);

        bool EnsureStopped(string serviceName, TimeSpan timeout);

        bool StartService(string serviceName);

        bool StopService(string serviceName);

        bool GetServiceStatus(string serviceName, out ServiceControllerStatus serviceStatus);

        bool SetServiceStartMode(string serviceName, ServiceStartMode startMode);
        
        // Gets service start mode.
        bool GetServiceStartMode(string serviceName, out ServiceStartMode startMode);

        bool DelayService(string serviceName, bool delayed);

        /// <summary>
        /// Maybe&lt;bool&gt; allows a result with no value as well as true or false.
        /// </summary>
        Maybe<bool> Exists(string serviceName);
        
        List<ServiceInfo> GetServices();
    }
}
