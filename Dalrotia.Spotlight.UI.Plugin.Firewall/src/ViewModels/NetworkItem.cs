using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    /// <summary>
    /// One network of the Windows firewall list: its connection state and the profile (private or
    /// public) the user picks for it.
    /// </summary>
    internal sealed class NetworkItem : BindableBase
    {
        private readonly ITranslator _translator;
        private NetworkCategory _category;

        public NetworkItem(ITranslator translator, Network network)
        {
            _translator = translator;
            NetworkId = network.NetworkId;
            Name = network.Name;
            IsConnected = network.IsConnected;
            _category = network.Category;
        }

        public Guid NetworkId { get; }

        public string Name { get; }

        public bool IsConnected { get; }

        public NetworkCategory Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }

        public string StatusText => _translator.Translate(IsConnected
            ? "FirewallSdkFreeNetworkStatusConnected"
            : "FirewallSdkFreeNetworkStatusNotConnected");

        public void RaiseTranslatablePropertiesChanged()
        {
            RaisePropertyChanged(nameof(StatusText));
        }
    }
}
