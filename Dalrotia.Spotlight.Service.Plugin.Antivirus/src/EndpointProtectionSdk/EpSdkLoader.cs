/*
 * Loads the endpoint protection SDK proxy by reflection from one of two assemblies next to the
 * running service, picking the assembly by the installed product version, and passes it the shared
 * info and reconnecting client. Load creates the proxy at most once under a lock and returns the
 * cached instance on later calls. A failed load leaves the field null, so a later call tries
 * again. Dispose releases whatever proxy is cached.
 */
using System;
using System.IO;
using System.Reflection;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;

[ExportEx(typeof(IEpSdkLoader))]
internal class EpSdkLoader : IEpSdkLoader, IDisposable
{
    private readonly ILogger _logger = LoggerFactory.GetLogger<EpSdkLoader>(Component.NotDefined);
    private readonly object _initializationLock = new();
    private IEndpointProtectionProxy _epSdkProxy;
    private IEndpointProtectionInfo _endpointProtectionInfo;
    private IReconnectingClient _reconnectingClient;
    private bool _isDisposed;

    public EpSdkLoader(IEndpointProtectionInfo endpointProtectionInfo, IReconnectingClient reconnectingClient)
    {
        _endpointProtectionInfo = endpointProtectionInfo;
        _reconnectingClient = reconnectingClient;
    }

    public IEndpointProtectionProxy Load()
    {
        var newEppPath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Service.Plugin.EndpointProtection.dll");
        var newEppProxyTypeName =
            "Dalrotia.Spotlight.Service.Plugin.EndpointProtection.EndpointProtectionProxy";
        var oldEppPath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Service.Plugin.EndpointProtectionLegacy.dll");
        var oldEppProxyTypeName =
            "Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy.EndpointProtectionProxy";

        lock (_initializationLock)
        {
            // A cached proxy is returned without reloading, so Initialize runs once per successful
            // load.
            if (_epSdkProxy != null) return _epSdkProxy;

            string epSdkPath;
            string epSdkProxyType;

            // A missing version counts as old: only a known version at or above
            // EppFirst2025Version selects the new assembly, and every other case uses the legacy
            // one.
            if (_endpointProtectionInfo.Version.TryGetValue(out var eppVersion) &&
                eppVersion >= _endpointProtectionInfo.EppFirst2025Version)
            {
                epSdkPath = newEppPath;
                epSdkProxyType = newEppProxyTypeName;
            }
            else
            {
                epSdkPath = oldEppPath;
                epSdkProxyType = oldEppProxyTypeName;
            }

            try
            {
                var assembly = Assembly.LoadFrom(epSdkPath);
                var type = assembly.GetType(epSdkProxyType);
                // A type name that is not found in the assembly gives a null type, which makes
                // CreateInstance throw; that lands in the catch below like any other load failure.
                _epSdkProxy = (IEndpointProtectionProxy)Activator.CreateInstance(type);

                if (_epSdkProxy == null)
                    throw new InvalidOperationException($"Failed to create instance of {epSdkProxyType} from {epSdkPath}");

                _epSdkProxy.Initialize(_endpointProtectionInfo, _reconnectingClient);
                return _epSdkProxy;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unexpected error loading {Type} from: {Path}", epSdkProxyType, epSdkPath);
                // The field is cleared after any failure, including one thrown by Initialize, so
                // the next call retries the whole load instead of returning a half-set-up proxy.
                _epSdkProxy = null;
            }

            return null;
        }
    }

    public void Dispose()
    {
        if (_isDisposed) return;
        try
        {
            if (_epSdkProxy != null)
            {
                _epSdkProxy.Dispose();
            }
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed to dispose legacy Endpoint Protection SDK");
        }
        finally
        {
            // The reference is cleared in finally so it is dropped even when the proxy's Dispose
            // throws; that error is only logged.
            _epSdkProxy = null;
        }

        _isDisposed = true;
    }
}
