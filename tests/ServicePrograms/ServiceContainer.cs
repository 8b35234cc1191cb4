extern alias service;

using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using service::Dalrotia.Spotlight.Service;
using Spotlight.Tests.Antivirus;

namespace Spotlight.Tests.ServicePrograms
{
    /// <summary>
    /// The service's container as ServiceRunner builds it, for one test. The runner makes it the translations' container
    /// and has the process's assembly lookup ask it, and its ContainerFactory quadruples DryIoc's wait for a scoped
    /// service (once a process in the service, an int that overflows after ten containers in one test run); once it is
    /// disposed, all three go back to what they were. Its database (brain.db) is a file of its own: the service's file in
    /// the machine's data folder stays open in whatever other container of the run opened it (the two kept for a whole test
    /// class, or one whose usage statistics reopen it as it is disposed), and another container opening it waits about
    /// 100 s for it.
    /// </summary>
    internal sealed class ServiceContainer : IDisposable
    {
        private readonly ServiceRunner _runner = new ServiceRunner(Task.CompletedTask);
        private readonly IContainer _translations = TranslationManager.Container;
        private readonly int _scopedWait = Scope.WaitForScopedServiceIsCreatedTimeoutTicks;

        public ServiceContainer()
        {
            Container = (IContainer)typeof(ServiceRunner).GetMethod("CreateDiContainer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_runner, null);
            Container.RegisterDelegate(r => new TemporaryFolder(), Reuse.Singleton);
            Container.RegisterDelegate<IDatabaseService>(r => r.Resolve<IDatabaseServiceFactory>().CreateDatabaseService(
                Path.Combine(r.Resolve<TemporaryFolder>().Path, "brain.db")), Reuse.Singleton, IfAlreadyRegistered.Replace);
        }

        public IContainer Container { get; }

        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= (ResolveEventHandler)Delegate.CreateDelegate(typeof(ResolveEventHandler), _runner,
                typeof(ServiceRunner).GetMethod("ResolveFromCustomFolder", BindingFlags.Instance | BindingFlags.NonPublic));
            _runner.Dispose();
            TranslationManager.Container = _translations;
            Scope.WaitForScopedServiceIsCreatedTimeoutTicks = _scopedWait;
        }
    }
}
