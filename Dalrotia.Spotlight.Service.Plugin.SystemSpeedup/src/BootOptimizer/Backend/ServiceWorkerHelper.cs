using System;
using System.IO;
using System.Reflection;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    [ExportEx(typeof(IServiceWorkerHelper))]
    public class ServiceWorkerHelper : IServiceWorkerHelper
    {
        /// <summary>
        /// True when the program that runs this code is the service worker executable.
        /// </summary>
        public bool IsWorkerProcess()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            return entryAssembly != null &&
                   string.Equals(Path.GetFileName(entryAssembly.Location), ProductDefinitions.ServiceWorkerFileName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
