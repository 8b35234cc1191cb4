/*
 * Holds one domain string that view models set and observe; every assignment raises
 * PropertyChanged for Domain, even when the value is unchanged, and DomainsListViewModel copies
 * each new value into its input.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    [ExportEx(typeof(IWebProtectionPredefinedDomain))]
    public class WebProtectionPredefinedDomain: IWebProtectionPredefinedDomain
    {
        private string _domain;
        public string Domain
        {
            get => _domain;
            set
            {
                _domain = value;
                FirePropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
