/*
 * Reports on and starts the endpoint protection Windows service, which may be registered under
 * either of two names. GetStatus reads both names through ServiceController and folds them into
 * one status. TryStartService goes through the services backend, trying the primary name first and
 * the secondary only if the first does not start. Neither method throws: errors are logged and
 * turned into Unknown or false.
 */
using System;
using System.ServiceProcess;
using System.Linq;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Monitoring;

[ExportEx(typeof(IEppService))]
internal class EppService : IEppService
{
    private readonly IServicesBackend _servicesBackend;
    private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<EppService>(Component.Service);
    
    private const string PrimaryServiceName = "EndpointProtectionService";
    private const string SecondaryServiceName = "EndpointProtectionService2";

    public EppService(IServicesBackend servicesBackend)
    {
        _servicesBackend = servicesBackend;
    }

    public ServiceStatus GetStatus()
    {
        try
        {
            var services = ServiceController.GetServices();
            var primaryService = services.FirstOrDefault(s => s.ServiceName == PrimaryServiceName);
            var secondaryService = services.FirstOrDefault(s => s.ServiceName == SecondaryServiceName);

            // NotInstalled is returned only when neither name is registered; if one exists, it
            // does not matter that the other is absent.
            if (primaryService == null && secondaryService == null)
            {
                return ServiceStatus.NotInstalled;
            }

            // One running instance under either name is enough; the null-conditional makes a
            // missing service simply fail to match Running.
            if (primaryService?.Status == ServiceControllerStatus.Running || 
                secondaryService?.Status == ServiceControllerStatus.Running)
            {
                return ServiceStatus.Running;
            }

            return ServiceStatus.NotRunning;
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error when getting EPP Service status");
            return ServiceStatus.Unknown;
        }
    }

    public bool TryStartService(TimeSpan timeout)
    {
        // Try each service in turn until one succeeds
        if (TryStartSingleService(PrimaryServiceName, timeout))
        {
            return true;
        }
        
        if (TryStartSingleService(SecondaryServiceName, timeout))
        {
            return true;
        }
        
        _logger.Warning("Failed to start any EPP service");
        return false;
    }
    
    private bool TryStartSingleService(string serviceName, TimeSpan timeout)
    {
        try
        {
            var serviceExists = _servicesBackend.Exists(serviceName);
            
            // An unknown answer from the backend is treated as not existing, so the start is
            // skipped and returning false lets the caller move on to the next name.
            if (!serviceExists.Match(exists => exists, () => false))
            {
                return false;
            }
            
            _logger.Information("Attempting to start EPP service: {ServiceName}", serviceName);
            // Each name gets the full timeout on its own; the two names do not share one time
            // budget.
            var success = _servicesBackend.EnsureStarted(serviceName, timeout);
            
            if (success)
            {
                _logger.Information("Successfully started EPP service: {ServiceName}", serviceName);
                return true;
            }
            
            _logger.Warning("Failed to start EPP service: {ServiceName}", serviceName);
            return false;
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error when trying to start EPP service: {ServiceName}", serviceName);
            return false;
        }
    }
}
