/*
 * Supplies the worker's static telemetry properties by reusing the shared properties base class
 * unchanged. It is exported to the container as the common IStaticPropertiesProvider and also
 * implements the worker-specific interface. Its constructor only forwards six injected
 * dependencies to the base class.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser;
using Dalrotia.Spotlight.Common.Utils.Framework;
using Dalrotia.Spotlight.Service.Core.Telemetry.PropertiesProvider;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker.Telemetry
{
    [ExportEx(typeof(Common.Telemetry.IStaticPropertiesProvider))]
    internal class WorkerStaticPropertiesProvider : CommonPropertiesProvider, IWorkerStaticPropertiesProvider

    {
        /// <summary>
        /// The dependencies are passed in the order the base constructor takes them, and the class
        /// adds no members of its own.
        /// </summary>
        public WorkerStaticPropertiesProvider(IInternetExplorerInfo internetExplorerInfo,
                                              IFrameworkVersionProvider frameworkVersionProvider,
                                              ISpotlightInstallationDate spotlightInstallationDate,
                                              IDownloadSource downloadSource,
                                              IOsInstallationDate osInstallationDate,
                                              IEnvironment environment)
            : base(internetExplorerInfo, frameworkVersionProvider, spotlightInstallationDate, downloadSource, osInstallationDate, environment)
        { }
    }
}
