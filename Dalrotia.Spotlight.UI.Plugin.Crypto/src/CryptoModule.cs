/*
 * Registers the plugin module and points it at its UiResources.xaml resource dictionary through a
 * relative pack URI.
 */
using Dalrotia.Spotlight.Core.Ui.Modularity;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.Crypto
{
    internal class CryptoModule : ModuleBase
    {
        protected override Uri ResourcesPath => new Uri("/UI.Plugin.Crypto;component/UiResources.xaml", UriKind.Relative);
    }
}
