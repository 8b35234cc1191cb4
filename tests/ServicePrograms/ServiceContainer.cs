extern alias service;

using System;
using System.Reflection;
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;
using service::Dalrotia.Spotlight.Service;

namespace Spotlight.Tests.ServicePrograms
{
    /// <summary>
    /// The service's container as ServiceRunner builds it, for one test. The runner makes it the translations' container
    /// and has the process's assembly lookup ask it, and its ContainerFactory quadruples DryIoc's wait for a scoped
    /// service (once a process in the service, an int that overflows after ten containers in one test run); once it is
    /// disposed, all three go back to what they were.
    /// </summary>
    internal sealed class ServiceContainer : IDisposable
    {
        private readonly ServiceRunner _runner = new ServiceRunner(Task.CompletedTask);
        private readonly IContainer _translations = TranslationManager.Container;
        private readonly int _scopedWait = Scope.WaitForScopedServiceIsCreatedTimeoutTicks;

        public ServiceContainer() =>
            Container = (IContainer)typeof(ServiceRunner).GetMethod("CreateDiContainer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_runner, null);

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
