using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Scan exclusions of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class ScannerConfigurator : Proxy<IScannerConfigurator>, IScannerConfigurator
    {
        public ScannerConfigurator(IMessenger messenger) : base(messenger)
        {
        }

        public List<string> GetExcludedPaths() => Call<List<string>>(nameof(GetExcludedPaths));
        public void AddExcludedPath(string path) => Call(nameof(AddExcludedPath), path);
        public void RemoveExcludedPath(string path) => Call(nameof(RemoveExcludedPath), path);
        public List<string> GetExcludedProcesses() => Call<List<string>>(nameof(GetExcludedProcesses));
        public void AddExcludedProcess(string process) => Call(nameof(AddExcludedProcess), process);
        public void RemoveExcludedProcess(string process) => Call(nameof(RemoveExcludedProcess), process);
        public event EventHandler ConfigurationChanged { add => Subscribe(nameof(ConfigurationChanged), value); remove => Unsubscribe(nameof(ConfigurationChanged), value); }
    }
}
