/*
 * Wires the Ncp plugin into a Prism DryIoc container. RegisterTypes registers the plugin's
 * services, view models, storage and callbacks, gives one alert handler several interfaces, and
 * supplies a factory delegate that builds the overlay native bridge from the container's API
 * handlers. OnInitialized runs after registration: it resolves and queries the feature service. In
 * DEBUG builds it also adds a tile whose types only the DEBUG registration step provides.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Ncp;
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Commands;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services.Overlay;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Views;
using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using OxygenAlertApiHandler = Dalrotia.Oxygen.Ncp.Bridge.Api.Alert.AlertApiHandler;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp
{
    internal sealed class NcpModule : ModuleBase
    {
        protected override System.Uri ResourcesPath =>
            new System.Uri("/UI.Plugin.Ncp;component/UiResources.xaml", System.UriKind.Relative);

        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<INcpService, NcpService>();
            containerRegistry.RegisterSingleton<ICommandLineAction, ShowMainUiOverlayAlertCommand>();
            containerRegistry.RegisterSingleton<INcpOverlayViewModel, NcpOverlayViewModel>();
            containerRegistry.RegisterSingleton<IMessageProvider, MessageProvider>();
            containerRegistry.RegisterSingleton<IScriptStorage, ScriptStorage>();
            containerRegistry.RegisterSingleton<IContentStorage, ContentStorage>();
            containerRegistry.RegisterSingleton<IClientCallback, ClientCallback>();
            // These two strategies use plain Register rather than RegisterSingleton, so in Prism
            // each resolve yields a new instance.
            containerRegistry.Register<IApplicationStateOrTimeoutStrategy, ApplicationStateOrTimeoutStrategy>();
            containerRegistry.Register<ITimeoutStrategy, TimeoutStrategy>();

            // One singleton is exposed under all three types, so consumers of IAlertApiHandler and
            // IAlertApiEventSource share the same handler instance.
            containerRegistry.RegisterManySingleton(typeof(AlertApiHandler), typeof(IAlertApiHandler), typeof(IAlertApiEventSource));

            containerRegistry.GetContainer().RegisterDelegate<IOverlayNativeBridge>(resolverContext =>
            {
                // Any OxygenAlertApiHandler the container resolves is filtered out and one built
                // here from the Oxygen configuration and client callback is appended, so the list
                // holds exactly one handler of that type.
                IEnumerable<IApiHandler> apiHandlers = resolverContext.ResolveMany<IApiHandler>().Where(h => h.GetType() != typeof(OxygenAlertApiHandler))
                    .Concat(new IApiHandler[] { new OxygenAlertApiHandler(resolverContext.Resolve<Oxygen.Common.IOxygenConfiguration>(), resolverContext.Resolve<IClientCallback>()) });

                // The handler sequence is passed as an extra resolution argument, so the
                // INativeBridge implementation receives it through its constructor.
                var nativeBridge = resolverContext.Resolve<INativeBridge>(new object[] { apiHandlers });
                return OverlayNativeBridge.Wrap(nativeBridge);
            });

            RegisterDebugTypes(containerRegistry);
        }

        public override void OnInitialized(IContainerProvider containerProvider)
        {
            base.OnInitialized(containerProvider);
            // The return value is not used.
            containerProvider.Resolve<INcpFeature>().IsEnabled();
            // NcpTile is only registered by RegisterDebugTypes, so both must stay DEBUG-only
            // together.
            AddDebugTile(containerProvider);
        }

        /// <summary>
        /// With Conditional, call sites are dropped when DEBUG is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        private static void RegisterDebugTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry
                .RegisterSingleton<NcpTile>()
                .RegisterSingleton<NcpOverview>()
                .RegisterSingleton<NcpOverviewViewModel>()
                .RegisterSingleton<Views.Ncp>()
                .RegisterSingleton<NcpViewModel>();
        }

        [Conditional("DEBUG")]
        private static void AddDebugTile(IContainerProvider containerProvider)
        {
            var ncpTile = containerProvider.Resolve<NcpTile>();
            containerProvider.Resolve<ITilesRegistry>().Add(ncpTile);
        }
    }
}
