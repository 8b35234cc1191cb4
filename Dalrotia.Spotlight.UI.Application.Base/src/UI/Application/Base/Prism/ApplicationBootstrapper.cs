/*
 * Builds Prism's module and region infrastructure on a supplied DryIoc container, all in one
 * constructor pass. The constructor wraps the container and registers the module, event and region
 * services. It then points ContainerLocator at the wrapper and fills a catalog with the fixed core
 * module followed by the modules named by IModuleProvider. Finally it maps three control types to
 * region adapters and adds the default region behaviors. Callers then load the core modules with
 * InitializeCoreModules and everything else with InitializeModules. The catalog is registered
 * before it is filled, so later resolves see the filled object.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DryIoc;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Regions.Behaviors;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Base.Prism
{
    public sealed partial class ApplicationBootstrapper
    {
        /// <summary>
        /// Prism wrapper around the DryIoc container; every registration and resolve in this class
        /// goes through it, and ContainerLocator is handed this same object.
        /// </summary>
        private readonly IContainerExtension _containerExtension;
        /// <summary>
        /// Modules named by IModuleProvider, built once in the constructor and catalogued after the
        /// core modules.
        /// </summary>
        private readonly ModuleInfo[] _availableModules;
        /// <summary>
        /// Added to the catalog like the others, and also loaded by name in InitializeCoreModules.
        /// </summary>
        private readonly ModuleInfo[] _coreModules =
        {
            CreateModule("Dalrotia.Spotlight.Core.Ui.CoreUiModule, Spotlight.Core.Ui")
        };

        private bool _isInitialized;

        private ApplicationBootstrapper(IContainer container)
        {
            this._containerExtension = new DryIocContainerExtension(container);

            // Runs before any registration, so a repeated initialization throws before touching
            // the container.
            this.AssertFirstInitialization();

            // Resolved from the raw container, so IModuleProvider must already be registered there
            // before Create is called.
            this._availableModules = container.Resolve<IModuleProvider>().Modules.Select(CreateModule).ToArray();
            var moduleCatalog = new ModuleCatalog();

            // Must come before the resolves below, since RegionAdapterMappings, the adapters and
            // IRegionBehaviorFactory exist only through these registrations.
            RegisterRequiredTypes(this._containerExtension, moduleCatalog);

            this.ConfigureContainerLocator();

            this.ConfigureModuleCatalog(moduleCatalog);

            // Registered as a singleton, so the mappings added here stay on the instance every
            // later resolve returns.
            var regionAdapterMappings = this._containerExtension.Resolve<RegionAdapterMappings>();
            this.ConfigureRegionAdapterMappings(regionAdapterMappings);

            var regionBehaviorFactory = this._containerExtension.Resolve<IRegionBehaviorFactory>();
            ConfigureDefaultRegionBehaviors(regionBehaviorFactory);
        }

        public static ApplicationBootstrapper Create(IContainer container)
        {
            return new ApplicationBootstrapper(container);
        }

        /// <summary>
        /// Each name comes from CreateModule, for example "CoreUiModule", and must match the
        /// catalog entry added in ConfigureModuleCatalog.
        /// </summary>
        public void InitializeCoreModules()
        {
            var moduleManager = this._containerExtension.Resolve<IModuleManager>();
            foreach (var coreModule in this._coreModules)
            {
                moduleManager.LoadModule(coreModule.ModuleName);
            }
        }

        /// <summary>
        /// Runs over the whole catalog, which holds both the core modules and the provider modules.
        /// </summary>
        public void InitializeModules()
        {
            var moduleManager = this._containerExtension.Resolve<IModuleManager>();
            moduleManager.Run();
        }

        private void AssertFirstInitialization()
        {
            if (this._isInitialized)
            {
                throw new InvalidOperationException("Bootstrapper instance is already initialized");
            }

            this._isInitialized = true;
        }

        /// <summary>
        /// Hands this bootstrapper's container to Prism's ContainerLocator, which XAML markup and
        /// behaviors resolve from.
        /// </summary>
        private void ConfigureContainerLocator()
        {
            ContainerLocator.SetContainerExtension(this.GetContainerExtension);
        }

        private void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            // Core modules are added first, ahead of the provider modules.
            foreach (var module in this._coreModules)
            {
                moduleCatalog.AddModule(module);
            }

            foreach (var m in this._availableModules)
            {
                moduleCatalog.AddModule(m);
            }
        }

        private void ConfigureRegionAdapterMappings(RegionAdapterMappings mappings)
        {
            // Each adapter is resolved once here, so one instance serves every control of that
            // base type.
            mappings.RegisterMapping(
                typeof(Selector),
                this._containerExtension.Resolve<SelectorRegionAdapter>());
            mappings.RegisterMapping(
                typeof(ItemsControl),
                this._containerExtension.Resolve<ItemsControlRegionAdapter>());
            mappings.RegisterMapping(
                typeof(ContentControl),
                this._containerExtension.Resolve<ContentControlRegionAdapter>());
        }

        /// <summary>
        /// Module services, the event aggregator and the region helpers are singletons; the
        /// navigation service, adapters and behaviors are transient and get a new instance per
        /// resolve.
        /// </summary>
        private static void RegisterRequiredTypes(IContainerRegistry registry, IModuleCatalog moduleCatalog)
        {
            // The catalog is still empty here; the modules are added to the same instance later in
            // the constructor.
            registry.RegisterInstance(moduleCatalog);
            registry.RegisterSingleton<IModuleInitializer, ModuleInitializer>();
            registry.RegisterSingleton<IModuleManager, ModuleManager>();
            registry.RegisterSingleton<IEventAggregator, EventAggregator>();

            RegisterRegionAdapters(registry);
            RegisterBehaviors(registry);
            RegisterRegionHelpers(registry);
        }

        private static void RegisterRegionHelpers(IContainerRegistry registry)
        {
            registry.RegisterSingleton<IRegionManager, RegionManager>();
            registry.RegisterSingleton<IRegionViewRegistry, RegionViewRegistry>();
            registry.RegisterSingleton<IRegionBehaviorFactory, RegionBehaviorFactory>();
            registry.RegisterSingleton<IRegionNavigationContentLoader, RegionNavigationContentLoader>();
            // Transient, so each resolve gets its own navigation service.
            registry.Register<IRegionNavigationService, RegionNavigationService>();
        }

        private static void RegisterRegionAdapters(IContainerRegistry registry)
        {
            registry.RegisterSingleton<RegionAdapterMappings>();

            registry.Register<SelectorRegionAdapter>();
            registry.Register<ItemsControlRegionAdapter>();
            registry.Register<ContentControlRegionAdapter>();
        }

        private static void RegisterBehaviors(IContainerRegistry registry)
        {
            // Registered, but not among the defaults added in ConfigureDefaultRegionBehaviors.
            registry.Register<DelayedRegionCreationBehavior>();
            registry.Register<BindRegionContextToDependencyObjectBehavior>();
            registry.Register<RegionActiveAwareBehavior>();
            registry.Register<SyncRegionContextWithHostBehavior>();
            registry.Register<RegionManagerRegistrationBehavior>();
            registry.Register<RegionMemberLifetimeBehavior>();
            registry.Register<ClearChildViewsRegionBehavior>();
            registry.Register<AutoPopulateRegionBehavior>();
        }

        /// <summary>
        /// AddIfMissing leaves an existing key untouched, so a behavior already added under the
        /// same key is kept.
        /// </summary>
        private static void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors)
        {
            regionBehaviors.AddIfMissing(BindRegionContextToDependencyObjectBehavior.BehaviorKey,
                typeof(BindRegionContextToDependencyObjectBehavior));
            regionBehaviors.AddIfMissing(RegionActiveAwareBehavior.BehaviorKey, typeof(RegionActiveAwareBehavior));
            regionBehaviors.AddIfMissing(SyncRegionContextWithHostBehavior.BehaviorKey,
                typeof(SyncRegionContextWithHostBehavior));
            regionBehaviors.AddIfMissing(RegionManagerRegistrationBehavior.BehaviorKey,
                typeof(RegionManagerRegistrationBehavior));
            regionBehaviors.AddIfMissing(RegionMemberLifetimeBehavior.BehaviorKey,
                typeof(RegionMemberLifetimeBehavior));
            regionBehaviors.AddIfMissing(ClearChildViewsRegionBehavior.BehaviorKey,
                typeof(ClearChildViewsRegionBehavior));
            regionBehaviors.AddIfMissing(AutoPopulateRegionBehavior.BehaviorKey,
                typeof(AutoPopulateRegionBehavior));
        }

        /// <summary>
        /// The part before the first comma is the type name, and its last dotted segment becomes
        /// the module name. For example, "Dalrotia.Spotlight.Core.Ui.CoreUiModule,
        /// Spotlight.Core.Ui" gives "CoreUiModule". Two types with the same last segment would get
        /// the same module name.
        /// </summary>
        private static ModuleInfo CreateModule(string moduleTypeName)
        {
            // With no comma the whole string is the type name; with no dot the whole type name
            // becomes the module name.
            var moduleNameParts = moduleTypeName.Split(new char[]{','}, 2)
                                                .First()
                                                .Split('.');
            var moduleName = moduleNameParts.Last();
            return new ModuleInfo(moduleName, moduleTypeName);
        }

        /// <summary>
        /// Passed as a method group, so ContainerLocator gets a factory that returns this
        /// instance's extension.
        /// </summary>
        private IContainerExtension GetContainerExtension()
        {
            return this._containerExtension;
        }
    }
}
