// Replaces Prism.Core's modules (Prism.Modularity): IModule, ModuleInfo, module catalog, initializer and manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public enum ModuleState
    {
        NotStarted,
        Initialized
    }

    public class ModuleInfo
    {
        /// <summary>
        /// moduleType is an assembly-qualified type name ("Namespace.Type, Assembly"); the assembly
        /// is loaded when the module is initialized.
        /// </summary>
        public ModuleInfo(string name, string type)
        {
            ModuleName = name;
            ModuleType = type;
        }

        public string ModuleName { get; }

        public string ModuleType { get; }

        public ModuleState State { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        IModuleCatalog AddModule(ModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> _modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => _modules;

        /// <summary>
        /// Module names are unique in the catalog.
        /// </summary>
        public IModuleCatalog AddModule(ModuleInfo moduleInfo)
        {
            if (_modules.Any(m => m.ModuleName == moduleInfo.ModuleName))
                throw new InvalidOperationException($"A module named '{moduleInfo.ModuleName}' is already in the catalog");

            _modules.Add(moduleInfo);
            return this;
        }
    }

    public interface IModuleInitializer
    {
        void Initialize(ModuleInfo moduleInfo);
    }

    /// <summary>
    /// Loads the module's type, builds it through the container (so its constructor gets
    /// services), lets it register its types, then calls OnInitialized.
    /// </summary>
    public class ModuleInitializer : IModuleInitializer
    {
        private readonly IContainerExtension _containerExtension;

        public ModuleInitializer(IContainerExtension containerExtension)
        {
            _containerExtension = containerExtension;
        }

        public void Initialize(ModuleInfo moduleInfo)
        {
            var moduleType = Type.GetType(moduleInfo.ModuleType, true);
            var module = (IModule)_containerExtension.Resolve(moduleType);
            module.RegisterTypes(_containerExtension);
            module.OnInitialized(_containerExtension);
        }
    }

    public interface IModuleManager
    {
        /// <summary>
        /// Initializes every catalog module that is not initialized yet, in catalog order.
        /// </summary>
        void Run();

        void LoadModule(string moduleName);
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleInitializer _moduleInitializer;
        private readonly IModuleCatalog _moduleCatalog;

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog)
        {
            _moduleInitializer = moduleInitializer;
            _moduleCatalog = moduleCatalog;
        }

        public void Run()
        {
            foreach (var module in _moduleCatalog.Modules.ToList())
                Load(module);
        }

        public void LoadModule(string moduleName)
        {
            var module = _moduleCatalog.Modules.FirstOrDefault(m => m.ModuleName == moduleName)
                         ?? throw new InvalidOperationException($"No module named '{moduleName}' in the catalog");
            Load(module);
        }

        /// <summary>
        /// A module that fails stays NotStarted and the exception goes to the caller.
        /// </summary>
        private void Load(ModuleInfo module)
        {
            if (module.State == ModuleState.Initialized)
                return;

            _moduleInitializer.Initialize(module);
            module.State = ModuleState.Initialized;
        }
    }
}
