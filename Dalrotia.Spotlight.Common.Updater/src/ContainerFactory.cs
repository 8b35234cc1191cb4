/*
 * Builds the DryIoc container for the updater. CreateContainer passes a registration callback to
 * SafeCreateContainer. That method creates a container with MEF attribute rules and support for
 * several exports under one contract name, hands it to LoggerFactory, registers the container as
 * an instance of itself, and then runs the callback. The callback scans four assemblies for
 * exports and adds a singleton IProcessAccess. Any failure during setup is logged and rethrown as
 * an InvalidOperationException.
 */
using System;
using DryIoc;
using DryIoc.MefAttributedModel;
using System.Reflection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Backends;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Updater;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater;

/// <summary>
/// Provides a clean, multi call service.
/// </summary>
internal class ContainerFactory
{
    private readonly ILogger _logger = LoggerFactory.GetLogger<ContainerFactory>();

    /// <summary>
    /// Creates a container to inject dependencies.
    /// </summary>
    /// <returns>A container to inject dependencies.</returns>
    public IContainer CreateContainer()
    {
        return SafeCreateContainer(container =>
        {
            // Scans the assemblies that hold these four types for MEF-exported types;
            // UpdaterRunner's own [Export] is found this way, which is what lets
            // UpdaterRunner.Create resolve it.
            container.RegisterExports(new[]
            {
                typeof(UpdaterRunner).Assembly,
                typeof(Clock).Assembly,
                typeof(FileSystemBackend).Assembly,
                typeof(IMixpanelEventTracker).Assembly
            });
            // Registered by hand rather than through the export scan; Reuse.Singleton makes every
            // resolution share one ProcessAccess.
            container.Register<IProcessAccess, ProcessAccess>(Reuse.Singleton);
        });
    }

    private IContainer SafeCreateContainer(Action<IContainer> registrationAction)
    {
        _logger.Information("Initializing DI Container...");

        // WithMefRules makes the container honour MEF attributes such as [Export], which the
        // RegisterExports scan depends on.
        var container = new Container(rules => rules.WithMefRules()).WithMultipleSameContractNamesSupport();

        try
        {
            // LoggerFactory is given the container before any registration runs, so it already has
            // it while the callback executes.
            LoggerFactory.Container = container;
            // Registering the container as an instance of itself lets types such as UpdaterRunner
            // take IContainer as a constructor dependency.
            container.RegisterInstance(container);

            _logger.Information("Register services");
            
            registrationAction(container);

            _logger.Information("DI Container initialized!");
        }
        catch (Exception exception)
        {
            // this approach is used to get the meaning of ReflectionTypeLoadException.LoaderExceptions property
            (exception.InnerException as System.Reflection.ReflectionTypeLoadException)?.LoaderExceptions?.ForEach(
                loaderException =>
                {
                    // Loader exceptions are logged only when the inner exception is a
                    // ReflectionTypeLoadException; any other failure skips this logging and goes
                    // straight to the rethrow.
                    _logger.Warning(loaderException, "Loader exception during container initialization");
                });

            // The original exception is kept as InnerException, so callers only ever see this one
            // exception type from container setup.
            throw new InvalidOperationException("Cannot initialize DI Container", exception);
        }

        return container;
    }
}
