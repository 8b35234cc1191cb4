using System;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox
{
    /// <summary>
    /// The inbox plug-in of the main window. Its services, view models and converters are exported
    /// from this assembly, which the main window registers; the module merges its resources.
    /// </summary>
    internal sealed class InboxModule : ModuleBase
    {
        protected override Uri ResourcesPath => new Uri("/UI.Plugin.Inbox;component/UiResources.xaml", UriKind.Relative);

        /// <summary>
        /// The inbox messages share one native bridge and one evaluator in the inbox display context,
        /// both under the key DisplayContext.Inbox: the content factory starts each message's scripts
        /// in that evaluator and gives its page that bridge, and the state service saves the message
        /// states through the same evaluator.
        /// </summary>
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            IContainer container = containerRegistry.GetContainer();
            container.RegisterDelegate(r => r.Resolve<INativeBridge>(), Reuse.Singleton, serviceKey: DisplayContext.Inbox);
            container.RegisterDelegate(
                r => r.Resolve<IFactory<DisplayContext, INativeBridge, INcpEvaluator>>()
                    .Create(DisplayContext.Inbox, r.Resolve<INativeBridge>(DisplayContext.Inbox)),
                Reuse.Singleton,
                serviceKey: DisplayContext.Inbox);
        }
    }
}
