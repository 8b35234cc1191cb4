/*
 * Builds the application's DryIoc container with MEF attribute rules and lets a caller-supplied
 * action register the services, logging progress and any failure. The container registers itself,
 * so the generic Factory classes below can take it in their constructors. Those classes are
 * exported for IFactory with one, two or three type parameters and resolve instances on demand.
 */
using System;
using System.Reflection;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Foundation;
using DryIoc;
using DryIoc.MefAttributedModel;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core
{
    public class ContainerFactory
    {
        private readonly ILogger _logger;

        public ContainerFactory(ILogger logger)
        {
            _logger = logger;
        }

        public IContainer CreateContainer(Action<IContainer> registrationAction)
        {
            _logger.Information("Initializing DI Container...");
            // The timeout is static, so each call multiplies it again: two containers leave it at
            // sixteen times its starting value.
            Scope.WaitForScopedServiceIsCreatedTimeoutTicks *= 4;
            var container = new Container(Rules.Default.WithMefRules())
                .WithMultipleSameContractNamesSupport();

            try
            {
                // Both assignments come before registrationAction, so the logger factory's
                // container and the container's self-registration are in place while services
                // register.
                LoggerFactory.Container = container;
                container.RegisterInstance(container);

                _logger.Information("Register services");
                registrationAction(container);
                _logger.Information("DI Container initialized!");
            }
            catch (Exception e)
            {
                // Only the inner exception is inspected. Its loader exceptions are logged one by
                // one as warnings, then the error is logged and rethrown.
                var reflectionTypeLoadException = e.InnerException as ReflectionTypeLoadException;
                reflectionTypeLoadException?.LoaderExceptions?
                    .ForEach(loaderException => _logger.Warning(loaderException, "Loader exception during container initialization"));
                _logger.Error(e, "Cannot initialize DI Container");
                throw;
            }

            return container;
        }
    }

    /// <summary>
    /// AppendNotKeyed adds this export alongside any earlier non-keyed one for the same contract
    /// instead of failing.
    /// </summary>
    [ExportEx(typeof(IFactory<>), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class Factory<TOut> : IFactory<TOut>
    {
        private readonly IContainer _container;

        public Factory(IContainer container) => _container = container;

        public TOut Create()
            => _container.Resolve<TOut>();

        public TOut Create(string contractKey)
            => _container.Resolve<TOut>(serviceKey: contractKey);
    }

    [ExportEx(typeof(IFactory<,>), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class Factory<TIn, TOut> : IFactory<TIn, TOut>
    {
        private readonly IContainer _container;

        public Factory(IContainer container) => _container = container;

        /// <summary>
        /// Passes the dependency as an extra resolution argument, which DryIoc matches by type to a
        /// constructor parameter of TOut.
        /// </summary>
        public TOut Create(TIn dependency)
            => _container.Resolve<TOut>(new object[] { dependency });
    }

    [ExportEx(typeof(IFactory<,,>), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class Factory<TIn1, TIn2, TOut> : IFactory<TIn1, TIn2, TOut>
    {
        private readonly IContainer _container;

        public Factory(IContainer container) => _container = container;

        public TOut Create(TIn1 dependency1, TIn2 dependency2)
            => _container.Resolve<TOut>(new object[] { dependency1, dependency2 });
    }
}
