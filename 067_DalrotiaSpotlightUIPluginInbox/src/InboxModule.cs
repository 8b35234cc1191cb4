using System;
using Dalrotia.Spotlight.Core.Ui.Modularity;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox
{
    /// <summary>
    /// The inbox plug-in of the main window. Its services, view models and converters are exported
    /// from this assembly, which the main window registers; the module merges its resources.
    /// </summary>
    internal sealed class InboxModule : ModuleBase
    {
        protected override Uri ResourcesPath => new Uri("/UI.Plugin.Inbox;component/UiResources.xaml", UriKind.Relative);
    }
}
