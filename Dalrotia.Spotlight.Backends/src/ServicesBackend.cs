/*
 * Controls and inspects Windows services, mostly through System.ServiceProcess.ServiceController
 * and, where that class has no API, through Win32 service control manager calls wrapped by
 * ScManager. Start and stop come in two forms. The Ensure methods drive a service to a target
 * state and block up to a timeout, while StartService and StopService only send the request.
 * Start-mode and delayed-auto-start changes open a manager handle, then a service handle, and
 * close both once the native call returns. Every public method other than the ShadowSuffix
 * property catches its exceptions, logs them, and reports failure through a false, None or empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Backends
{
    [ExportEx(typeof(IServicesBackend))]
    // ReSharper disable once UnusedMember.Global
    public class ServicesBackend : IServicesBackend
    {
        /// <summary>
        /// Access masks passed to OpenSCManager and OpenService; their names give the rights
        /// requested: connect only, full manager rights, and query plus change of a service's
        /// configuration.
        /// </summary>
        private const uint ScManagerConnect = 0x0001;
        private const uint ScManagerAllRights = 0x003F;
        private const uint ServiceQueryAndChangeConfig = 0x0003;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ServicesBackend>();

        #region ScShadow
        /// <summary>
        /// Suffix tested against every service name in GetServices, so it must be set before that
        /// call; if it is null, EndsWith throws for each service, each one is logged and skipped,
        /// and the list comes back empty.
        /// </summary>
        public string ShadowSuffix { get; set; }
        #endregion

        /// <summary>
        /// Brings the service to Running and waits up to timeout for it, returning true once
        /// Running is seen. Paused is resumed, StartPending is only waited on, and the
        /// pause-pending and continue-pending states return false without acting. A timeout from
        /// WaitForStatus, an unknown service name or a refused start all throw, and the catch turns
        /// each into a logged false.
        /// </summary>
        public bool EnsureStarted(string serviceName, TimeSpan timeout)
        {
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    var status = sc.Status;
                    switch (status)
                    {
                        case ServiceControllerStatus.Running:
                            return true;
                        case ServiceControllerStatus.Stopped:
                            sc.Start();
                            break;
                        // A stop in progress must finish before Start is allowed, so this waits
                        // for Stopped and then reuses the Stopped branch; with the wait below, the
                        // total can reach twice the timeout.
                        case ServiceControllerStatus.StopPending:
                            sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                            goto case ServiceControllerStatus.Stopped;
                        case ServiceControllerStatus.Paused:
                            sc.Continue();
                            break;
                        case ServiceControllerStatus.StartPending:
                            break;
                        default:
                            return false;
                    }

                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't start service {ServiceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Stops the service and waits up to timeout for Stopped. Running, Paused and StartPending
        /// all get a Stop request, while StopPending is only waited on. Returns true only when
        /// Stopped is reached; a timeout or a service that refuses Stop ends in the logged false
        /// branch.
        /// </summary>
        public bool EnsureStopped(string serviceName, TimeSpan timeout)
        {
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    var status = sc.Status;
                    if (status == ServiceControllerStatus.Stopped)
                        return true;
                    if (status != ServiceControllerStatus.StopPending)
                        sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't stop service {ServiceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Sends a start request, or a continue request for Paused, without waiting, so true means
        /// the request was accepted, not that the service is Running. Any other state, including
        /// Running, returns false.
        /// </summary>
        public bool StartService(string serviceName)
        {
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.Paused)
                        return false;
                    if (sc.Status == ServiceControllerStatus.Paused)
                        sc.Continue();
                    else
                        sc.Start();
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't start service {ServiceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Sends a stop request without waiting. Only Running or Paused services are stopped, so an
        /// already stopped service yields false, unlike EnsureStopped.
        /// </summary>
        public bool StopService(string serviceName)
        {
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    if (sc.Status != ServiceControllerStatus.Running && sc.Status != ServiceControllerStatus.Paused)
                        return false;
                    sc.Stop();
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't stop service {ServiceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// On failure the out value is Stopped, so callers must check the return value to tell an
        /// unreadable or missing service from a stopped one.
        /// </summary>
        public bool GetServiceStatus(string serviceName, out ServiceControllerStatus serviceStatus)
        {
            try
            {
                using (var sc = new ServiceController(serviceName))
                {
                    serviceStatus = sc.Status;
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't get status of service {ServiceName}.",serviceName);
                serviceStatus = ServiceControllerStatus.Stopped;
                return false;
            }
        }

        /// <summary>
        /// Changes only the start type through ChangeServiceConfig. SERVICE_NO_CHANGE for service
        /// type and error control, and null for every string and pointer, leave those settings as
        /// they are. ServiceStartMode values are cast straight to the native start type; for
        /// example, Manual becomes 3.
        /// </summary>
        public bool SetServiceStartMode(string serviceName, ServiceStartMode startMode)
        {
            try
            {
                var managerHandle = ScManager.OpenSCManager(null, null, ScManagerConnect);
                if (managerHandle == IntPtr.Zero)
                    throw new Exception("Failed to obtain a handle to the service control manager database.");

                var serviceHandle = ScManager.OpenService(managerHandle, serviceName, ServiceQueryAndChangeConfig);
                if (serviceHandle == IntPtr.Zero)
                {
                    ScManager.CloseServiceHandle(managerHandle);
                    throw new Exception("Failed to obtain a handle to service \"" + serviceName + "\".");
                }

                var lastError = 0;
                const uint serviceNoChange = 0xffffffff;
                var isSuccess = ScManager.ChangeServiceConfig(
                    serviceHandle,
                    serviceNoChange,
                    (uint)startMode,
                    serviceNoChange,
                    null,
                    null,
                    IntPtr.Zero,
                    null,
                    null,
                    null,
                    null);
                // The Win32 error is read right after the failing call, before CloseServiceHandle
                // can replace it. lastError stays 0 on success and decides the result below.
                if (!isSuccess)
                    lastError = Marshal.GetLastWin32Error();

                ScManager.CloseServiceHandle(managerHandle);
                ScManager.CloseServiceHandle(serviceHandle);

                if (lastError == 0)
                    return true;

                _logger.Warning("Can't set start mode of service {ServiceName} via API, ChangeStartMode returned error {Error}", serviceName, lastError);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't set start mode of service {ServiceName}.", serviceName);
            }

            return false;
        }

        /// <summary>
        /// Reads the start type with QueryServiceConfig in the two-call form: first with no buffer
        /// to learn the size, then into an HGlobal buffer of that size. startMode stays Disabled on
        /// every failure path, so the return value must be checked.
        /// </summary>
        public bool GetServiceStartMode(string serviceName, out ServiceStartMode startMode)
        {
            startMode = ServiceStartMode.Disabled;
            try
            {
                var managerHandle = ScManager.OpenSCManager(null, null, ScManagerConnect);
                if (managerHandle == IntPtr.Zero)
                    throw new Exception("Failed to obtain a handle to the service control manager database.");

                var serviceHandle = ScManager.OpenService(managerHandle, serviceName, ServiceQueryAndChangeConfig);
                if (serviceHandle == IntPtr.Zero)
                {
                    ScManager.CloseServiceHandle(managerHandle);
                    throw new Exception("Failed to obtain a handle to service \"" + serviceName + "\".");
                }

                try
                {
                    // call QueryServiceInfo 1st with nulls to get required size
                    var isSuccess = ScManager.QueryServiceConfig(
                        serviceHandle,
                        IntPtr.Zero,
                        0,
                        out var queryBytesNeeded);

                    if (!isSuccess)
                    {
                        var lastError = Marshal.GetLastWin32Error();
                        // The sizing call is expected to fail with insufficient buffer; any other
                        // error aborts the query.
                        if (lastError != ScManager.ERROR_INSUFFICIENT_BUFFER)
                            throw new Exception("error = " + lastError);

                        // allocate required space
                        var ptrQueryBuffer = Marshal.AllocHGlobal(queryBytesNeeded);
                        try
                        {
                            // call QueryServiceInfo again with allocated buffer
                            isSuccess = ScManager.QueryServiceConfig(serviceHandle, ptrQueryBuffer, queryBytesNeeded, out queryBytesNeeded);
                            if (!isSuccess)
                                throw new Exception("error = " + lastError);

                            // marshall the native buffer to a managed object
                            var serviceConfig = new ScManager.ServiceConfig();
                            // Copies the native config into the managed ScManager.ServiceConfig
                            // instance; only dwStartType is used, and its numbers line up with
                            // ServiceStartMode.
                            Marshal.PtrToStructure(ptrQueryBuffer, serviceConfig);
                            startMode = (ServiceStartMode)serviceConfig.dwStartType;
                            return true;
                        }
                        finally
                        {
                            // Freed in finally, so the buffer is released both on the success
                            // return and on the throw above.
                            Marshal.FreeHGlobal(ptrQueryBuffer);
                        }
                    }
                }
                finally
                {
                    // Both handles are closed here on every path out of the query, including the
                    // return inside the inner block.
                    ScManager.CloseServiceHandle(managerHandle);
                    ScManager.CloseServiceHandle(serviceHandle);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't get start mode of service {ServiceName}.", serviceName);
            }

            return false;
        }

        /// <summary>
        /// Yields true or false when the service list could be read, and None when enumeration
        /// failed, which keeps a lookup failure apart from absence. The match uses ==, an ordinal
        /// case-sensitive comparison.
        /// </summary>
        public Functional.Maybe<bool> Exists(string serviceName)
        {
            try
            {
                return ServiceController.GetServices().Any(svc => (svc.ServiceName == serviceName));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to check existence of \"{ServiceName}\" service", serviceName);
                return Functional.Maybe<bool>.None;
            }
        }

        /// <summary>
        /// Lists services as ServiceInfo entries. A service whose name ends with ShadowSuffix is
        /// reported under the name and display name of the service it shadows, flagged
        /// IsShadowCopyProtected. If that service cannot be read, the entry falls back to its own
        /// name, unflagged. Errors for a single service are logged and that service is left out,
        /// and a failed enumeration yields an empty list.
        /// </summary>
        public List<ServiceInfo> GetServices()
        {
            ServiceInfo GetServiceInfo(ServiceController service)
            {
                if (!service.ServiceName.EndsWith(ShadowSuffix))
                    return new ServiceInfo
                    {
                        Name = service.ServiceName,
                        DisplayName = service.DisplayName,
                        IsShadowCopyProtected = false
                    };

                // Cuts at the first case-insensitive occurrence of the suffix. With suffix _s, a
                // service named Db_s gives index 2 and base name Db, while A_sB_s is cut to A.
                var shadowSuffixAt = service.ServiceName.IndexOf(ShadowSuffix, StringComparison.InvariantCultureIgnoreCase);
                var serviceName = service.ServiceName.Substring(0, shadowSuffixAt);
                try
                {
                    // The base service is also enumerated on its own, so when it exists its name
                    // appears twice in the result, once unflagged and once flagged.
                    using (var shadowedService = new ServiceController(serviceName))
                    {
                        return new ServiceInfo
                        {
                            Name = shadowedService.ServiceName,
                            DisplayName = shadowedService.DisplayName,
                            IsShadowCopyProtected = true
                        };
                    }
                }
                catch (Exception ex)
                {
                    _logger.Warning("Resolve by shadow suffix failed: {Message}", ex.Message);
                }

                return new ServiceInfo
                {
                    Name = service.ServiceName,
                    DisplayName = service.DisplayName,
                    IsShadowCopyProtected = false
                };
            }

            try
            {
                var services = ServiceController.GetServices();
                
                var serviceInfos = new List<ServiceInfo>();
                // Each mapping has its own catch, so a failure for one service does not drop the
                // rest of the list.
                foreach (var service in services)
                {
                    try
                    {
                        serviceInfos.Add(GetServiceInfo(service));
                    }
                    catch (Exception ex)
                    {
                        _logger.Warning("{Message}", ex.Message);
                    }
                }

                return serviceInfos;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't get service list.");
                return new List<ServiceInfo>();
            }
        }

        #region Delayed Auto Start
        /// <summary>
        /// Sets or clears the delayed auto-start flag through ChangeServiceConfig2. It opens the
        /// manager with full rights and the service with change-config access. Returns true only
        /// when the native call succeeds. A refused change is logged as a warning with its Win32
        /// error, and handle or setup failures are logged as errors.
        /// </summary>
        public bool DelayService(string serviceName, bool delayed)
        {
            try
            {
                var managerHandle = ScManager.OpenSCManager(null, null, ScManagerAllRights);
                if (managerHandle == IntPtr.Zero)
                    throw new Exception("Failed to obtain a handle to the service control manager database");

                var serviceHandle = ScManager.OpenService(managerHandle, serviceName, ScManager.ServiceAccesses.SERVICE_CHANGE_CONFIG);
                if (serviceHandle == IntPtr.Zero)
                {
                    ScManager.CloseServiceHandle(managerHandle);
                    throw new Exception("Failed to obtain a handle to service \"" + serviceName + "\".");
                }

                // Starts at -1 and is overwritten right after the native call, so the warning
                // below always logs the real result code.
                var lastError = -1;
                try
                {
                    var delayedInfo = new ServiceDelayedAutoStartInfo
                    {
                        DelayedAutostart = delayed ? 1 : 0
                    };

                    // ChangeServiceConfig2 takes a pointer, so the flag struct is copied into
                    // unmanaged memory and freed right after the call.
                    var ptrDelayedInfo = Marshal.AllocHGlobal(Marshal.SizeOf(delayedInfo));
                    Marshal.StructureToPtr(delayedInfo, ptrDelayedInfo, false);
                    var isSuccess = ScManager.ChangeServiceConfig2(serviceHandle, ScManager.ServiceConfig2.SERVICE_CONFIG_DELAYED_AUTO_START_INFO, ptrDelayedInfo);
                    // The error is read before the CloseServiceHandle calls in finally, which
                    // could replace it.
                    lastError = isSuccess ? 0 : Marshal.GetLastWin32Error();
                    Marshal.FreeHGlobal(ptrDelayedInfo);
                    if (isSuccess)
                        return true;
                }
                finally
                {
                    ScManager.CloseServiceHandle(managerHandle);
                    ScManager.CloseServiceHandle(serviceHandle);
                }

                _logger.Warning("Can't change DelayedAutoStart of service {ServiceName} via API, ChangeServiceConfig2 returned error {Error}", serviceName, lastError);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Can't change DelayedAutoStart for service {ServiceName} via API.", serviceName);
            }

            return false;
        }

        // MSDN - SERVICE_DELAYED_AUTO_START_INFO structure (winsvc.h)
        // The service control manager uses this structure to hold information regarding the delayed auto-start 
        // configuration of a service. This structure is used by the ChangeServiceConfig2 and QueryServiceConfig2 functions.
        [StructLayout(LayoutKind.Sequential)]
        private struct ServiceDelayedAutoStartInfo
        {
            // Value of the delayed auto-start flag.This member can be TRUE or FALSE.
            // If this value is TRUE, the service is started after other auto-start 
            // services are started plus a short delay.Otherwise, the service is started during system startup.
            public int DelayedAutostart;
        }
        #endregion
    }
}
