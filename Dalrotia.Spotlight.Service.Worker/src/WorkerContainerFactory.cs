/*
 * Builds the DryIoc container for one worker task. The WriteUmh task gets a minimal container that
 * holds only its own task, registered as a singleton keyed by the task id. Every other task gets
 * the full container. It holds host communication services and one translation instance registered
 * under two interfaces. It also holds the exported types of a fixed list of assemblies plus the
 * custom label assemblies. Types from that list pass through IsWorkerAllowedType, which drops
 * property providers not meant for workers. Every type of the executing assembly is added after
 * the filter, so those types are never screened.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Communication.PipeRpc;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Core;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Worker.Tasks;
using Dalrotia.Spotlight.Service.Worker.Telemetry;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using DryIoc.MefAttributedModel;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker
{
    internal class WorkerContainerFactory
    {

        private readonly ILogger _logger;

        public WorkerContainerFactory(ILogger logger)
        {
            _logger = logger;
        }

        public IContainer CreateContainer(WorkerTaskId task)
        {
            // Only WriteUmh is special-cased; any other task id, including unknown ones, falls
            // through to the full container.
            return task == WorkerTaskId.WriteUmh ? CreateWriteUmhTaskDiContainer() : CreateFullDiContainer();
        }

        private IContainer CreateWriteUmhTaskDiContainer() =>
            new ContainerFactory(_logger).CreateContainer(
                container =>
                {
                    //Write Umh database task
                    container.Register<IWorkerProcessTask, WriteUmhTask>(Reuse.Singleton, serviceKey: WorkerTaskId.WriteUmh);
                });

        private IContainer CreateFullDiContainer() =>
            new ContainerFactory(_logger).CreateContainer(
               container =>
               {
                   // Transient, but trackDisposableTransient makes the container hold and dispose
                   // each instance it creates.
                   container.Register<IHostCommunicationService, HostCommunicationService>(
                       Reuse.Transient,
                       setup: Setup.With(trackDisposableTransient: true));

                   container.Register<IConnectionServiceHost, HostConnectionService>(Reuse.Singleton);

                   container.Register<IProcessAccess, ProcessAccess>();

                   // The same TranslationManager.ServiceInstance object serves both
                   // ITranslationManager and ITranslator, so both interfaces see one shared state.
                   container.RegisterInstance(
                       typeof(ITranslationManager),
                       TranslationManager.ServiceInstance);

                   container.RegisterInstance(
                       typeof(ITranslator),
                       TranslationManager.ServiceInstance);
                   // File names are resolved against the application base directory and loaded
                   // with LoadFrom. A missing file throws here. A type that cannot load makes
                   // GetTypes throw ReflectionTypeLoadException.
                   var types = new[]
                               {
                                   "ProductLabel.dll",
                                   "Service.Core.dll",
                                   "Common.Utils.dll",
                                   "Common.Communication.dll",
                                   "Common.Telemetry.dll",
                                   "Backends.dll",
                                   "Service.Plugin.Antivirus.dll",
                                   "Service.Plugin.SystemSpeedup.dll",
                                   "Service.Plugin.PrivacyPal.dll",
                                   "Service.Plugin.SoftwareUpdater.dll",
                                   "Service.Database.dll",
                                   "Service.Licensing.dll",
                                   "DevelopmentKit.Opswat.Oesis.dll",
                                   "OpswatSdk.dll"
                               }
                               .Concat(ProductDefinitions.CustomAssemblies)
                               .Select(file => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)))
                               .SelectMany(assembly => assembly.GetTypes())
                               .Where(IsWorkerAllowedType)
                               .Concat(Assembly.GetExecutingAssembly().GetTypes());

                   // Registers the types that carry export attributes, as WorkerDatabase does,
                   // under the contracts those attributes name.
                   container.RegisterExports(types);
               });


        /// <summary>
        /// The first provider family the type implements decides the result. For example, a type
        /// implementing IStaticPropertiesProvider but not IWorkerStaticPropertiesProvider is
        /// dropped. A type implementing none of the three families is always kept.
        /// </summary>
        private static bool IsWorkerAllowedType(Type type)
        {
            if (type.Implements<IStaticPropertiesProvider>())
            {
                return type.Implements<IWorkerStaticPropertiesProvider>();
            }
            if (type.Implements<IDynamicPropertiesProvider>())
            {
                return type.Implements<IWorkerDynamicPropertiesProvider>();
            }
            if (type.Implements<IAarrrPropertiesProvider>())
            {
                return type.Implements<IWorkerAarrrPropertiesProvider>();
            }
            return true;
        }
    }
}
