/*
 * Boots the messaging UI process. Startup runs base initialization, tries to connect to the
 * service, runs the window-loaded step and then hands control to the messaging logic. The
 * messaging logic shuts the app down once no message windows remain or messages cannot be fetched.
 * The DI container built here is also handed to LoggerFactory and TranslationManager. It is filled
 * by explicit registrations and by exports scanned from a fixed list of assemblies next to the
 * executable.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reflection;
using System.Windows;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Base;
using Dalrotia.Spotlight.UI.Application.Base.Prism;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIoc;
using DryIoc.MefAttributedModel;
using Prism.DryIoc;
using Prism.Ioc;

namespace Dalrotia.Spotlight.UI.Application.Messaging;

public partial class App : BaseApp
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        Initialize();

        TryConnectToService();

        OnWindowLoaded();

        // Runs last, after base initialization and the service connection attempt, so the
        // messaging logic starts with those steps already done.
        InitializeMessagingLogic();
    }

    /// <summary>
    /// Empty override, so nothing extra happens here when another instance is detected.
    /// </summary>
    protected override void OnAnotherInstanceIsRunning()
    {
    }

    protected override IContainer InitializeDiContainer()
    {
        Logger.Information("Initializing DI Container...");

        // Auto concrete type resolution lets unregistered concrete classes resolve. The MEF
        // attributed model enables RegisterExports below. The last rule lets disposable transient
        // registrations pass without an exception.
        Container container = new(Rules.Default.WithAutoConcreteTypeResolution().WithMefAttributedModel().WithoutThrowOnRegisteringDisposableTransient());
        // The static logger and translation helpers get the container before the registrations
        // below are made.
        LoggerFactory.Container = container;
        TranslationManager.Container = container;

        ContainerLocator.SetContainerExtension(() => new DryIocContainerExtension(container));
        container.RegisterInstance(typeof(ITranslationManager), TranslationManager.Instance);
        container.RegisterInstance(typeof(ITranslator), TranslationManager.Instance);

        container.Register<IWindowPositioner, WindowPositioner>();
        container.Register<ITaskBar, TaskBar>();

        container.Register<IMessagingWindowFactory, MessagingWindowFactory>();
        container.Register<IColorSchemeSelector, ColorSchemeSelector>();

        container.Register<IProcessAccess, ProcessAccess>();
        container.Register<Core.Ui.Resources.IImagePathProvider, Core.Ui.Resources.ImagePathProvider>();
        container.Register<IModuleProvider, ModuleProvider>();

        // register dummies
        container.Register<IApplicationStateFeed, ApplicationStateFeedStub>();
        container.Register<Oxygen.Ncp.Bridge.INativeBridge, Oxygen.Ncp.Bridge.NativeBridge>();
        // Scheduler.Default runs scheduled work on the thread pool, not on the UI thread.
        container.RegisterInstance(typeof(IScheduler), Scheduler.Default);

        // load views and view models
        new[]
            {
                "ProductLabel.dll",
                "Backends.dll",
                "Common.Utils.dll",
                "Common.Messaging.dll",
                "Common.Communication.dll",
                "UI.Common.dll",
                "UI.ViewModels.dll",
                "UI.Views.dll",
                ProductDefinitions.MessagingUiFileName,
                "Dalrotia.Oxygen.Common.dll",
                "Dalrotia.Oxygen.JSInterpreter.dll",
                "Dalrotia.Oxygen.Ncp.dll",
            }
            .AsParallel()
            .Select(a => Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, a)))
            .ForAll(assembly => container.RegisterExports(assembly));

        // Reached only after every listed assembly has loaded from the base directory and had its
        // exports registered. A missing file makes Assembly.LoadFrom throw, and ForAll rethrows it
        // wrapped in an AggregateException, which stops container setup.
        Logger.Information("DI Container initialized!");

        return container;
    }

    private void InitializeMessagingLogic()
    {
        // Resolved from the container built above; its message windows decide how long the process
        // lives.
        IMessagingLogic messagingLogic = DiContainer.Resolve<IMessagingLogic>();

        // Subscribed before DisplayMessages so that windows closing during display still trigger
        // the disconnect and shutdown.
        messagingLogic.AllWindowsClosed += (_, _) =>
        {
            Logger.Verbose("No active windows. Shutting down application.");
            TryDisconnectFromService();
            Shutdown();
        };

        // False means no messages could be shown, so the same disconnect-then-shutdown path as the
        // event handler is taken.
        if (!messagingLogic.DisplayMessages())
        {
            Logger.Verbose("Failed to get messages. Shutting down application.");
            TryDisconnectFromService();
            Shutdown();
        }
    }

    /// <summary>
    /// Never notifies observers: Subscribe returns an empty disposable, and the reported state is
    /// fixed at RestartRequired.
    /// </summary>
    private sealed class ApplicationStateFeedStub : IApplicationStateFeed
    {
        public IDisposable Subscribe(IObserver<ApplicationState> observer) => Disposable.Empty;
        public ApplicationState CurrentState => ApplicationState.RestartRequired;
    }
}
